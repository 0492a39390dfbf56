using Prilerel.IO;
using Prilerel.Network;

namespace AiLab.Networking.Mobs
{
    /// <summary>
    /// The host gives a creature a new owner. An owner id of -1 means nobody is near it any more
    /// and it is removed.
    /// </summary>
    public class MobAssignMsg
    {
        public const int MSGPackLength = 8;

        public int mobID;
        public int ownerID;

        public static NetworkMessage PackMessage(int mobID, int ownerID)
        {
            DynamicCustomBinaryBuffer buff = new DynamicCustomBinaryBuffer(MSGPackLength);
            buff.Write(mobID);
            buff.Write(ownerID);

            NetworkMessage netWorkMessage = new NetworkMessage();
            netWorkMessage.Code = NetCode.MOBASSIGN;
            netWorkMessage.Buffer = buff;
            netWorkMessage.Broadcast = true;
            return netWorkMessage;
        }

        public static MobAssignMsg UnPack(NetworkMessage msg)
        {
            DynamicCustomBinaryBuffer buff = msg.Buffer;

            MobAssignMsg message = new MobAssignMsg();
            message.mobID = buff.ReadInt32();
            message.ownerID = buff.ReadInt32();
            return message;
        }
    }
}
