/*
 * Holds the world-level save record and moves it between the running game and XML. The capturing
 * constructor copies values from GlobalHelpers, the terrain system and the current GameWorld.
 * AddExternalSerialization then appends the world and dropped item lists as extra child elements.
 * On load, Deserialize(object) copies the scalar fields from a serializer-produced instance, and
 * Deserialize(XElement) rebuilds each item section through ItemFactory, remaps it against
 * SaveVersion and hands it to WorldData. SaveVersion must therefore already hold the loaded value
 * when the item sections are processed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.XM_TerrainSystem;
using System;
using Prilerel.IO;
using Prilerel.Primitive;
using GlobalHelpers = Prilerel.GlobalHelpers;

namespace SpaceMiner.IO
{
    /// <summary>
    /// XmlSerializer writes only public members, so the protected item lists below never appear in
    /// the serialized body and travel through AddExternalSerialization instead.
    /// </summary>
    [XmlRoot]
    public class WorldIO : BaseIO
    {
        #region variables

        [XmlElement("WorldSeed")]
        public uint WorldSeed = 10000; //Default

        [XmlElement("Spawn")]
        public int Spawn = 5000;

        [XmlElement("SpawnHeight")]
        public int SpawnHeight;

        [XmlElement("BotPosition")]
        public Vector3 BotPosition = Vector3.Zero;

        [XmlElement("SpawnPosition")]
        public Vector3i SpawnPoint;

        [XmlElement("BotPilonPosition")]
        public Vector3i BotPilonPosition;

        [XmlElement("TerrainVersion")]
        public Xenominer_TerrainSystem.TerrainVersion TerrainVersion;

        [XmlElement("PlacedBot")]
        public bool PlacedBot;

        [XmlElement("GameDateTime")]
        public DateTime GameDateTime = new DateTime(1, 1, 1, 0, 0, 0);

        [XmlElement("SerializeVersion")]
        public int SerializeVersion;

        [XmlElement("SaveVersion")]
        public string SaveVersion;

        [XmlElement("GameId")]
        public uint GameId;

        /// <summary>
        /// Only the capturing constructor assigns these lists, and only when a GameWorld exists;
        /// otherwise they stay null.
        /// </summary>
        protected List<BaseItem> _worldItems;
        protected List<BaseItem> _droppedItems;
        #endregion

        #region overrides
        protected override string Filename => "WorldInfo";
        protected override string XmlItems => "Items";
        protected override string XmlDroppedItems => "DroppedItems";

        /// <summary>
        /// The Items container is written before DroppedItems, and both are written even when their
        /// lists are null, so a loader always meets the two sections in that order.
        /// </summary>
        protected override void AddExternalSerialization(XElement root)
        {
            XElement itemRoot = new XElement(XmlItems);
            root.Add(itemRoot);
            if (_worldItems != null)
            {
                foreach (BaseItem item in _worldItems)
                {
                    itemRoot.Add(item.Serialize());
                }
            }
            XElement droppedRoot = new XElement(XmlDroppedItems);
            root.Add(droppedRoot);
            if (_droppedItems != null)
            {
                foreach (BaseItem item in _droppedItems)
                {
                    // Dropped items get the element name "DropItem", which keeps them apart from
                    // world items that use Serialize's own name.
                    droppedRoot.Add(item.Serialize("DropItem"));
                }
            }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance it fills
        /// when reading.
        /// </summary>
        public WorldIO()
        {
            //DEFAULT CONSTRUCTOR!
        }

        protected override bool AdditionalSave => true;

        /// <summary>
        /// Takes a snapshot of the live game. When GameWorld.GAMEWORLD is null, the date, the id
        /// and both item lists keep their defaults, so the save has empty item sections.
        /// </summary>
        public WorldIO(bool grabStuff)
        {
            WorldSeed = GlobalHelpers.WorldSeed;
            SpawnHeight = GlobalHelpers.SpawnHeight;
            Spawn = GlobalHelpers.Spawn;
            BotPosition = GlobalHelpers.botPosition;
            PlacedBot = GlobalHelpers.placedBot;
            SpawnPoint = GlobalHelpers.SpawnPoint;
            BotPilonPosition = GlobalHelpers.BotPilonPosition;
            TerrainVersion = Xenominer_TerrainSystem._TerrainVersion;
            GameWorld world = GameWorld.GAMEWORLD;

            if (world != null)
            {
                GameDateTime = world.gameplayTime;
                GameId = world.GameId;
                _worldItems = GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.GetAllItemsAsList();
                _droppedItems = GameWorld.GAMEWORLD.WorldItems.GetDroppedItemsAsList();
            }
        }

        protected override void Deserialize(object deserialized)
        {
            // The cast throws InvalidCastException if the serializer returned anything other than
            // a WorldIO.
            WorldIO io = (WorldIO)deserialized;
            WorldSeed = io.WorldSeed;
            SpawnHeight = io.SpawnHeight;
            Spawn = io.Spawn;
            BotPosition = io.BotPosition;
            PlacedBot = io.PlacedBot;
            GameDateTime = io.GameDateTime;
            SerializeVersion = io.SerializeVersion;
            SaveVersion = io.SaveVersion;
            GameId = io.GameId;
            BotPilonPosition = io.BotPilonPosition;
            SpawnPoint = io.SpawnPoint;
            TerrainVersion = io.TerrainVersion;
        }

        protected override void Deserialize(XElement element)
        {
            if (element.Name == XmlItems)
            {
                List<BaseItem> items = element.Elements().Select(ItemFactory.Create).ToList();
                // Plain assignment here resets the changed flag to the result for the world items
                // alone.
                WorldData.ChangedItems = RemapUtil.RemapItems(items, SaveVersion);
                WorldData.WorldItems = items;
            }
            else if (element.Name == XmlDroppedItems)
            {
                List<BaseItem> items = element.Elements().Select(ItemFactory.Create).ToList();
                // The OR keeps the flag set if either section needed remapping. This works only
                // because Items is handled before DroppedItems, since the Items branch overwrites
                // the flag.
                WorldData.ChangedItems |= RemapUtil.RemapItems(items, SaveVersion);
                WorldData.WorldItems_Dropped = items;
            }
        }
        #endregion
    }
}
