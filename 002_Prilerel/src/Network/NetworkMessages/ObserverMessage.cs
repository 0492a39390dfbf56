/*
 * Builds and reads the OBSERVER_MODE network message, whose payload is one byte holding an
 * ObserverMode value. PackMessage addresses the message to the given gamer, and UnPack reads that
 * single byte back. Only the low byte of the enum value is sent.
 */
namespace Prilerel.Network.NetworkMessages
{
    using System;
    using Prilerel.IO;

    public class ObserverMessage
    {
        public const int MSGPackLength = 1;

        public static NetworkMessage PackMessage(PrilerelNetworkGamer gamer, ObserverMode observerMode)
        {
            DynamicCustomBinaryBuffer pack = new DynamicCustomBinaryBuffer(MSGPackLength);

            pack.Write((byte)observerMode);

            NetworkMessage nm = new NetworkMessage();
            nm.Code = NetCode.OBSERVER_MODE;
            nm.Buffer = pack;
            nm.Gamer_To = gamer;

            return nm;
        }

        public static ObserverMode UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer pack = msg.Buffer as DynamicCustomBinaryBuffer;

            return (ObserverMode)pack.ReadByte();
        }
    }
}
