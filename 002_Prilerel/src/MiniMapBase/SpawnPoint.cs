/*
 * Defines a map point always typed as a spawn point, passing position, unique ID and team ID
 * through to MapPoint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Prilerel.MiniMapBase
{
    public class SpawnPoint : MapPoint
    {
        public SpawnPoint(Vector3 position, int uniqueID, int teamID)
            : base(position, MapPointType.SpawnPoint, uniqueID, teamID) 
        {
        }

    }
}
