/*
 * Adds a Kick extension that removes a network gamer's machine from the session and ignores any
 * exception the removal throws.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace Prilerel.Network
{
    public static class NetworkExtensions
    {
        public static void Kick(this NetworkGamer gamer)
        {
            try
            {
                gamer.Machine.RemoveFromSession();
            }
            catch (Exception)
            {
            }
        }
    }
}
