/*
 * One host-menu row: an optional network gamer, a display name and a Keep flag.
 */
using Prilerel.Network;


namespace SpaceMiner.Screens
{
    public class GamerInfo
    {
        public PrilerelNetworkGamer Gamer { get; set; }
        public string Name { get; set; }
        public bool Keep { get; set; }
    }
}
