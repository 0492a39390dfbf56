/*
 * Receives network messages once per frame and routes each one by its NetCode to the game world,
 * its items and voxels, the bots, the player system, the mob life system or a registered loading
 * screen. A single instance is created by Initialize and reached through the static
 * NETWORKGameState field. It keeps two lists: pendingMessages, handed to the network handler at
 * the start of Update, and deferredMessages, for messages that needed GameWorld.GAMEWORLD while it
 * was null. Only deferred messages carry into the next frame, so they are retried until a world
 * exists. AnswerInfoRequest has the host reply to a client with a fixed series of setup messages.
 */
using System.Collections.Generic;
using AiLab.Networking.Mobs;
using AiLab.WorldModel;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.XM_TerrainSystem;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.Network.IO;
using Prilerel.Network.NetworkMessages;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Networking.GameState
{
    /// <summary>
    /// The constructor is private, so instances come only from Initialize.
    /// </summary>
    public class NetworkGameState
    {
        /// <summary>
        /// Set by RegisterLoadingScreenCall and cleared by Reset. While it is set, the world-sync
        /// codes and the game-settings code go to its SyncUpdate instead of the world.
        /// </summary>
        private LoadingScreen loadingScreen;
        /// <summary>
        /// Holds the messages handled in the current Update. Between frames it holds only the
        /// messages deferred in the previous frame.
        /// </summary>
        private List<NetworkMessage> pendingMessages;
        /// <summary>
        /// Null until Initialize runs. Calling Initialize again replaces the instance and discards
        /// any deferred messages the old one held.
        /// </summary>
        public static NetworkGameState NETWORKGameState;
        /// <summary>
        /// Messages deferred this frame because GameWorld.GAMEWORLD was null. They are moved into
        /// pendingMessages after the loop, so they are not added to the list while it is being enumerated.
        /// </summary>
        private List<NetworkMessage> deferredMessages;

        /// <summary>
        /// Starts with two empty lists and no loading screen.
        /// </summary>
        private NetworkGameState()
        {
            this.pendingMessages = new List<NetworkMessage>();
            this.deferredMessages = new List<NetworkMessage>();
            this.pendingMessages.Clear();
            this.deferredMessages.Clear();
        }

        /// <summary>
        /// Must run before anything uses NETWORKGameState, because Update and the other members are
        /// reached through that field.
        /// </summary>
        public static void Initialize()
        {
            NETWORKGameState = new NetworkGameState();
        }

        /// <summary>
        /// Drops the loading screen and replaces both lists. Any messages still waiting for a game
        /// world are discarded, not replayed into the next session.
        /// </summary>
        public void Reset()
        {
            this.loadingScreen = null;
            this.pendingMessages = new List<NetworkMessage>();
            this.deferredMessages = new List<NetworkMessage>();
        }

        /// <summary>
        /// Dispatches each message at most once per frame. A message whose case needs a game world
        /// and finds GameWorld.GAMEWORLD null is deferred. Every other message, including codes
        /// that no case matches, is gone after this frame whether or not anything acted on it.
        /// gameTime is passed to the unpackers for player position and mob updates.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // When this runs, pendingMessages already holds the messages deferred last frame.
            PrilerelNetworkHandler.NetworkHandler.ReceiveMessages(this.pendingMessages);
            // Captured once before the loop and used only by the MSG_HOST_FIN case. The other
            // cases read GameWorld.GAMEWORLD again for each message.
            GameWorld gameWorld_ = GameWorld.GAMEWORLD;
            foreach (NetworkMessage networkMessage in this.pendingMessages)
            {
                switch (networkMessage.Code)
                {
                    // Resets the game first. It then shows a DISCONNECTED box with the message's
                    // text only when the host was not saving and the payload is a string.
                    // HostIsSaving is cleared in every case, so a quit during a save suppresses
                    // one box: with the flag true, no box appears and the flag becomes false.
                    case NetCode.MSG_QUIT:
                        {
                            GameManager.ResetGame();
                            if (GlobalHelpers.HostIsSaving == false)
                            {
                                string err = networkMessage.Object as string;

                                if (err != null)
                                {
                                    MessageBox messageBox = MessageBox.CreateOk("DISCONNECTED", err, LookAndFeel.TitleYPos);
                                    messageBox.OwnerlessMessageBox = true;
                                    GameManager.ScreenManager.AddScreen(messageBox, null);
                                }
                            }
                            GlobalHelpers.HostIsSaving = false;
                            break;
                        }
                    // Removes the departed player from the world. If no world exists yet, the quit
                    // is deferred so the removal still happens once a world exists.
                    case NetCode.MSG_GAMER_QUIT:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            GameWorld.GAMEWORLD.RemoveNetworkPlayer(networkMessage.Gamer_From);
                            break;
                        }
                    // The payload is cast with as, so a non-string payload reaches
                    // HostKickedPlayer as null. This case needs no world and is never deferred.
                    case NetCode.MSG_GATHER_KICK_REQUEST:
                        {
                            string err = networkMessage.Object as string;
                            DebugInGameConsole.HostKickedPlayer(err);
                            break;
                        }
                    // Deferred while there is no world, so GameStarted still runs when the begin
                    // signal arrives before the world is built.
                    case NetCode.MSG_HOST_BEGIN_GAME:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            GameWorld.GAMEWORLD.GameStarted();
                            break;
                        }
                    // Handled with no world check. AnswerInfoRequest describes what the host sends
                    // back.
                    case NetCode.MSG_CLIENT_REQUEST_INFO:
                        {
                            this.AnswerInfoRequest(networkMessage);
                            break;
                        }
                    case NetCode.MSG_HOST_AUTOSAVE:
                        {
                            GameWorld.GAMEWORLD.HostAutoSavesClient(networkMessage);
                            break;
                        }
                    // Sync data for a client that is still loading. It goes only to a registered
                    // loading screen; with none registered, it is dropped, not deferred.
                    case NetCode.MSG_HOST_RV:
                    case NetCode.MSG_HOST_RS:
                    case NetCode.MSG_HOST_RSCI:
                    case NetCode.MSG_HOST_RWI:
                    case NetCode.MSG_HOST_MobInfoSync:
                    case NetCode.MSG_BROADCASTED_LOCK_LOG:
                        {
                            if (this.loadingScreen != null)
                            {
                                this.loadingScreen.SyncUpdate(networkMessage);
                            }
                            break;
                        }
                    // Uses the world captured before the loop. When there is none, the message is
                    // ignored.
                    case NetCode.MSG_HOST_FIN:
                        {
                            if (gameWorld_ != null)
                            {
                                gameWorld_.GatherQuit();
                            }
                            break;
                        }
                    // Never deferred: position updates that arrive without a world or without a
                    // sender are dropped. The unpacker receives gameTime along with the message.
                    case NetCode.MSG_POSITION_UPDATE:
                        {
                            if (GameWorld.GAMEWORLD != null && networkMessage.Gamer_From != null) //pause for guest bug
                            {
                                PlayerUpdateMessage newPosition = PlayerUpdateMessage.UnPackMessage(networkMessage, gameTime);
                                PlayerSystem.Network_PlayerUpdate(newPosition);
                            }
                            break;
                        }
                    // An item drop from another gamer. Like the item and voxel cases below, it is
                    // unpacked only once a world exists, and the sender is passed on with the
                    // unpacked data.
                    case NetCode.MSG_DROP_DROP:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            DropItemMessage_Drop drop = DropItemMessage_Drop.UnPackMessage(networkMessage);

                            GameWorld.GAMEWORLD.DropItem_DROP_FromNetwork(drop, networkMessage.Gamer_From);

                            break;
                        }
                    // Pickups are applied through WorldItems, while drops go to the world itself.
                    case NetCode.MSG_DROP_PICKUP:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            DropItemMessage_PickUp drop = DropItemMessage_PickUp.UnPackMessage(networkMessage);

                            GameWorld.GAMEWORLD.WorldItems.DropItem_PICKUP_FromNetwork(drop, networkMessage.Gamer_From);
                            break;
                        }
                    // Acknowledgements of a drop carry no sender; only the unpacked data is passed
                    // on.
                    case NetCode.MSG_DROP_ACK:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            DropItemMessage_ACK drop = DropItemMessage_ACK.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.DropItem_ACK_FromNetwork(drop);
                            break;
                        }
                    // A rewind also passes no sender and is applied through WorldItems, like
                    // pickups and deletes.
                    case NetCode.MSG_DROP_REWIND:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            DropItemMessage_Rewind drop = DropItemMessage_Rewind.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.DropItem_REWIND_FromNetwork(drop);
                            break;
                        }
                    case NetCode.MSG_DROP_DELETE:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            DropItemMessage_Delete drop = DropItemMessage_Delete.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.DropItem_DELETE_FromNetwork(drop);
                            break;
                        }
                    // Terrain-generation notices. The client form goes to TerrainGen_UpdateClient
                    // and the host form to TerrainGen_NotifyHost; both wait for a world.
                    case NetCode.MSG_NOTIFY_CLIENT:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            TerraingGenMessage_NotifyClient msg = TerraingGenMessage_NotifyClient.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.TerrainGen_UpdateClient(msg);
                            break;
                        }
                    case NetCode.MSG_NOTIFY_HOST:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            TerraingGenMessage_NotifyHost msg = TerraingGenMessage_NotifyHost.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.TerrainGen_NotifyHost(msg);
                            break;
                        }
                    // Voxel removal has propose, acknowledge and rewind codes. Only the proposal
                    // passes the sender; the acknowledgement and rewind pass just their unpacked
                    // data.
                    case NetCode.MSG_REMOVEVOXEL_PROPOSE:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            RemoveVoxelMessage msg = RemoveVoxelMessage.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.RemoveVoxel_FromNetwork(msg, networkMessage.Gamer_From);

                            break;
                        }
                    case NetCode.MSG_REMOVEVOXEL_ACK:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            RemoveVoxelMessage_ACK msg = RemoveVoxelMessage_ACK.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.RemoveVoxel_ACK(msg);

                            break;
                        }
                    case NetCode.MSG_REMOVEVOXEL_REWIND:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            RemoveVoxelMessage_REWIND msg = RemoveVoxelMessage_REWIND.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.RemoveVoxel_REWIND(msg);

                            break;
                        }
                    // Unlike removal, all three voxel-set codes pass the sender to WorldItems.
                    case NetCode.MSG_SETVOXEL_PROPOSE:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            SetVoxelMessage msg = SetVoxelMessage.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.SetVoxel_FromNetwork(msg, networkMessage.Gamer_From);
                            break;
                        }
                    case NetCode.MSG_SETVOXEL_ACK:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            SetVoxelMessage_ACK msg = SetVoxelMessage_ACK.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.SetVoxel_ACK(msg, networkMessage.Gamer_From);
                            break;
                        }
                    case NetCode.MSG_SETVOXEL_REWIND:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            SetVoxelMessage_REWIND msg = SetVoxelMessage_REWIND.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.WorldItems.SetVoxel_REWIND(msg, networkMessage.Gamer_From);
                            break;
                        }
                    // A door operation from another gamer, applied to the world once one exists.
                    case NetCode.MSG_WORLDCHANGE_DOOR_OPERATE:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            DoorOperateMsg msg = DoorOperateMsg.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.OperateDoor(msg);
                            break;
                        }
                    // Bot position and rotation are unpacked by NetworkBot helpers and applied to
                    // the world's bot collection together with the sender.
                    case NetCode.MSG_BOT_POSITION:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            Vector3 pos = NetworkBot.UnPackPositionMessage(networkMessage);
                            GameWorld.GAMEWORLD._bots.BotPosition_FromNetwork(pos, networkMessage.Gamer_From);
                            break;
                        }
                    case NetCode.MSG_BOT_ROTATION:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            float rot = NetworkBot.UnPackRotationMessage(networkMessage);
                            GameWorld.GAMEWORLD._bots.BotRotation_FromNetwork(rot, networkMessage.Gamer_From);
                            break;
                        }
                    // Only clients adopt the host's gameplay time; the host ignores the message.
                    // It is not deferred, so a time that arrives before the world exists is
                    // dropped.
                    case NetCode.MSG_SENDING_GAMETIME:
                        {
                            if (GameWorld.GAMEWORLD != null)
                            {
                                if (PrilerelNetworkHandler.NetworkHandler.IsHost == false)
                                {
                                    GameWorld.GAMEWORLD.gameplayTime = SetTimeOfDayMessage.UnPack(networkMessage);
                                }
                            }
                            break;
                        }
                    // Door interaction uses the DoorInteractMsg from the WorldChange namespace,
                    // written here with its full namespace.
                    case NetCode.MSG_MAP_INTERACT_DOOR:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            SpaceMiner.Networking.NetMessages.WorldChange.DoorInteractMsg msg = SpaceMiner.Networking.NetMessages.WorldChange.DoorInteractMsg.UnPackMessage(networkMessage);
                            GameWorld.GAMEWORLD.InteractDoorNetwork(msg);
                            break;
                        }
                    // Only the host acts on a spawn request, passing the entity type, position and
                    // the requesting client's unique id to HostHandleSpawnRequest. A client still
                    // defers the message while it has no world and ignores it once it has one.
                    case (NetCode)35://NetCode.MSG_MOB_SPAWN_REQUEST:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                            {
                                MobSpawnRequestMsg msg = MobSpawnRequestMsg.UnPack(networkMessage);
                                LifeManager.LifeSystem.HostHandleSpawnRequest(msg.EntityType, msg.Position, msg.ClientUniqueId);
                            }
                            break;
                        }
                    // The reverse split: every peer unpacks the message, but only clients spawn
                    // the mob with the given id and owner.
                    case (NetCode)36: //NetCode.MSG_MOB_SPAWN:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            MobSpawnMsg msg = MobSpawnMsg.UnPack(networkMessage);
                            if (PrilerelNetworkHandler.NetworkHandler.IsHost == false)
                            {
                                LifeManager.LifeSystem.NetworkSpawnMob((int)msg.entityType, msg.position, msg.mobID, msg.ownerID);
                            }
                            break;
                        }
                    // The host picks a new owner for a released mob; clients ignore the message.
                    case (NetCode)37://NetCode.MSG_MOB_RELEASE:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            MobReleaseMsg msg = MobReleaseMsg.UnPack(networkMessage);
                            if (PrilerelNetworkHandler.NetworkHandler.IsHost)
                            {
                                LifeManager.LifeSystem.HostFindNewOwner(msg.mobID);
                            }
                            break;
                        }
                    // Clients apply the host's ownership decision: an ownerID of -1 removes the
                    // entity, and any other value reassigns it. On the host the message is
                    // unpacked and then ignored.
                    case (NetCode)38://NetCode.MSG_MOB_ASSIGN:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            MobAssignMsg msg = MobAssignMsg.UnPack(networkMessage);

                            if (PrilerelNetworkHandler.NetworkHandler.IsHost == false)
                            {
                                if (msg.ownerID == -1)
                                {
                                    LifeManager.LifeSystem.RemoveEntity(msg.mobID);
                                }
                                else
                                {
                                    LifeManager.LifeSystem.ChangeEntityOwner(msg.mobID, msg.ownerID);
                                }
                            }
                            break;
                        }
                    // Mob updates go to the life system on every peer, host included, and the
                    // unpacker uses gameTime.
                    case (NetCode)39: //NetCode.MSG_MOB_UPDATE:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            MobUpdateMsg msg = MobUpdateMsg.UnPack(networkMessage, gameTime);
                            LifeManager.LifeSystem.NetworkUpdateEntity(msg);
                            break;
                        }
                    // The player system resolves a mob hitting a player, but the message still
                    // waits for a world.
                    case (NetCode)40://NetCode.MSG_MOB_HITPLAYER:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            MobHitPlayer msg = MobHitPlayer.UnPack(networkMessage);
                            PlayerSystem.Net_MobHitPlayer(msg);
                            break;
                        }
                    // The three fire-once codes are applied only when a world exists. Otherwise
                    // they are dropped, not deferred.
                    case (NetCode)50: //NetCode.MSG_FIRE_ONCE_BEGIN:
                        {
                            if (GameWorld.GAMEWORLD != null)
                            {
                                Message_FireBegin msg = Message_FireBegin.UnPackMessage(networkMessage);
                                PlayerSystem.Net_ReceiveFireBegin(msg);
                            }
                            break;
                        }
                    case (NetCode)51: //NetCode.MSG_FIRE_ONCE_STOP:
                        {
                            if (GameWorld.GAMEWORLD != null)
                            {
                                Message_FireStop msg = Message_FireStop.UnPackMessage(networkMessage);
                                PlayerSystem.Net_ReceiveFireStop(msg);
                            }
                            break;
                        }
                    case (NetCode)52: //NetCode.MSG_FIRE_ONCE:
                        {
                            if (GameWorld.GAMEWORLD != null)
                            {
                                Message_FireOnce msg = Message_FireOnce.UnPackMessage(networkMessage);
                                PlayerSystem.Net_ReceiveFireOnce(msg);
                            }
                            break;
                        }
                    // A hit on a mob is deferred like other world changes, then passed on as mob
                    // id, damage and firing player id.
                    case (NetCode)54: //NetCode.MSG_FIRE_HIT_MOB:
                        {
                            if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            Message_FireHit_Mob msg = Message_FireHit_Mob.UnPackMessage(networkMessage);
                            LifeManager.LifeSystem.NetworkHitMob(msg.HitMobID, msg.Damage, msg.FiringPlayerID);
                            break;
                        }
                    // The branches are checked in order: a registered loading screen takes the
                    // message; otherwise it is deferred while there is no world; otherwise
                    // PeacefulMode is set from it. A deferred copy is retried next frame and
                    // reaches whichever branch applies then.
                    case (NetCode)60://NetCode.MSG_UPDATEGAMESETTINGS:
                        {
                            if (loadingScreen != null)
                            {
                                this.loadingScreen.SyncUpdate(networkMessage);
                            }
                            else if (GameWorld.GAMEWORLD == null)
                            {
                                this.deferredMessages.Add(networkMessage);
                                break;
                            }
                            else
                            {
                                LifeManager.PeacefulMode = UpdateGameSettings.UnPack(networkMessage);
                            }
                            break;
                        }
                    // Has no world check: the observation state is written to the static
                    // PlayerOne's ObservationMode as soon as it arrives.
                    case (NetCode)72: //NetCode.MSG_SET_OBSERVATION_STATE:
                        {
                            SpaceMiner.GameObjects.Player.PlayerOne.ObservationMode = ObserverMessage.UnPack(networkMessage);
                            break;
                        }
                    // This case and the empty cases that follow match codes but take no action.
                    // Their messages are discarded at the end of the frame, the same as codes that
                    // no case lists.
                    case (NetCode)12: //NetCode.MSG_DROP_INVENTORY_UPDATE:
                        {
                            break;
                        }
                    case (NetCode)19: //NetCode.MSG_TERRAIN_NOTIFY_CLIENT_STRUCT_SET:
                        {
                            break;
                        }
                    case (NetCode)23: //NetCode.MSG_FIRE_PROJECTILE:
                        {
                            break;
                        }
                    case (NetCode)24: //NetCode.MSG_FIRE_PROJECTILE_DETONATE:
                        {
                            break;
                        }
                    case (NetCode)25: //NetCode.MSG_SETVOXELMINEDAMAGE:
                        {
                            break;
                        }
                    case (NetCode)29: //NetCode.MSG_WORLDCHANGE_DOOR_INTERACT:
                        {
                            break;
                        }
                    case (NetCode)41: //NetCode.MSG_MOB_STATUS:
                        {
                            break;
                        }
                    case (NetCode)42: //NetCode.MSG_MOB_WORLD_CHANGE:
                        {
                            break;
                        }
                    case (NetCode)43: //NetCode.MSG_MOB_INFO_SYNC:
                        {
                            break;
                        }
                    case (NetCode)44: //NetCode.MSG_MOB_NEW_ALERT_STATE:
                        {

                            break;
                        }
                    case (NetCode)45: //NetCode.MSG_MOB_INSTINCTS:
                        {
                            break;
                        }
                    case (NetCode)46: //NetCode.MSG_MOB_HITBYWHO:
                        {
                            break;
                        }
                    case (NetCode)47: //NetCode.MSG_MOB_DIED:
                        {
                            break;
                        }
                    case (NetCode)48: //NetCode.MSG_MOB_FIRE_PROJECTILE:
                        {
                            break;
                        }
                    case (NetCode)49: //NetCode.MSG_MOBNPC_SET_CONTROLLERID:
                        {
                            break;
                        }
                    case (NetCode)53: //NetCode.MSG_FIRE_ONCE_BLIND:
                        {
                            break;
                        }
                    case (NetCode)55: //NetCode.MSG_BOT_AISTATEMODIFY_BROADCAST:
                        {
                            break;
                        }
                    case (NetCode)56: //NetCode.MSG_PLAYER_BEGIN_LIFE:
                        {

                            break;
                        }
                    case (NetCode)57: //NetCode.MSG_MOB_PATH:
                        {
                            break;
                        }
                    case (NetCode)58: //NetCode.MSG_MOB_AI_ASSIGNMENT:
                        {
                            break;
                        }
                    case (NetCode)59: //NetCode.MSG_MOBNPC_DELETE:
                        {
                            break;
                        }
                    case (NetCode)61: //NetCode.MSG_QUICKSAVE:
                        {
                            break;
                        }
                    case (NetCode)62: //NetCode.MSG_VOXEL_SYNC:
                        {
                            break;
                        }
                    case (NetCode)63: //NetCode.MSG_CHUNK_RENDER_SYNC:
                        {
                            break;
                        }
                    case (NetCode)64: //NetCode.MSG_POSITION_UPDATE_REQUEST:
                        {
                            break;
                        }
                    case (NetCode)65: //NetCode.MSG_DROPPED_INVENTORY_UPDATE:
                        {
                            break;
                        }
                    case (NetCode)66: //NetCode.MSG_CHAT:
                        {
                            break;
                        }
                    case (NetCode)67: //NetCode.MSG_TIME_SYNC:
                        {
                            break;
                        }
                    case (NetCode)68: //NetCode.MSG_DYNAMIC_ROUTE:
                        {
                            break;
                        }
                    case (NetCode)69: //NetCode.MSG_INVENTORY:
                        {
                            break;
                        }
                    case (NetCode)70: //NetCode.MSG_UPDATE_NAME:
                        {
                            break;
                        }
                    case (NetCode)71: //NetCode.MSG_QUERY_RENDERMIX:
                        {
                            break;
                        }
                }
            }
            // Rebuilds pendingMessages from the deferred messages only. Everything dispatched this frame is
            // dropped.
            this.pendingMessages.Clear();
            this.pendingMessages.AddRange(this.deferredMessages);
            // Emptying the deferred list here means a message is carried one frame at a time; it
            // is carried again only if its case defers it once more.
            this.deferredMessages.Clear();
        }

        /// <summary>
        /// Holds a single loading screen: a later call replaces it and Reset clears it. Until then,
        /// the sync codes keep going to this screen.
        /// </summary>
        public void RegisterLoadingScreenCall(LoadingScreen loadingScreen)
        {
            this.loadingScreen = loadingScreen;
        }

        /// <summary>
        /// On the host, replies to the requesting gamer with, in this order: its player data as
        /// MSG_GATHER_RESPONSE, its unique id, the world info, the world items, the lock change
        /// log, the game settings and the biome type log, each addressed through Gamer_To. On a
        /// client, only the mob broadcast at the end runs.
        /// </summary>
        private void AnswerInfoRequest(NetworkMessage request)
        {
            if (PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                // Looks up the requester's player by world name and gamer, and packs the reply
                // from that player.
                PlayerBase player = PlayerSystem.GetPlayer(GameWorld.GAMEWORLD.WorldName, request.Gamer_From);

                NetworkMessage newMessage = player.PackMessage(NetCode.MSG_GATHER_RESPONSE);
                newMessage.Gamer_To = request.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(newMessage);
                // The unique id comes from the host's records, keyed by the requester's gamertag.
                int uniqueID = Prilerel.Network.IO.HostIO.HostInfo.GetUniqueId(request.Gamer_From.Gamertag);

                NetworkMessage uniqueIDMessage = SyncUniqueID.PackMessage(uniqueID);
                uniqueIDMessage.Gamer_To = request.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(uniqueIDMessage);


                // Spawn height and terrain version are narrowed to byte and spawn to ushort, which
                // wraps in C#'s default unchecked context; for example, a spawn height of 300
                // would be sent as 44.
                NetworkMessage newMessage_INFO = WorldInfo.PackMessage(GlobalHelpers.WorldSeed, GameWorld.GAMEWORLD.GameId, GameWorld.GAMEWORLD.gameplayTime, (byte)GlobalHelpers.SpawnHeight, (ushort)GlobalHelpers.Spawn, (byte)Xenominer_TerrainSystem._TerrainVersion);
                newMessage_INFO.Gamer_To = request.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(newMessage_INFO);
                NetworkMessage itemOperationMessage = GameWorld.GAMEWORLD.WorldItems.PackItems();

                itemOperationMessage.Gamer_To = request.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(itemOperationMessage);

                NetworkMessage lockLogMessage = SpaceMiner.Networking.NetMessages.VLockChangeLogMsg.PackMessage();
                lockLogMessage.Gamer_To = request.Gamer_From;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(lockLogMessage);


                NetworkMessage gameSettingsMessage = SpaceMiner.Networking.NetMessages.UpdateGameSettings.PackMessage(LifeManager.PeacefulMode);
                gameSettingsMessage.Gamer_To = request.Gamer_From;
                // The settings and biome messages also set Broadcast to false; the five messages
                // before them only set Gamer_To.
                gameSettingsMessage.Broadcast = false;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(gameSettingsMessage);

                NetworkMessage biomeTypeMessage = BiomeTypeLogMessage.PackMessage(GameWorld.GAMEWORLD._terrainSystem.BiomeTypeLog);
                biomeTypeMessage.Gamer_To = request.Gamer_From;
                biomeTypeMessage.Broadcast = false;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(biomeTypeMessage);
            }

            // Runs on the host and on clients alike whenever the life system exists, after any
            // host replies.
            if (LifeManager.LifeSystem != null)
            {
                LifeManager.LifeSystem.BroadcastMobs();
            }
        }
    }
}
