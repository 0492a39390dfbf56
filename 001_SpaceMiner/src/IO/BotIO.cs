/*
 * Saves and restores bots as XML under the file name Bots. Building a BotIOList from a
 * BotContainer copies each bot's position, facing, pending position and facing, command string,
 * action cursor, repeat flag and id into a BotIO. After a load, Deserialize takes the list from
 * the object that was read. Initialize then rebuilds a Bot from each entry and adds it to the
 * current game world's bot container.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Prilerel.Network;
using System.Xml.Serialization;
using Prilerel.IO;

namespace SpaceMiner.IO
{	
    [XmlRoot]
    public class BotIOList : BaseIO
    {	
        [XmlElement("Bot")]
        public List<BotIO> BotList = new List<BotIO>();

		public BotIOList()
        {
            BotList.Clear();
		}

        public BotIOList(BotContainer bots)
        {
            BotList.Clear();
            for (int i = 0; i < bots.BotCount; i++)
            {
                BotList.Add(new BotIO(bots.GetBot(i)));
            }
		}

        public override void Initialize()
        {
            foreach(var bot in BotList)
            {
                // Each restored bot gets a new empty ten-slot item array and the local network
                // gamer, because BotIO stores no item contents or owner.
                var b = new Bot(bot.Position.GetVector3(), bot.Facing.GetVector3(), bot.Command, new GameObjects.VoxelTypeItem[10], PrilerelNetworkHandler.NetworkHandler.ThisGamer) {
                    newPosition = bot.NewPosition.GetVector3(),
                    newFacing = bot.NewFacing.GetVector3(),
                    botActionCursor = bot.ActionCursor,
                    repeat = bot.Repeat,
                    BotId = bot.BotId
                };
                var gw = GameWorld.GAMEWORLD;
                // If no game world exists the loop stops at the first entry, so none of the bots
                // are added.
                if(gw == null) { break; }
                // The sound is updated only after all the saved fields have been set on the bot.
                b.UpdateSound();
                gw._bots.AddBot(b);
            }
        }

        protected override string Filename
        {
            get { return "Bots"; }
        }

        protected override void Deserialize(object deserialized)
        {
            var deserializedSettings = deserialized as BotIOList;
            // A read result of any other type is ignored, and the current list stays as it was.
            if (deserializedSettings != null) { BotList = deserializedSettings.BotList; }
        }
    }

	public class BotIO
	{
        [XmlElement("Position")]
        public Position Position;
        [XmlElement("NewPosition")]
        public Position NewPosition;
        [XmlElement("Facing")]
        public Position Facing;
        [XmlElement("NewFacing")]
        public Position NewFacing;
        [XmlElement("Command")]
        public string Command;
        [XmlElement("ActionCursor")]
        public int ActionCursor;
        [XmlElement("Repeat")]
        public bool Repeat;
        [XmlElement("BotId")]
        public Guid? BotId;

		public BotIO()
        {
            // All four Position fields start out as one shared Position instance, until they are
            // assigned from a bot or from the XML.
            Position = NewPosition = Facing = NewFacing = new Position();
            Command = "";
            // An ActionCursor of -1 is the value an entry has until one is copied from a bot or
            // read from the file.
            ActionCursor = -1;
            Repeat = false;
            BotId = null;
        }

        public BotIO(Bot bb)
        {
            Position = new Position(bb.Position, false);
            NewPosition = new Position(bb.newPosition, false);
            Facing = new Position(bb.facing, false);
            NewFacing = new Position(bb.newFacing, false);
            Command = bb.commands;
            ActionCursor = bb.botActionCursor;
            Repeat = bb.repeat;
            BotId = bb.BotId;
		}
	}
}
