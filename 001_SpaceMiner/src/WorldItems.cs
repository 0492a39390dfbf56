/*
 * Keeps the game's record of world items and routes every voxel place or remove through an
 * offline, host or client path. Placed items live in a position grid and a power grid, with door
 * frames and light-disk colours also tracked. Loose dropped items sit in a list and expire over
 * time. On a client, changes are applied at once and sent to the host, which accepts them with a
 * broadcast ACK or rejects them with a REWIND. Host commands that find their voxel locked are
 * queued, and Update retries them on later frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpaceMiner.GameObjects;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Prilerel.RenderProcessors;
using Prilerel.Network;
using static Prilerel.GlobalHelpers;
using Prilerel.Audio;
using System.Diagnostics;
using Prilerel.GameObjects;
using Prilerel.TerrainSystem;
using ZalbeTo;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Networking.NetMessages;
using AiLab.WorldModel;

namespace SpaceMiner
{
    /// <summary>
    /// Only the light map and the terrain-generation queue are guarded by locks. The dropped,
    /// pending-ACK, pending-voxel and retry lists are read and changed without locking.
    /// </summary>
    public class WorldItems
    {
        /// <summary>
        /// Placed items are keyed by voxel position. RemoveWorldItem finds them with FindItem(pos),
        /// and DrawWorldItems and MiniMapRender draw them.
        /// </summary>
        public readonly WorldItemGrid ItemsInWorld = new WorldItemGrid();
        /// <summary>
        /// Receives each item that InsertWorldItem adds, and loses each item that RemoveWorldItem
        /// takes out.
        /// </summary>
        public readonly PowerGrid PowerGrid = new PowerGrid();

        public List<Vector3i> switchVoxelList = new List<Vector3i>();
        /// <summary>
        /// Door frames whose Update is called once per frame from Update. RemoveWorldItem removes
        /// an entry after clearing its door.
        /// </summary>
        public List<DoorFrame> doorFrameList = new List<DoorFrame>();

        /// <summary>
        /// Guards lightMapAsDict only. InsertWorldItem, RemoveWorldItem and SyncLights take it.
        /// </summary>
        object itemLock = new object();
        /// <summary>
        /// Maps VoxelLock.GetLockKey(position) to the colour of the light disk there. A second disk
        /// at the same key overwrites the colour.
        /// </summary>
        Dictionary<long, Vector3b> lightMapAsDict = new Dictionary<long, Vector3b>();
        
        /// <summary>
        /// Loose items waiting to be picked up, each with an Expiration time. On the host or
        /// offline, Update removes the expired ones.
        /// </summary>
        private readonly List<BaseItem> _droppedItems = new List<BaseItem>(100);
        /// <summary>
        /// Items this client has asked the host to pick up. They are taken out of _droppedItems, so
        /// they are neither drawn nor requested again. They stay here until an ACK, Delete or
        /// Rewind message with their NetworkId arrives.
        /// </summary>
        private readonly List<BaseItem> _immortalItems = new List<BaseItem>(100);

        /// <summary>
        /// Passed to SetVoxelCommand.FinalizeCommands on each Update and then cleared.
        /// </summary>
        private List<Vector3i> _pendingVoxelList = new List<Vector3i>();
        /// <summary>
        /// Host-sent set commands whose voxel lock failed. UpdateVoxelCommands replays them, and
        /// any that fail again are appended for the next frame.
        /// </summary>
        private List<SetVoxelMessage> _hostItemSetVoxelCommands__FromNetwork = new List<SetVoxelMessage>();
        /// <summary>
        /// Host-sent remove commands whose voxel lock failed, retried by UpdateVoxelCommands in the
        /// same way as the set queue.
        /// </summary>
        private List<RemoveVoxelMessage> _hostItemRemoveVoxelCommands__FromNetwork = new List<RemoveVoxelMessage>();

        /// <summary>
        /// Low part of the next item network id. It starts at 1 and is reset to 1 by both network
        /// init methods.
        /// </summary>
        private static int globalNetworkID = 1;
        /// <summary>
        /// High byte placed on every id from GetItemNetworkID, so ids made on different machines
        /// differ in their top 8 bits.
        /// </summary>
        private static int globalItemNetIdHiByte = 0;
        private static object networkIdLock = new object();


        /// <summary>
        /// Takes the current counter, then increments it, and ORs in the high byte shifted by 24.
        /// Example: high byte 3 and counter 5 give 0x03000005 and leave the counter at 6. The
        /// counter is not masked to 24 bits, so the high byte only stays separate while the counter
        /// is below 0x1000000.
        /// </summary>
        public static int GetItemNetworkID()
        {
            lock (networkIdLock)
            {
                int id = globalNetworkID++;
                id = id | (globalItemNetIdHiByte << 24);
                return id;
            }
        }
        #region Network Setup

        /// <summary>
        /// Starts this machine's id space from the player's UniqueId with the counter at 1. Dropped
        /// items already present keep the ids they had.
        /// </summary>
        public void InitNetworkGameAsClient(Player player)
        {
            lock (networkIdLock)
            {

                globalItemNetIdHiByte = player.UniqueId;
                globalNetworkID = 1;
            }
        }

        /// <summary>
        /// Sets the host's high byte, sets up the bots and restarts the counter, all while
        /// networkIdLock is held. It then gives every dropped item a fresh sequential low part.
        /// </summary>
        public void InitNetworkGameAsHost(Player player)
        {
            lock (networkIdLock)
            {

                globalItemNetIdHiByte = player.UniqueId;
            
                GameWorld.GAMEWORLD._bots.InitNetworkGameAsHost(player);

                globalNetworkID = 1;

                // A dropped item with high byte 0 takes the host's byte, and any other item keeps
                // its own. Example: host byte 1, items 0x00000007 then 0x05000002, become
                // 0x01000001 and 0x05000002, and the counter ends at 3.
                foreach (BaseItem item in _droppedItems)
                {
                    int itemNetIdHighByte = item.NetworkId >> 24;

                    if (itemNetIdHighByte == 0)
                    {
                        item.NetworkId = (globalItemNetIdHiByte << 24) + globalNetworkID;
                    }
                    else
                    {
                        item.NetworkId = (itemNetIdHighByte << 24) + globalNetworkID;
                    }

                    globalNetworkID++;
                }
            }

            // Runs after networkIdLock is released, with the host byte just assigned.
            PowerGrid.ResetItemIDs_Host(globalItemNetIdHiByte);
        }
        #endregion Network Setup


        // A world item is any static object that sits in the world and can be picked up. 
        private void InsertWorldItem(BaseItem baseItem)
        {
            if (baseItem == null)
                return;
 
            if (baseItem is VoxelStackItem)
                return;

            ItemsInWorld.InsertItem(baseItem);
            this.PowerGrid.Add(baseItem);

            if (baseItem.VoxType == VoxelType.DoorFrame)
            {
                DoorFrame frame = baseItem as DoorFrame;

                doorFrameList.Add(frame);
            }

            if (baseItem.VoxType == VoxelType.LightDisk)
            {
                lock (itemLock)
                {
                    long key = VoxelLock.GetLockKey(baseItem.Position);

                    lightMapAsDict[key] = (baseItem as LightDisk).Color;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is placed at pos. Callers then fall back to
        /// ItemFactory.GetItem for the voxel type.
        /// </summary>
        private BaseItem RemoveWorldItem(Vector3i pos, PrilerelNetworkGamer gamer)
        {
            BaseItem item = ItemsInWorld.FindItem(pos);

            if (item != null)
            {
                ItemsInWorld.RemoveItem(item);
                this.PowerGrid.Remove(item);

                if (item.VoxType == VoxelType.DoorFrame)
                {
                    DoorFrame frame = item as DoorFrame;

                    if (frame != null)
                    {
                        // ClearDoor gets true only when the removing gamer is this machine's own
                        // gamer. The host-applied paths pass the Host gamer, so they give true
                        // only on the host itself.
                        frame.ClearDoor(gamer.UniqueID == PrilerelNetworkHandler.NetworkHandler.ThisGamer.UniqueID);

                        doorFrameList.Remove(frame);
                    }
                }

                if (item.VoxType == VoxelType.LightDisk)
                {
                    lock (itemLock)
                    {
                        long key = VoxelLock.GetLockKey(item.Position);

                        lightMapAsDict.Remove(key);
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Registers a nest-hunter spawn point at loc when the voxel codex flags vType as a mob
        /// spawn. Other types do nothing.
        /// </summary>
        private void AddVoxelSpawningPoint( Vector3i loc, byte vType )
        {
            if (VET_TerrainSystem._voxelCodex.IsMobSpawn[vType])
            {
                MobSpawnPoint msp = new MobSpawnPointNestHunter(loc, false);
                LifeManager.LifeSystem.AddMobSpawnPoints(new List<MobSpawnPoint> { msp });
            }
        }

        /// <summary>
        /// Removes the spawn point at loc, but only when vType is flagged as a mob spawn in the
        /// codex.
        /// </summary>
        private void RemoveVoxelSpawningPoint(Vector3i loc, byte vType)
        {
            if (VET_TerrainSystem._voxelCodex.IsMobSpawn[vType])
            {
                LifeManager.LifeSystem.RemoveMobSpawnPoint(loc);
            }
        }



        #region Network Load Methods
        /// <summary>
        /// Goes through InsertWorldItem, so null items and stack items are skipped here too.
        /// </summary>
        public void LoadItem_FromDeserializedList(BaseItem item)
        {
            InsertWorldItem(item);
        }

        /// <summary>
        /// Expiration is measured from the current gameplay time. A loaded dropped item therefore
        /// gets its full ExpirationMinutes again.
        /// </summary>
        public void LoadDroppedItem_FromDeserializeList(BaseItem item)
        {
            item.Expiration = GameWorld.GAMEWORLD.gameplayTime.AddMinutes(item.ExpirationMinutes);
            _droppedItems.Add(item);
        }
        #endregion Network Load Methods

        #region Pickup and Drop Methods

        public int DroppedItemCount
        {
            get
            {
                return _droppedItems.Count;
            }
        }

        /// <summary>
        /// Indexes straight into the list. The index must be below DroppedItemCount.
        /// </summary>
        public BaseItem DroppedItem(int index)
        {
            return _droppedItems[index];
        }

        /// <summary>
        /// Returns a new list holding the same item objects. Adding to or removing from it leaves
        /// _droppedItems unchanged.
        /// </summary>
        public List<BaseItem> GetDroppedItemsAsList()
        {
            List<BaseItem> list = new List<BaseItem>();

            foreach (var item in _droppedItems)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Walks the list backwards, so RemoveAt(i) does not shift items still to be checked.
        /// </summary>
        public void MaybePickupItem(Player player, DateTime gameplayTime)
        {
            var itemCount = _droppedItems.Count;
            for (int i = itemCount - 1; i >= 0; --i)
            {
                BaseItem item = _droppedItems[i];

                // Check if item is close enough to user and it has been lying around long enough
                if (Vector3.DistanceSquared(item.fPosition, player.Position) < 3.0d && item.Expiration < gameplayTime.AddMinutes(item.ExpirationMinutes - 5))
                {
                    if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
                    {
                        if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                        {
                            // The host keeps the item in the list when the inventory refuses it,
                            // so it can be tried again on a later call.
                            if (player.AddToInventory(item))
                            {
                                AudioManager.PlaySound(SoundType.PICK_UP_ITEM);
                                _droppedItems.RemoveAt(i);

                                var networkMessage = DropItemMessage_Delete.PackMessage(item);
                                networkMessage.Broadcast = true;
                                networkMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                                PrilerelNetworkHandler.NetworkHandler.SendMessageR(networkMessage);

                                // Zeroed only after the delete message has been packed and sent.
                                item.NetworkId = 0;
                            }
                        }
                        else
                        {
                            // tell the host that we want to try to pick up this item.
                            _droppedItems.RemoveAt(i);
                            // The client only asks the host. Its inventory is not changed until
                            // DropItem_ACK_FromNetwork names this player.
                            _immortalItems.Add(item);

                            var networkMessage = DropItemMessage_PickUp.PackMessage(item);
                            networkMessage.Gamer_From = player.Gamer;
                            networkMessage.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                            PrilerelNetworkHandler.NetworkHandler.SendMessageR(networkMessage);
                        }                        
                    }
                    else
                    {
                        // offline game - simple pickup
                        item.NetworkId = 0;

                        if (player.AddToInventory(item))
                        {
                            AudioManager.PlaySound(SoundType.PICK_UP_ITEM);
                            _droppedItems.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each item gets its own new network id and its own random lift and launch speed.
        /// </summary>
        public void DropList(IEnumerable<BaseItem> items, Vector3 position, Vector3 launchVector, DateTime gameplayTime )
        {
            foreach (var item in items)
            {
                Drop(item, position, launchVector, gameplayTime);
            }
        }

        public void Drop(BaseItem item, Vector3 position, Vector3 launchVector, DateTime gameplayTime)
        {
            if (item == null)
                return;

            // A fresh id is assigned on every drop, replacing whatever id the item had before.
            item.NetworkId = GetItemNetworkID();

            // The drop point is raised by up to half a unit. The launch vector is scaled by 2 plus
            // three times a random fraction. Example: launch (1,0,0) with a fraction of 0.5
            // becomes (3.5,0,0).
            position += Vector3.Up * (float)(GlobalRandom.NextDouble() * 0.5f);
            launchVector *= (float)(2.0f + (GlobalRandom.NextDouble() * 3.0f));

            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                {
                    var msg = DropItemMessage_Drop.PackMessage(item, position, launchVector);
                    msg.Broadcast = true;
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Gamer_To = null;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);

                    // The host broadcasts first and then adds its own copy.
                    DropItem(item, position, launchVector, gameplayTime);
                }
                else
                {
                    // A client adds nothing locally. Its copy only arrives through
                    // DropItem_DROP_FromNetwork when the host's broadcast comes in.
                    var msg = DropItemMessage_Drop.PackMessage(item, position, launchVector);
                    msg.Broadcast = false;
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                    
                }
            }
            else
            {
                // offline game version
                DropItem(item, position, launchVector, gameplayTime);
            }            
        }

        /// <summary>
        /// Null is ignored. The item loses its owner and gets an expiration measured from
        /// gameplayTime, a random rotation of up to pi, and an integer voxel position from
        /// fPosition. It is appended without any check for duplicates.
        /// </summary>
        private void DropItem(BaseItem item, Vector3 position, Vector3 launchVector, DateTime gameplayTime)
        {
            if (item == null)
                return;
            item.SetOwner(null);
            
            item.Expiration = gameplayTime.AddMinutes(item.ExpirationMinutes);

            item.Velocity = launchVector;
            item.fPosition = position;
            item.Rotation = (float)GlobalRandom.NextDouble() * MathHelper.Pi;
            item.Position = new Vector3i(item.fPosition);

            _droppedItems.Add(item);
        }

        /// <summary>
        /// The host re-broadcasts a client's drop with the same item, position and velocity before
        /// adding it. Other receivers only add it. Expiration uses the receiver's own gameplay
        /// time.
        /// </summary>
        public void DropItem_DROP_FromNetwork(DropItemMessage_Drop dropMsg, PrilerelNetworkGamer from, DateTime gameplayTime)
        {
            if (PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                var msg = DropItemMessage_Drop.PackMessage(dropMsg.item, dropMsg.fPosition, dropMsg.velocity);
                msg.Broadcast = true;
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Gamer_To = null;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
            }
            
            DropItem(dropMsg.item, dropMsg.fPosition, dropMsg.velocity, gameplayTime);
        }

        /// <summary>
        /// Removes only the first match from each list. An unknown id leaves both lists unchanged.
        /// </summary>
        public void DropItem_DELETE_FromNetwork(DropItemMessage_Delete deleteMsg)
        {
            for (int i = 0; i < _droppedItems.Count; ++i)
            {
                if (_droppedItems[i].NetworkId == deleteMsg.NetworkId)
                {
                    _droppedItems.RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < _immortalItems.Count; ++i)
            {
                if (_immortalItems[i].NetworkId == deleteMsg.NetworkId)
                {
                    _immortalItems.RemoveAt(i);
                    break;
                }
            }
        }
        
        // A gamer wants to pickup an item (only Host receives this method, then if allowed the host calls DropItem_ACK to direct gamer who wants to pickup)
        public void DropItem_PICKUP_FromNetwork(DropItemMessage_PickUp pickupMsg, PrilerelNetworkGamer from )
        {
            BaseItem item = null;
            
            for (int i = 0; i < _droppedItems.Count; ++i)
            {
                if (_droppedItems[i].NetworkId == pickupMsg.NetworkId)
                {
                    item = _droppedItems[i];

                    _droppedItems.RemoveAt(i);
                    
                    break;
                }
            }

            if (item != null)
            {
                // Allow the pickup, and direct the requester to put item into storage (broadcasts delete to everyone else)
                var ackMsg = DropItemMessage_ACK.PackMessage(item, from.UniqueID);
                ackMsg.Broadcast = true;
                ackMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(ackMsg);
            }
            else
            {
                // tell requester that someone already picked up the item.....rewind.

                var rewindMsg = DropItemMessage_Rewind.PackMessage(pickupMsg.NetworkId);
                rewindMsg.Gamer_To = from;
                rewindMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(rewindMsg);
            }
        }

        // Host has directed this gamer to pickup the item.
        public void DropItem_ACK_FromNetwork(DropItemMessage_ACK ackMsg, DateTime gamePlayTime )
        {
            BaseItem item = null;

            for (int i = 0; i < _droppedItems.Count; ++i)
            {
                if (_droppedItems[i].NetworkId == ackMsg.NetworkId)
                {
                    item = _droppedItems[i];

                    _droppedItems.RemoveAt(i);

                    break;
                }
            }

            for (int i = 0; i < _immortalItems.Count; ++i)
            {
                if (_immortalItems[i].NetworkId == ackMsg.NetworkId)
                {
                    item = _immortalItems[i];

                    _immortalItems.RemoveAt(i);

                    break;
                }
            }   

            if (item == null)
                return;

            // Players who are not the target just lose the item from their lists.
            if (ackMsg.AckToThisPlayerUniqueId == Player.PlayerOne.UniqueId)
            {
                // This player is the 1 allowed to pick up the item.
                item.NetworkId = 0;

                if (Player.PlayerOne.AddToInventory(item))
                {
                    AudioManager.PlaySound(SoundType.PICK_UP_ITEM);                    
                }
                else
                {
                    // A full inventory sends the item straight back into the world through the
                    // player's Drop.
                    Player.PlayerOne.Drop(item);
                }
            }
        }

        // The host pickup request for this item was rejected
        public void DropItem_REWIND_FromNetwork(DropItemMessage_Rewind rewindMessage )
        {
            // remove this item from the list of items waiting for pickup ack.
            for (int i = 0; i < _immortalItems.Count; ++i)
            {
                if (_immortalItems[i].NetworkId == rewindMessage.NetworkId)
                {
                    _immortalItems.RemoveAt(i);
                    break;
                }
            }
        }
        #endregion


        /// <summary>
        /// The order is dropped items, then doors, then retry queues, then pending voxel
        /// finalisation, then terrain-generated inserts. Items queued by terrain generation
        /// therefore appear at the end of the frame.
        /// </summary>
        public void Update(GameTime gameTime, DateTime gameplayTime)
        {
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                // A network client only animates its dropped items. Expiry and delete broadcasts
                // are left to the host or the offline path.
                for (int i = _droppedItems.Count - 1; i >= 0; --i)
                {
                    _droppedItems[i].Update(gameTime);
                }
            }
            else
            {
                for (int i = _droppedItems.Count - 1; i >= 0; --i)
                {
                    _droppedItems[i].Update(gameTime);

                    // Expiry is checked after the item's own Update, iterating backwards so
                    // RemoveAt is safe.
                    if (_droppedItems[i].Expiration < gameplayTime)
                    {
                        BaseItem item = _droppedItems[i];

                        _droppedItems.RemoveAt(i);

                        var networkMessage = DropItemMessage_Delete.PackMessage(item);
                        networkMessage.Broadcast = true;
                        networkMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                        PrilerelNetworkHandler.NetworkHandler.SendMessageR(networkMessage);
                    }
                }
            }

            // Update doors
            foreach (var door in doorFrameList)
            {
                door.Update(gameTime);
            }

            // Voxel commands
            UpdateVoxelCommands();

            SetVoxelCommand.FinalizeCommands(_pendingVoxelList);
            _pendingVoxelList.Clear();

            // insert items generated by the terrain
            ProcessTerrainGenCommands();
        }

        /// <summary>
        /// Each queue is processed only up to the count read on entry. Failed commands are appended
        /// past that count, so RemoveRange(0, count) drops the processed entries and keeps the
        /// failures for the next frame. Example: 3 queued and 1 fails, so the list grows to 4 and
        /// leaves 1 after RemoveRange.
        /// </summary>
        private void UpdateVoxelCommands()
        {
            // Special remove voxel commands for just network game host process "on behalf" of other players
            if (_hostItemRemoveVoxelCommands__FromNetwork.Count != 0)
            {
                var count = _hostItemRemoveVoxelCommands__FromNetwork.Count;

                for (int i = 0; i < count; ++i)
                {
                    if (!RemoveVoxelCommand_FromNetwork(_hostItemRemoveVoxelCommands__FromNetwork[i]))
                    {
                        // failed to remove voxel - add command back onto the queue so we can try again.
                        _hostItemRemoveVoxelCommands__FromNetwork.Add(_hostItemRemoveVoxelCommands__FromNetwork[i]);
                    }
                }

                _hostItemRemoveVoxelCommands__FromNetwork.RemoveRange(0, count);
            }

            // Special set voxel commands for just network game host to process "on behalf" of other players
            if (_hostItemSetVoxelCommands__FromNetwork.Count != 0)
            {
                var count = _hostItemSetVoxelCommands__FromNetwork.Count;

                for (int i = 0; i < count; ++i)
                {
                    // Passing the Host gamer sends a failed set through the from.IsHost branch of
                    // SetVoxel_FromNetwork, which appends it to this same list past count.
                    SetVoxel_FromNetwork(_hostItemSetVoxelCommands__FromNetwork[i], PrilerelNetworkHandler.NetworkHandler.Host);
                }

                _hostItemSetVoxelCommands__FromNetwork.RemoveRange(0, count);
            }
        }

        /// <summary>
        /// Swaps in an empty list while the lock is held, then inserts the taken items after the
        /// lock is released. Producers can keep queuing while the inserts run.
        /// </summary>
        private void ProcessTerrainGenCommands()
        {
            if (_terrainGenCommandsQueue.Count != 0)
            {
                List<VoxelTypeItem> commands;

                lock (_terrainGenLock)
                {
                    commands = _terrainGenCommandsQueue;
                    _terrainGenCommandsQueue = new List<VoxelTypeItem>();
                }

                foreach (var item in commands)
                {
                    InsertWorldItem(item);
                }
            }
        }
        

        #region Generation Commands

        /// <summary>
        /// Filled under _terrainGenLock by TerrainGenItem, TerrainGen_UpdateClient and
        /// TerrainGen_NotifyHost, and emptied by ProcessTerrainGenCommands.
        /// </summary>
        private List<VoxelTypeItem> _terrainGenCommandsQueue = new List<VoxelTypeItem>();
        private object _terrainGenLock = new object();



        /// <summary>
        /// ONLY CALL if you want to check generation from item functionality, helps avoid needing an entire command system.
        /// </summary>
        public bool TerrainGenItem(VoxelTypeItem item)
        {
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                // notify host who will send it to everyone including myself.
                NetworkMessage msg = TerraingGenMessage_NotifyHost.PackMessage(item);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;

                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);

                return true;
            }

            // do this first, if this fails than the user will not see a change, but other clients might (doesn't lock terrain)
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);

            lock (_terrainGenLock)
            {
                _terrainGenCommandsQueue.Add(item);
            }

            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                // send to all clients
                NetworkMessage msg = TerraingGenMessage_NotifyClient.PackMessage(item);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                msg.Broadcast = true;
                msg.Gamer_To = null;

                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
            }

            VoxelLock.UnLockVoxel(key);

            return true;
        }

        /// <summary>
        /// Lock failure drops the change without retrying it. A non-VoxelTypeItem throws only with
        /// a debugger attached, and is otherwise ignored.
        /// </summary>
        public void TerrainGen_UpdateClient(TerraingGenMessage_NotifyClient msg)
        {
            VoxelTypeItem item = msg.item as VoxelTypeItem;
            if (item == null)
            {
                if (Debugger.IsAttached)
                    throw new Exception("TerrainGen_UpdateClient received non VoxelTypeItem!");
                return;
            }

            // do this first, if this fails than the user will not see a change, but other clients might
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return;
            }
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);

            lock (_terrainGenLock)
            {
                _terrainGenCommandsQueue.Add(item);
            }

            VoxelLock.UnLockVoxel(key);
        }

        /// <summary>
        /// The host-side version of TerrainGen_UpdateClient. After queuing, it broadcasts the item
        /// to all clients, including the one that sent it.
        /// </summary>
        public void TerrainGen_NotifyHost(TerraingGenMessage_NotifyHost msg)
        {
            VoxelTypeItem item = msg.item as VoxelTypeItem;
            if (item == null)
            {
                if (Debugger.IsAttached)
                    throw new Exception("TerrainGen_UpdateClient received non VoxelTypeItem!");
                return;
            }

            // do this first, if this fails than the user will not see a change, but other clients might
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return;
            }
            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);

            lock (_terrainGenLock)
            {
                _terrainGenCommandsQueue.Add(item);
            }

            NetworkMessage msgToSend = TerraingGenMessage_NotifyClient.PackMessage(item);
            msgToSend.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
            msgToSend.Broadcast = true;
            msgToSend.Gamer_To = null;

            PrilerelNetworkHandler.NetworkHandler.SendMessageR(msgToSend);

            VoxelLock.UnLockVoxel(key);
        }

        #endregion

        #region Light Sync methods

        /// <summary>
        /// Calls SetLightSource for each given position that has a light disk colour recorded, and
        /// skips the rest. itemLock is held for the whole loop.
        /// </summary>
        public void SyncLights(VLockData vlock, List<Vector3i> itemVects)
        {
            lock (itemLock)
            {
                foreach (var itemVect in itemVects)
                {
                    long key = VoxelLock.GetLockKey(itemVect);
                    Vector3b color;
                    if (lightMapAsDict.TryGetValue(key, out color))
                    {
                        VoxLight vlight = new VoxLight
                        {
                            Position = itemVect,
                            VoxType = (byte)VoxelType.LightDisk,
                            Color = color,
                        };
                        vlock.SetLightSource(vlight);
                    }
                }
            }
        }

        #endregion Light Sync methods

        #region Minimap Methods

        /// <summary>
        /// Reuses the caller's array unless it is too small, or is over 100 long and more than
        /// twice the item count. It is then replaced with one of itemCount + 10. Example: length
        /// 300 with 20 items gives a new array of 30, but length 50 with 10 items is kept. Entries
        /// past count keep their old values.
        /// </summary>
        public void GetDroppedItemLocations(ref Vector3[] positions, ref int count)
        {
            count = 0;
            var itemCount = DroppedItemCount;
            if (positions.Length < itemCount || (positions.Length > 100 && positions.Length > itemCount * 2))
            {
                positions = new Vector3[itemCount + 10];
            }

            for (int i = 0; i < itemCount; ++i)
            {
                BaseItem item = DroppedItem(i);

                positions[count] = item.fPosition;
                count++;
            }
        }

        // render the minimap from top down 1 frame
        public void MiniMapRender(Camera orthoCamera, float zoomScale)
        {
            ItemsInWorld.MiniMapRender(orthoCamera, zoomScale);
        }

        #endregion Minimap Methods

        
        /// <summary>
        /// A dropped item is drawn when its integer voxel position is within 128 units (16384 = 128
        /// squared). The frustum test, given the offset from the player and a radius of 3, must
        /// also not report OUTSIDE.
        /// </summary>
        public void DrawWorldItems(GameTime gameTime, Player player, float brightness, Frustrum drawFrustrum)
        {
            Camera camera = player.PlayerController.Camera;
            Vector3 playerPosition = player.Position;

            foreach (var item in _droppedItems)
            {
                Vector3 itemPos = item.Position.asVector3();
                if (Vector3.DistanceSquared(itemPos, playerPosition) < 16384.0f && drawFrustrum.CullTest(itemPos - playerPosition, 3.0f) != Frustrum.CullResult.OUTSIDE)
                {
                    item.Draw(camera.viewMatrix, camera.projectionMatrix, camera.position, gameTime, brightness);
                }
            }

            ItemsInWorld.DrawWorldItems(gameTime, player, brightness, drawFrustrum);
        }

        

        #region Add/Remove Voxels



        /// <summary>
        /// The lock result is ignored and true is always returned. The lock taken here is left
        /// held. On success, the other set and remove paths in this file likewise call UnLockVoxel
        /// only when they exit early.
        /// </summary>
        public bool SetVoxelForced_FromDoor(Vector3i pos, VoxelType vType, VoxelTypeItem item, bool logChange)
        {
            // Creating a new world voxel type
            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(pos, (byte)vType, item, false);

            long key = VoxelLock.GetLockKey(comand.Position);

            VoxelLock.LockVoxel(key, comand.VType);

            if (logChange)
                VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)vType);
            World.WORLD.SetVoxel(comand);

            return true;
        }

        #region Remove Voxel

        /// <summary>
        /// The branch is chosen by the acting gamer's IsHost, not by whether this machine is the
        /// host.
        /// </summary>
        public bool RemoveVoxel( Vector3i worldPosition, PrilerelNetworkGamer gamer )
        {
            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                return RemoveVoxel_Offline(worldPosition, gamer);
            }

            if (gamer.IsHost)
            {
                return RemoveVoxel_FromHost(worldPosition, gamer);
            }

            return RemoveVoxel_FromClient(worldPosition, gamer);
        }

        /// <summary>
        /// A message from the host is applied, or queued for retry when the voxel is locked. A
        /// message from a client is checked by this machine as host, and on rejection only that
        /// client gets a REWIND.
        /// </summary>
        public void RemoveVoxel_FromNetwork(RemoveVoxelMessage msg, PrilerelNetworkGamer from)
        {
            if (from.IsHost)
            {
                if (!RemoveVoxelCommand_FromNetwork(msg))
                    _hostItemRemoveVoxelCommands__FromNetwork.Add(msg);
            }
            else
            {
                // only host currently calc's ACK
                if (!ManageRemoveVoxelMessage_AsHost(msg.Position, msg.RemoveVoxType, from))
                {
                    // send a rewind to client to tell it to add the mined item back to their inventory
                    var rewintMsg = RemoveVoxelMessage_REWIND.PackMessage(msg.Position);
                    rewintMsg.Gamer_To = from;
                    rewintMsg.Broadcast = false;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(rewintMsg);
                }
            }
        }

        /// <summary>
        /// Applies the host's decision without checking for Air or Bedrock. The old type is read
        /// before the voxel becomes Air, so its spawn point can still be found.
        /// </summary>
        private bool RemoveVoxelCommand_FromNetwork(RemoveVoxelMessage removeVoxelMessage)
        {
            long key = VoxelLock.GetLockKey(removeVoxelMessage.Position);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }
            byte voxType = World.WORLD.VoxelAt(removeVoxelMessage.Position);

            RemoveWorldItem(removeVoxelMessage.Position, PrilerelNetworkHandler.NetworkHandler.Host);
            RemoveVoxelSpawningPoint(removeVoxelMessage.Position, voxType);

            VLockChangeLog.LogChange(removeVoxelMessage.Position.X, removeVoxelMessage.Position.Y, removeVoxelMessage.Position.Z, (byte)VoxelType.Air);
            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(removeVoxelMessage.Position, (byte)VoxelType.Air, null, false);

            World.WORLD.SetVoxel(comand);

            return true;
        }

        /// <summary>
        /// Air and Bedrock are refused and unlocked. The removed item comes from the world grid, or
        /// is made fresh by ItemFactory for the voxel type. Bots store or drop it. Any other
        /// gamer's item goes to PlayerOne.
        /// </summary>
        private bool RemoveVoxel_Offline(Vector3i pos, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);

            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }

            VoxelType vType = (VoxelType)World.WORLD.VoxelAt(pos);

            // Resources dont need to be removed.
            if (vType != VoxelType.Air && vType != VoxelType.Bedrock)
            {
                BaseItem item = RemoveWorldItem(pos, gamer);
                if (item == null)
                {
                    item = ItemFactory.GetItem(vType);
                }

                if (gamer.IsBot)
                {
                    GameWorld.GAMEWORLD._bots.AddToStorageOrDrop(item, gamer);
                }
                else
                {
                    Player.PlayerOne.UpdateBlocks(item, true);
                    if (!Player.PlayerOne.AddToInventory(item))                // Add the voxel to the inventory instead.
                    {
                        Player.PlayerOne.Drop(item);
                    }
                }

                RemoveVoxelSpawningPoint(pos, (byte)item.VoxType);

                VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.Air);
                SetVoxelCommand command = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.Air, null, false);
                World.WORLD.SetVoxel(command);

                return true;
            }

            VoxelLock.UnLockVoxel(key);
            return false;
        }

        /// <summary>
        /// Works like the offline path, but broadcasts the removal as Air before applying it
        /// locally. Receivers take it through the from.IsHost branch of RemoveVoxel_FromNetwork.
        /// </summary>
        private bool RemoveVoxel_FromHost(Vector3i pos, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);

            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }

            VoxelType vType = (VoxelType)World.WORLD.VoxelAt(pos);

            // Resources dont need to be removed.
            if (vType != VoxelType.Air && vType != VoxelType.Bedrock)
            {
                BaseItem item = RemoveWorldItem(pos, gamer);
                if (item == null)
                {
                    item = ItemFactory.GetItem(vType);
                }

                if (gamer.IsBot)
                {
                    GameWorld.GAMEWORLD._bots.AddToStorageOrDrop(item, gamer);
                }
                else
                {
                    Player.PlayerOne.UpdateBlocks(item, true);
                    if (!Player.PlayerOne.AddToInventory(item))                // Add the voxel to the inventory
                    {
                        Player.PlayerOne.Drop(item);
                    }
                }

                RemoveVoxelSpawningPoint(pos, (byte)item.VoxType);

                VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.Air);
                SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.Air, null, false);

                if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
                {
                    var msg = RemoveVoxelMessage.PackMessage(pos, (byte)VoxelType.Air);
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                }
                World.WORLD.SetVoxel(comand);

                return true;
            }

            VoxelLock.UnLockVoxel(key);
            return false;
        }

        /// <summary>
        /// Removes the voxel locally at once, with the command's last argument true, and later
        /// settles it with SetVoxelCommand.ClearACK on an ACK or REWIND. The original type vType
        /// goes to the host so it can use it when its own data shows LockedBlock.
        /// </summary>
        private bool RemoveVoxel_FromClient(Vector3i pos, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(pos);   // do a priority based set lock - higher priority overwrites existing lock based on time
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }

            VoxelType vType = (VoxelType)World.WORLD.VoxelAt(pos);

            // Resources dont need to be removed.
            if (vType != VoxelType.Air && vType != VoxelType.Bedrock)
            {
                BaseItem item = RemoveWorldItem(pos, gamer);

                // Only an item found in the world grid is picked up now. Voxels with no grid item
                // are added to the inventory when the ACK arrives.
                if (item != null)
                    item.Pickup(Player.PlayerOne);

                VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.Air);
                SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.Air, null, true);

                World.WORLD.SetVoxel(comand);

                NetworkMessage msg = RemoveVoxelMessage.PackMessage(pos, (byte)vType);
                msg.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                msg.Broadcast = false;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);

                return true;
            }

            VoxelLock.UnLockVoxel(key);
            return false;
        }

        /// <summary>
        /// Validates a client's removal as host. A LockedBlock is resolved through the change log,
        /// and if that still says LockedBlock the client's reported type is used. Example: world
        /// LockedBlock, log LockedBlock, client reports type X, so X is treated as the removed
        /// type. Air and Bedrock are refused.
        /// </summary>
        private bool ManageRemoveVoxelMessage_AsHost(Vector3i pos, byte vType, PrilerelNetworkGamer gamer)
        {
            // called on dedi host only - DIRECT REQUEST for remove voxel with resulting remove command only if allowed
            long key = VoxelLock.GetLockKey(pos);   // do a priority based set lock - higher priority overwrites existing lock based on time
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }

            byte _voxType = World.WORLD.VoxelAt(pos);

            if (_voxType == (byte)VoxelType.LockedBlock)     // voxel log has probably been pushed from old terrain data when host hasnt gotten a notify yet
            {
                _voxType = VLockChangeLog.GatherTypeAt(pos.X, pos.Y, pos.Z);
                if (_voxType == (byte)VoxelType.LockedBlock)              // tell receiver to trust client
                {
                    _voxType = vType;
                }
            }

            if (_voxType != (byte)VoxelType.Air && _voxType != (byte)VoxelType.Bedrock)
            {
                BaseItem item = RemoveWorldItem(pos, gamer);

                RemoveVoxelSpawningPoint(pos, _voxType);

                VLockChangeLog.LogChange(pos.X, pos.Y, pos.Z, (byte)VoxelType.Air);
                SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(pos, (byte)VoxelType.Air, null, false);
                World.WORLD.SetVoxel(comand);

                // Broadcast to everyone. The message carries the world item, which may be null,
                // the resolved type and the requester's id, so only the requester adds it to their
                // inventory.
                NetworkMessage msg = RemoveVoxelMessage_ACK.PackMessage(pos, item, _voxType, gamer.UniqueID);
                msg.Broadcast = true;
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);

                return true;
            }
            else
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }
        }

        /// <summary>
        /// Other players apply the removal like a host command, queuing it when the voxel is
        /// locked. The requester already removed the voxel locally, so it only clears the pending
        /// command and adds the item, or one made from the voxel type, falling back to a drop when
        /// the inventory is full.
        /// </summary>
        public void RemoveVoxel_ACK(RemoveVoxelMessage_ACK msg)
        {
            if (msg.AckTargetPlayerUniqueId != PrilerelNetworkHandler.NetworkHandler.ThisGamer.UniqueID)
            {
                // this message is not for me - just apply
                RemoveVoxelMessage fromMsg = new RemoveVoxelMessage { Position = msg.Position };
                if (!RemoveVoxelCommand_FromNetwork(fromMsg))
                    _hostItemRemoveVoxelCommands__FromNetwork.Add(fromMsg);
            }
            else
            {
                // clear the special command and add to our inventory
                SetVoxelCommand.ClearACK(msg.Position);

                BaseItem item = msg.Item;
                if (item == null)
                {
                    item = ItemFactory.GetItem((VoxelType)msg.VType);
                }
                if (!Player.PlayerOne.AddToInventory(item))
                {
                    Player.PlayerOne.Drop(item);
                }
            }
        }

        /// <summary>
        /// Only clears the pending command at this position. No inventory change is made here.
        /// </summary>
        public void RemoveVoxel_REWIND(RemoveVoxelMessage_REWIND msg)
        {
            SetVoxelCommand.ClearACK(msg.Position);
        }


        #endregion

        #region Set Voxel

        // A voxel item, directly inserts but creates a setvoxel command
        // Callers set voxels by setting the data in the voxelinitializer the sycing to the terrain (through commands), either through the host automatically, or notifying the host              
        public bool SetVoxel(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            IOwnerInteractive iOwnership = item as IOwnerInteractive;
            if (iOwnership != null)
            {
                iOwnership.UniqueId = Player.PlayerOne.UniqueId;
            }

            // give NetworkID unconditionally
            if (item != null) 
            {
                item.NetworkId = WorldItems.GetItemNetworkID();
            }

            if (!PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                return SetVoxel_Offline(item, gamer);
            }

            if (gamer.IsHost)
            {
                return SetVoxel_FromHost(item, gamer);
            }

            
            return SetVoxel_FromClient(item, gamer);
        }

        /// <summary>
        /// Locks with the new type and accepts only when the current voxel is Air. Chunks that are
        /// not generated read as non-Air, so they are refused. The world item and spawn point are
        /// added before the change is logged and applied.
        /// </summary>
        private bool SetVoxel_Offline(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            // verify voxel type (far away chunks are not gen'd)
            VoxelType voxAt = (VoxelType)World.WORLD.VoxelAt(item.Position);
            if (voxAt != VoxelType.Air)       // far away chunks are not gen'd.
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            InsertWorldItem(item);
            AddVoxelSpawningPoint(item.Position, (byte)item.VoxType);

            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(item.Position, (byte)item.VoxType, item, false);

            World.WORLD.SetVoxel(comand);

            return true;
        }


        /// <summary>
        /// Works like the offline path, but broadcasts the SetVoxelMessage before applying it
        /// locally.
        /// </summary>
        private bool SetVoxel_FromHost(VoxelTypeItem item, PrilerelNetworkGamer gamer)
        {
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            // verify voxel type (far away chunks are not gen'd)
            VoxelType voxAt = (VoxelType)World.WORLD.VoxelAt(item.Position);
            if (voxAt != VoxelType.Air)       // far away chunks are not gen'd.
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            InsertWorldItem(item);
            AddVoxelSpawningPoint(item.Position, (byte)item.VoxType);

            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);
            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(item.Position, (byte)item.VoxType, item, false);

            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
            {
                NetworkMessage msg = SetVoxelMessage.PackMessage(comand, item);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                msg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
            }

            World.WORLD.SetVoxel(comand);

            return true;
        }

        /// <summary>
        /// Mirrors RemoveVoxel_FromNetwork. Host messages are applied or queued for retry, and
        /// client requests are validated here, with the rejected ones answered by a REWIND to that
        /// client.
        /// </summary>
        public void SetVoxel_FromNetwork(SetVoxelMessage msg, PrilerelNetworkGamer from)
        {
            if (from.IsHost)
            {
                if (!SetVoxelCommand_FromNetwork(msg))
                    _hostItemSetVoxelCommands__FromNetwork.Add(msg);
            }
            else
            {
                if (!SetVoxel_AsHost(msg, from))
                {
                    NetworkMessage rewindMsg = SetVoxelMessage_REWIND.PackMessage(msg.Position, msg.VoxelType, msg.item);
                    rewindMsg.Gamer_To = from;
                    rewindMsg.Broadcast = false;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(rewindMsg);
                }
            }
        }

        /// <summary>
        /// Locks with the Air type and does not check the current voxel, so the host's decision is
        /// applied as it is. A null or stack item still sets the voxel, but adds no world item.
        /// </summary>
        private bool SetVoxelCommand_FromNetwork(SetVoxelMessage setVoxelMessage)
        {
            long key = VoxelLock.GetLockKey(setVoxelMessage.Position);
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }

            InsertWorldItem(setVoxelMessage.item);
            AddVoxelSpawningPoint(setVoxelMessage.Position, setVoxelMessage.VoxelType);

            VLockChangeLog.LogChange(setVoxelMessage.Position.X, setVoxelMessage.Position.Y, setVoxelMessage.Position.Z, setVoxelMessage.VoxelType);
            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(setVoxelMessage.Position, setVoxelMessage.VoxelType, setVoxelMessage.item as VoxelTypeItem, false);

            World.WORLD.SetVoxel(comand);

            return true;
        }

        /// <summary>
        /// The change is logged before the item is inserted, the command is marked true for a later
        /// ClearACK, and the request is sent to the host before the local change is applied.
        /// </summary>
        private bool SetVoxel_FromClient(VoxelTypeItem item, PrilerelNetworkGamer gamer)    // called by gamer that sets voxel, let the terrain change ahead of server confirm
        {
            long key = VoxelLock.GetLockKey(item.Position);
            if (!VoxelLock.LockVoxel(key, (byte)item.VoxType))
            {
                return false;
            }
            // verify voxel type (far away chunks are not gen'd)
            VoxelType voxAt = (VoxelType)World.WORLD.VoxelAt(item.Position);
            if (voxAt != VoxelType.Air)       // far away chunks are not gen'd.
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            VLockChangeLog.LogChange(item.Position.X, item.Position.Y, item.Position.Z, (byte)item.VoxType);

            InsertWorldItem(item);
            AddVoxelSpawningPoint(item.Position, (byte)item.VoxType);

            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(item.Position, (byte)item.VoxType, item, true);

            NetworkMessage msg = SetVoxelMessage.PackMessage(comand, item);
            msg.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
            msg.Broadcast = false;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);

            World.WORLD.SetVoxel(comand);
            return true;
        }

        /// <summary>
        /// Accepts Air and also LockedBlock, even when the log lookup leaves LockedBlock. Example:
        /// world LockedBlock and log Stone is refused, while log Air or log LockedBlock is
        /// accepted. On acceptance it also reports the position to the terrain system's
        /// client-change log and broadcasts the ACK before applying locally.
        /// </summary>
        private bool SetVoxel_AsHost(SetVoxelMessage setVoxelMessage, PrilerelNetworkGamer gamer)    // host receives request to setvoxel from client with possible denial or accept
        {
            // called on host only - DIRECT REQUEST for setvoxel with resulting setvoxel command only if allowed
            long key = VoxelLock.GetLockKey(setVoxelMessage.Position);  // do a priority based set lock - higher priority overwrites existing lock based on time
            if (!VoxelLock.LockVoxel(key, (byte)VoxelType.Air))
            {
                return false;
            }

            // verify voxel type (far away chunks are not gen'd)
            VoxelType voxAt = (VoxelType)World.WORLD.VoxelAt(setVoxelMessage.Position);
            if (voxAt == VoxelType.LockedBlock)           //  its LockedBlock - lookup the actual voxel data and see what the client viewed
            {
                voxAt = (VoxelType)VLockChangeLog.GatherTypeAt(setVoxelMessage.Position.X, setVoxelMessage.Position.Y, setVoxelMessage.Position.Z);
                // if it is still locked block, pass it through anyway - means the client probably has a point of view block farther ahead than it has actually spawned 
                // (empty space displaying actual ground in view) and it hasn't logged it yet or unlocked the VLock
            }
            if (voxAt != VoxelType.Air && voxAt != VoxelType.LockedBlock)       // far away chunks are not gen'd.
            {
                VoxelLock.UnLockVoxel(key);
                return false;
            }

            InsertWorldItem(setVoxelMessage.item);
            AddVoxelSpawningPoint(setVoxelMessage.Position, setVoxelMessage.VoxelType);

            VLockChangeLog.LogChange(setVoxelMessage.Position.X, setVoxelMessage.Position.Y, setVoxelMessage.Position.Z, setVoxelMessage.VoxelType);
            GameWorld.GAMEWORLD._terrainSystem.LogClientVoxelChange(setVoxelMessage.Position);
            SetVoxelCommand comand = SetVoxelCommand.AllocateCommand(setVoxelMessage.Position, setVoxelMessage.VoxelType, setVoxelMessage.item as VoxelTypeItem, false);

            NetworkMessage msg = SetVoxelMessage_ACK.PackMessage(comand, setVoxelMessage.item, gamer);
            msg.Broadcast = true;
            msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);

            World.WORLD.SetVoxel(comand);
            return true;
        }

        /// <summary>
        /// Other players apply the change or queue it for retry. The requester already placed the
        /// voxel, so it only clears its pending command.
        /// </summary>
        public void SetVoxel_ACK(SetVoxelMessage_ACK msg, PrilerelNetworkGamer gamer)
        {
            if (msg.AckTargetPlayerUniqueId != PrilerelNetworkHandler.NetworkHandler.ThisGamer.UniqueID)
            {
                SetVoxelMessage message = new SetVoxelMessage { item = msg.item, Position = msg.Position, VoxelType = msg.VoxelType };
                if (!SetVoxelCommand_FromNetwork(message))
                    _hostItemSetVoxelCommands__FromNetwork.Add(message);
            }
            else
            {
                SetVoxelCommand.ClearACK(msg.Position);
            }
        }

        /// <summary>
        /// Undoes this client's optimistic placement. It takes the item back out of the world grid,
        /// or makes one from the voxel type, returns it to the inventory or drops it, and removes
        /// any spawn point it added.
        /// </summary>
        public void SetVoxel_REWIND(SetVoxelMessage_REWIND msg, PrilerelNetworkGamer gamer)
        {
            // clears the special setvoxel command and "removes" the item from our world - actually adding it to our inventory
            SetVoxelCommand.ClearACK(msg.Position);

            BaseItem item = RemoveWorldItem(msg.Position, PrilerelNetworkHandler.NetworkHandler.ThisGamer);
            if (item == null)
            {
                item = ItemFactory.GetItem((VoxelType)msg.VoxelType);
            }

            if (!Player.PlayerOne.AddToInventory(item))
            {
                Player.PlayerOne.Drop(item);
            }

            RemoveVoxelSpawningPoint(msg.Position, (byte)item.VoxType);
        }
        #endregion

        #endregion

        #region Save and Load

        /// <summary>
        /// Packs the placed items together with _droppedItems. Items waiting in _immortalItems are
        /// not included.
        /// </summary>
        public NetworkMessage PackItems()
        {
            List<BaseItem> items = ItemsInWorld.GetAllItemsAsList();
            return SyncWorldItemsMessage.PackMessage(items, _droppedItems);
        }

        /// <summary>
        /// Each incoming placed item goes through InsertWorldItem, so it reaches the power grid,
        /// door list and light map as well as the grid. Dropped items are added as they arrive,
        /// keeping their Expiration, unlike LoadDroppedItem_FromDeserializeList.
        /// </summary>
        public void UnPackItems(SyncWorldItemsMessage swiMsg)
        {
            ItemsInWorld.Clear();

            foreach (BaseItem item in swiMsg.WorldItemsList)
            {
                InsertWorldItem(item);
            }

            _droppedItems.Clear();
            _droppedItems.AddRange(swiMsg.DroppedItemsList);
        }

        #endregion Save and Load

    }
}
