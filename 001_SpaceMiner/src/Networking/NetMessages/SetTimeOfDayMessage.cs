/*
 * Carries a game time as a single float: the minutes elapsed since GlobalHelpers.StartTime.
 * PackMessage builds a broadcast SyncGameTime message sent from the host, and UnPack adds the
 * float back onto StartTime. Both ends therefore need the same StartTime for the decoded time to
 * match.
 */
using System;

using Microsoft.Xna.Framework;

using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.IO;

namespace SpaceMiner.Networking.NetMessages
{
    /// <summary>
    /// Represents a network message that tells a player to set the time.
    /// </summary>
    public class SetTimeOfDayMessage
    {
        public DateTime Time;

        public SetTimeOfDayMessage(DateTime time)
        {
            Time = time;
        }

        /// <summary>
        /// Size of message pack.
        /// </summary>
        public const int MSGPackLength = 9;

        /// <summary>
        /// Packs the message.
        /// </summary>
        public static NetworkMessage PackMessage(DateTime time)
        {
            DynamicCustomBinaryBuffer msg = new DynamicCustomBinaryBuffer(MSGPackLength);
            // Stored as float minutes. For example, 90 minutes after start is written as 90.0 and
            // decodes as StartTime plus 90 minutes, but fractional-minute precision drops as the
            // offset grows.
            msg.Write((float)(time - GlobalHelpers.StartTime).TotalMinutes);

            return new NetworkMessage { Code = NetCode.SyncGameTime, Buffer = msg, Broadcast = true, Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host };
        }


        /// <summary>
        /// Unpacks the message.
        /// </summary>
        public static DateTime UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buffer = msg.Buffer;
            var minutes = buffer.ReadFloat(); 
            return GlobalHelpers.StartTime.AddMinutes(minutes);
        }
    }
}
