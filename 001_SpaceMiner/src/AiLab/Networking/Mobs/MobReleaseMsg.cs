using Prilerel.IO;
using Prilerel.Network;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// A client gives up running a creature that is out of its reach; the host finds it a new
    /// owner.
    /// </summary>
    public class MobReleaseMsg
    {
        public const int MSGPackLength = 4;

        public int mobID;

        public static NetworkMessage PackMessage(int mobID)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);
            buff.Write(mobID);

            NetworkMessage netWorkMessage = new NetworkMessage();
            netWorkMessage.Code = NetCode.MOBRELEASE;
            netWorkMessage.Buffer = buff;
            return netWorkMessage;
        }

        public static MobReleaseMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            MobReleaseMsg message = new MobReleaseMsg();
            message.mobID = buff.ReadInt32();
            return message;
        }
    }
}
