/*
 * Keeps the table of known players, keyed by unique id, and applies network traffic to it.
 * GetPlayer creates and loads players, and Network_PlayerUpdate adds remote players on their first
 * update. The fire and hit handlers drive remote weapons and damage, while Update advances remote
 * players each frame. Reads and writes of the players dictionary are made under Monitor.Enter on
 * the dictionary itself, so handlers and the frame update don't touch it at the same moment.
 * IntersectsWithAvatar tests a ray against every avatar using a shared snapshot of the avatar
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AiLab.Networking.Mobs;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Networking.NetMessages;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Network;

namespace SpaceMiner.GameObjects.Players
{
    public class PlayerSystem
    {
        /// <summary>
        /// Keyed by player unique id; this dictionary is also the lock object for every Monitor
        /// block below.
        /// </summary>
        private static Dictionary<int, Player> players = new Dictionary<int, Player>();

        private static Rifle rifle = new Rifle("", 0);
        private static Pistol pistol = new Pistol("", 0);
        private static MachineGun machineGun = new MachineGun("", 0);
        private static RocketLauncher rocketLauncher = new RocketLauncher("", 0);

        public static void Update(GameTime gameTime)
        {
            // Seconds since the last frame, passed to Net_Fire for machine guns whose trigger is
            // held.
            var elapsed = (float) gameTime.ElapsedGameTime.TotalSeconds;

            bool lockTaken = false;
            try
            {
                // The ref lockTaken overload lets the finally block release the monitor only if it
                // was actually acquired, even if an exception interrupts Enter.
                Monitor.Enter(players, ref lockTaken);
                foreach (var player in players.Values)
                {
                    // The local player is skipped; only remote players are driven from here. A
                    // held machine gun fires every frame until Net_ReceiveFireStop releases its
                    // trigger.
                    if (player != Player.PlayerOne)
                    {
                        var tool = player.GetTool();
                        var machineGun = tool as MachineGun;
                        if (machineGun != null && machineGun.TriggerDown)
                        {
                            machineGun.Net_Fire(player, player.Camera.LookVector, elapsed);
                        }

                        player.UpdateAvatarPosition(gameTime);
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }
        }

      
        /// <summary>
        /// This just reads a network update.
        /// </summary>
        /// <param name="msg"></param>
        public static void Network_PlayerUpdate(PlayerUpdateMessage msg)
        {
            Player player = null;
            bool found;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(players,  ref lockTaken);
                // An unknown id means this is the first update received from that player.
                found = players.TryGetValue(msg.PlayerUniqueId, out player);

                if (!found)
                {
                    // The message that creates the player only supplies its position. It is not
                    // passed to NetworkUpdate, so only later messages apply their full contents.
                    player = new Player(msg.Gamer_From,true);
                    //read message and see if we have to change the position
                    player.Position = msg.Position;
                    players[msg.PlayerUniqueId] = player;
                    // Removing before adding keeps the avatar from appearing twice in the world
                    // list.
                    WorldAvatarList.WorldAvatars.RemoveWorldAvatar(player);
                    WorldAvatarList.WorldAvatars.AddWorldAvatar(player);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }

            // Here the announcement runs after the lock has been released.
            if (!found)
            {
                SpaceMiner.GameWorld.AnnouncePlayer(player);
            }

            if (found)
            {
                player.NetworkUpdate(msg);
            }

            
        }
     

       


        /// <summary>
        /// Builds a player according to who owns it. The host's own gamer loads from the world save
        /// and becomes PlayerOne. On the host, a remote gamer is reset for respawn and loaded from
        /// the world's Network path. On a client, the player is unpacked from the host's
        /// playerData, becomes PlayerOne and is saved locally. The result is then put in the avatar
        /// list, announced and stored under its UniqueId.
        /// </summary>
        public static Player GetPlayer(string worldName, PrilerelNetworkGamer gamer, NetworkMessage playerData = null)
        {
            Player player = null;

            if (gamer.IsHost)
            {
                // We are the host so make a default player
                player = new Player(gamer, false);

                LoadPlayer(player, worldName, gamer);
                Player.PlayerOne = player;
            } else if (PrilerelNetworkHandler.NetworkHandler.IsHost && !gamer.IsHost)
            {
                // We are the host get another player
                player = new Player(gamer,true);
                player.PlayerController.ResetForRespawn(0f);
                // Remote players are loaded from a separate path to the host's own save, for
                // example "Alpha\Network" for a world named "Alpha".
                LoadPlayer(player, String.Format("{0}\\Network", worldName), gamer);
            } else if (!PrilerelNetworkHandler.NetworkHandler.IsHost && playerData != null)
            {
                // They are the host get the player
                player = new Player(gamer, false);

                player.UnpackMessage(playerData.Buffer);
                Player.PlayerOne = player;
                PlayerIO playerIO = new PlayerIO(player, gamer);
                // The received state is written to the client's own save under worldName.
                playerIO.Save(worldName);
            }
            
            bool lockTaken = false;
            try
            {
                Monitor.Enter(players,  ref lockTaken);
                // Removing before adding keeps the avatar list free of a duplicate when the same
                // player is fetched again.
                WorldAvatarList.WorldAvatars.RemoveWorldAvatar(player);
                WorldAvatarList.WorldAvatars.AddWorldAvatar(player);

                SpaceMiner.GameWorld.AnnouncePlayer(player);

                // Have to do it this way to keep Gamertag.PlayerUniqueID correct!!!  UniqueID updates to last instance.
                players[player.UniqueId] = player;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }

            return player;
        }

        /// <summary>
        /// The dictionary entry is removed under the lock. The avatar is removed from the world
        /// list afterwards even if no entry existed, so a call for an unknown id still clears the
        /// avatar.
        /// </summary>
        public static void RemoveNetworkPlayer(WorldAvatar player)
        {
            Player p;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(players,  ref lockTaken);
                p = null;
                if (players.TryGetValue(player.UniqueId, out p))
                {
                    players.Remove(player.UniqueId);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }

            WorldAvatarList.WorldAvatars.RemoveWorldAvatar(player);
        }

        public static void ResetPlayers()
        {
            players.Clear();
            // The shared ray-test snapshot is replaced along with clearing the table.
            avatarSnapshot = new WorldAvatarListSnapShot();
        }

        /// <summary>
        /// A failed Load is treated as a new world: the player gets the default equipment and is
        /// saved right away, and non-host players are moved to a spawn point. Developer items and
        /// observer mode are applied afterwards in both cases.
        /// </summary>
        private static void LoadPlayer(Player player, String worldName, PrilerelNetworkGamer owner)
        {
            // Load the player
            PlayerIO playerIO = new PlayerIO(player, (PrilerelNetworkGamer) owner);
            if (!playerIO.Load(worldName)) // if the world hasn't been started yet...
            {
                // Default equip
                Equipinator2000.DefaultEquip(player);
                playerIO.Save(worldName);

                if (!owner.IsHost)
                {
                    player.Position = GlobalHelpers.GetSpawnPoint();
                }
            }

            ObserveLoad(player, owner);
        }

        private static void ObserveLoad(Player player, PrilerelNetworkGamer gamer)
        {
            // Nothing is applied unless there is both a player and a gamer.
            if (player == null || gamer == null)
            {
                return;
            }

            DeveloperLoad(player, gamer.Gamertag);

            // Observation mode is read by gamertag only for non-host players; the host's setting
            // is left as it is.
            if (!gamer.IsHost)
            {
                player.ObservationMode = ObserverModeIO.GetObserverMode(gamer.Gamertag);
            }
        }

        private static void DeveloperLoad(Player player, String gamertag)
        {
            // These items are added on every load, not only when a new save is created.
            if (gamertag.IsDeveloper())
            {
                player.AddToInventory(ItemFactory.GetItem("Gravity Boots"));
                player.AddToInventory(ItemFactory.GetItem("Dark Rise"));
                player.AddToInventory(ItemFactory.GetItem("SpectreTech Power Pro"));
                player.AddToInventory(ItemFactory.GetItem("RJ-45", 3));
                player.AddToInventory(ItemFactory.GetItem("Nanotech Med", 100));
                player.AddToInventory(ItemFactory.GetItem("Nanotech Rad", 100));
                player.AddToInventory(ItemFactory.GetItem("Ice", 100));
                player.AddToInventory(ItemFactory.GetItem("Venator Eggs", 100));
            }
        }

        /// <summary>
        /// To speed read transmissions for fire commands.
        /// </summary>
        /// <param name="fmsg"></param>
        public static void Net_ReceiveFireOnce(Message_FireOnce fmsg)
        {
           

            // Handles a single shot from a remote player. If the tool they hold doesn't match the
            // bullet type, a matching pistol, rifle or rocket launcher is created, given to them
            // as owner and equipped first, so the shot comes from the right weapon.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(players,  ref lockTaken);
                Player p;
                // An unknown id leaves p and pt null, and the shot is dropped.
                players.TryGetValue(fmsg.PlayerID, out p);
                PlayerToolBase pt = null;

                if (p != null)
                {
                    pt = p.GetTool();
                    // Bullet types outside these three cases keep the current tool unchanged.
                    switch (fmsg.BulletType)
                    {
                        case Bullet.BulletType.PistolBullet:
                            Pistol pistol = pt as Pistol;
                            if (pistol == null)
                            {
                                pistol = new Pistol("",0);
                                pistol.SetOwner(p);
                                pistol.Initialize();
                                p.SetTool(pistol);
                                pt = pistol;
                            }
                            break;
                        case Bullet.BulletType.RifleBullet:
                            Rifle rifle = pt as Rifle;
                            if (rifle == null)
                            {
                                rifle = new Rifle("", 0);
                                rifle.SetOwner(p);
                                rifle.Initialize();
                                p.SetTool(rifle);
                                pt = rifle;
                            }
                            break;
                        case Bullet.BulletType.RocketBullet:
                            RocketLauncher rocketLauncher = pt as RocketLauncher;
                            if (rocketLauncher == null)
                            {
                                rocketLauncher = new RocketLauncher("", 0);
                                rocketLauncher.SetOwner(p);
                                rocketLauncher.Initialize();
                                p.SetTool(rocketLauncher);
                                pt = rocketLauncher;
                            }
                            break;
                    }
                }

                // Continuous-fire tools are skipped here because Update fires them while their
                // trigger is held. A one-off shot passes zero elapsed time.
                if (pt != null && !pt.ContinuousFire)
                {
                    pt.Net_Fire(p, fmsg.LookVector, 0);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }

         

        }

     
        /// <summary>
        /// To speed read transmissions of mg fire start.
        /// </summary>
        /// <param name="fbmsg"></param>
        public static void Net_ReceiveFireBegin(Message_FireBegin fbmsg)
        {
            // Equips a machine gun if the player isn't holding one, then sets its trigger down.
            // From then on, Update fires it each frame.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(players, ref lockTaken);
                Player p;
                players.TryGetValue(fbmsg.PlayerID, out p);

                if (p != null)
                {
                    PlayerToolBase pt = p.GetTool();
                    MachineGun machineGun = pt as MachineGun;
                    if(machineGun == null)
                    {
                        machineGun = new MachineGun("", 0);
                        machineGun.SetOwner(p);
                        machineGun.Initialize();
                        p.SetTool(machineGun);
                    }

                    machineGun.ResetTrigger(true);
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }
        }

        /// <summary>
        /// To speed read transmissions of mg stop fire.
        /// </summary>
        /// <param name="fsmsg"></param>
        public static void Net_ReceiveFireStop(Message_FireStop fsmsg)
        {

            bool lockTaken = false;
            try
            {
                Monitor.Enter(players,  ref lockTaken);
                Player p;
                players.TryGetValue(fsmsg.PlayerID, out p);

                if (p != null)
                {
                    PlayerToolBase pt = p.GetTool();
                    var machineGun = pt as MachineGun;
                    // A stop for a player who isn't holding a machine gun does nothing; unlike
                    // fire begin, no weapon is created here.
                    if (machineGun != null)
                    {
                        machineGun.ResetTrigger(false);
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }
        }


        public static void Net_MobHitPlayer(MobHitPlayer mhMsg)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(players,  ref lockTaken);
                // Scans the values for a matching UniqueId instead of looking up the key, and
                // damages only the first match.
                foreach (var p in players.Values)
                {
                    if (p.UniqueId == mhMsg.playerUID)
                    {
                        p.DoDamage(mhMsg.damage);
                        break;
                    }
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(players);
            }
        }

        /// <summary>
        /// Casts a ray against the bounds of each avatar except the caller, shrinking _maxDistance
        /// to each nearer hit. Example: max 10 with hits at 7 and 12 keeps 7, ignores 12 and
        /// returns true; a hit only at 12 returns false. Only whether a hit exists is returned, not
        /// its distance or avatar.
        /// </summary>
        public static bool IntersectsWithAvatar(Vector3 source, Vector3 direction, float _maxDistance, WorldAvatar caller, bool tightCheck)
        {
            // The list is copied into the shared static snapshot first, so the loop reads a fixed
            // copy rather than the live list.
            WorldAvatarList.WorldAvatars.CopyList(avatarSnapshot);

            bool intersectionFound = false;

            for (int i = 0; i < avatarSnapshot.Length; i++)
            {
                 WorldAvatar current = avatarSnapshot.UnsafeAccess(i);

                if (current != caller)
                {
                    BoundingBox avatarBounds = current.AvatarBounds(tightCheck);
                    Ray r = new Ray(source, direction);
                    float? result = r.Intersects(avatarBounds);

                    if (result != null && result.Value < _maxDistance)
                    {
                        _maxDistance = result.Value;
                        intersectionFound = true;
                    }
                }
            }

            return intersectionFound;
        }

        /// <summary>
        /// One buffer reused by every IntersectsWithAvatar call and replaced by ResetPlayers.
        /// </summary>
        public static WorldAvatarListSnapShot avatarSnapshot = new WorldAvatarListSnapShot();

        public static void SendPlayerPositions()
        {
            // Only the local player's state is packed and sent.
            PrilerelNetworkHandler.NetworkHandler.SendMessageIO(Player.PlayerOne.PackUpdateMessage());
        }

       

    }


}
