using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AiLab.EntityObjects;
using AiLab.Networking.Mobs;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.Primitive;

namespace AiLab.WorldModel
{
    /// <summary>
    /// The life system of the running world: it spawns creatures at the spawn points near the
    /// player, runs the creatures this game controls, applies damage, and removes the dead once
    /// they have finished dying. In a network game the host hands out creature ids and owners;
    /// each game runs the creatures it owns and sends their positions to the others.
    /// </summary>
    public class LifeManager
    {
        /// <summary>
        /// Kinds of damage a creature takes.
        /// </summary>
        public enum DamageType
        {
        }

        #region Constants
        /// <summary>
        /// Spawn points within 48 cells of the player spawn.
        /// </summary>
        private const float SpawnRangeSq = 48f * 48f;
        /// <summary>
        /// A creature farther than 96 cells from the player whose game runs it is handed to
        /// another player, or removed when nobody is near.
        /// </summary>
        private const float OwnerRangeSq = 96f * 96f;
        private const float RunSpeed = 4f;
        private const float AttackInterval = 1.5f;
        private const float DyingSeconds = 2f;
        /// <summary>
        /// Creature ids fit in a byte, as the bullet hit message carries them.
        /// </summary>
        private const int MaxMobs = 256;
        #endregion

        #region Static
        /// <summary>
        /// The running life system, or null when no world is running.
        /// </summary>
        public static LifeManager LifeSystem;

        /// <summary>
        /// Unique id of this game's player.
        /// </summary>
        public static int ClientID;

        /// <summary>
        /// No creature spawns while it is set.
        /// </summary>
        public static bool PeacefulMode;

        /// <param name="clientID">Unique id of this game's player</param>
        /// <param name="playerPosition">Where the player starts</param>
        /// <param name="mobTemplates">One creature of each kind; spawns are clones of them</param>
        public static void StartLifeSystem(int clientID, Vector3 playerPosition, List<EntityBase> mobTemplates)
        {
            ClientID = clientID;
            LifeSystem = new LifeManager(playerPosition, mobTemplates);
        }

        public static void StopLifeSystem()
        {
            LifeSystem = null;
        }
        #endregion

        private readonly List<EntityBase> _mobTemplates;
        private readonly List<EntityBase> _entities = new List<EntityBase>();
        private readonly List<MobSpawnPoint> _spawnPoints = new List<MobSpawnPoint>();
        private readonly WorldAvatarListSnapShot _avatars = new WorldAvatarListSnapShot();
        private readonly object _lock = new object();
        private Vector3 _playerPosition;
        private int _nextMobID;

        private LifeManager(Vector3 playerPosition, List<EntityBase> mobTemplates)
        {
            _playerPosition = playerPosition;
            _mobTemplates = mobTemplates;
        }

        private static bool IsNetworkGame
        {
            get { return PrilerelNetworkHandler.NetworkHandler != null && PrilerelNetworkHandler.NetworkHandler.IsNetworkGame; }
        }

        private static bool IsHost
        {
            get { return !IsNetworkGame || PrilerelNetworkHandler.NetworkHandler.IsHost; }
        }

        #region Spawn points
        /// <summary>
        /// Points already known at the same cell are not added twice.
        /// </summary>
        public void AddMobSpawnPoints(List<MobSpawnPoint> spawnPoints)
        {
            lock (_lock)
            {
                foreach (MobSpawnPoint point in spawnPoints)
                {
                    if (FindSpawnPoint(point.Position) == null)
                        _spawnPoints.Add(point);
                }
            }
        }

        /// <summary>
        /// A creature already spawned from the point lives on.
        /// </summary>
        public void RemoveMobSpawnPoint(Vector3i position)
        {
            lock (_lock)
            {
                MobSpawnPoint point = FindSpawnPoint(position);
                if (point != null)
                    _spawnPoints.Remove(point);
            }
        }

        private MobSpawnPoint FindSpawnPoint(Vector3i position)
        {
            for (int i = 0; i < _spawnPoints.Count; i++)
            {
                if (_spawnPoints[i].Position.Equals(position))
                    return _spawnPoints[i];
            }
            return null;
        }

        /// <summary>
        /// Points whose wait is over spawn when the player is near. A network client asks the host
        /// instead and waits for its answer.
        /// </summary>
        private void UpdateSpawnPoints(float dt)
        {
            for (int i = 0; i < _spawnPoints.Count; i++)
            {
                MobSpawnPoint point = _spawnPoints[i];
                if (point.MobID != MobSpawnPoint.NoMob)
                    continue;
                if (point.RespawnTimer > 0)
                {
                    point.RespawnTimer -= dt;
                    continue;
                }
                if (Vector3.DistanceSquared(point.SpawnPosition, _playerPosition) > SpawnRangeSq)
                    continue;

                if (IsHost)
                {
                    EntityBase mob = SpawnMob(point.EntityType, point.SpawnPosition, NewMobID(), ClientID);
                    if (mob == null)
                        continue;
                    point.MobID = mob._entityID;
                    if (IsNetworkGame)
                        SendMobSpawn(mob);
                }
                else
                {
                    point.MobID = MobSpawnPoint.Requested;
                    NetworkMessage message = MobSpawnRequestMsg.PackMessage(point.EntityType, point.SpawnPosition, ClientID);
                    message.Broadcast = false;
                    message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    message.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(message);
                }
            }
        }

        /// <summary>
        /// Ties a creature to the free or waiting point it spawned at.
        /// </summary>
        private void LinkSpawnPoint(EntityBase mob)
        {
            for (int i = 0; i < _spawnPoints.Count; i++)
            {
                MobSpawnPoint point = _spawnPoints[i];
                if (point.MobID < 0 && point.SpawnPosition == mob.Position)
                {
                    point.MobID = mob._entityID;
                    return;
                }
            }
        }
        #endregion

        #region Entities
        /// <summary>
        /// The lowest id from the last one given that no living creature holds, or -1 when all
        /// are taken.
        /// </summary>
        private int NewMobID()
        {
            for (int i = 0; i < MaxMobs; i++)
            {
                int id = (_nextMobID + i) % MaxMobs;
                if (FindEntity(id) == null)
                {
                    _nextMobID = id + 1;
                    return id;
                }
            }
            return -1;
        }

        private EntityBase FindEntity(int mobID)
        {
            for (int i = 0; i < _entities.Count; i++)
            {
                if (_entities[i]._entityID == mobID)
                    return _entities[i];
            }
            return null;
        }

        private EntityBase SpawnMob(byte entityType, Vector3 position, int mobID, int ownerID)
        {
            if (mobID < 0)
                return null;

            EntityBase template = null;
            for (int i = 0; i < _mobTemplates.Count; i++)
            {
                if (_mobTemplates[i]._entityType == entityType)
                {
                    template = _mobTemplates[i];
                    break;
                }
            }
            if (template == null)
                return null;

            EntityBase mob = template.Clone(mobID, position);
            mob._clientControllerID = ownerID;
            mob.Net_LastPositon = position;
            mob.Net_TargetPosition = position;
            _entities.Add(mob);
            return mob;
        }

        private void RemoveAt(int index)
        {
            int mobID = _entities[index]._entityID;
            _entities.RemoveAt(index);

            for (int i = 0; i < _spawnPoints.Count; i++)
            {
                if (_spawnPoints[i].MobID == mobID)
                {
                    _spawnPoints[i].MobID = MobSpawnPoint.NoMob;
                    _spawnPoints[i].RespawnTimer = MobSpawnPoint.RespawnSeconds;
                }
            }
        }

        public void RemoveEntity(int mobID)
        {
            lock (_lock)
            {
                for (int i = 0; i < _entities.Count; i++)
                {
                    if (_entities[i]._entityID == mobID)
                    {
                        RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The living and dying creatures, in a list of the caller's own.
        /// </summary>
        public List<EntityBase> GetRenderList()
        {
            lock (_lock)
            {
                return new List<EntityBase>(_entities);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Spawns, runs the creatures this game controls, and removes the dead whose dying time is
        /// over.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 playerPosition)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            lock (_lock)
            {
                _playerPosition = playerPosition;

                if (!PeacefulMode)
                    UpdateSpawnPoints(dt);

                WorldAvatarList.WorldAvatars.CopyList(_avatars);

                for (int i = _entities.Count - 1; i >= 0; i--)
                {
                    EntityBase entity = _entities[i];
                    if (entity.IsDead)
                    {
                        entity.DyingTimer -= dt;
                        if (entity.DyingTimer <= 0)
                            RemoveAt(i);
                        continue;
                    }

                    if (entity._clientControllerID != ClientID)
                        continue;

                    if (IsNetworkGame && Vector3.DistanceSquared(entity.Position, _playerPosition) > OwnerRangeSq)
                    {
                        ReleaseEntity(entity);
                        continue;
                    }

                    UpdateBehaviour(entity, dt);
                }
            }
        }

        /// <summary>
        /// The creature goes for the nearest avatar within its hostile range, strikes it once in
        /// range every AttackInterval seconds, and idles when nobody is in range.
        /// </summary>
        private void UpdateBehaviour(EntityBase entity, float dt)
        {
            WorldAvatar target = null;
            float nearestSq = entity.GetHostileRange();
            for (int i = 0; i < _avatars.Length; i++)
            {
                WorldAvatar avatar = _avatars.UnsafeAccess(i);
                float distanceSq = Vector3.DistanceSquared(avatar.Position, entity.Position);
                if (distanceSq <= nearestSq)
                {
                    nearestSq = distanceSq;
                    target = avatar;
                }
            }

            if (target == null)
            {
                entity.thePath = null;
                SetAnimation(entity, AnimationType.IDLE);
                return;
            }

            Vector3 toTarget = target.Position - entity.Position;
            if (toTarget != Vector3.Zero)
            {
                entity.TargetRotation = Vector3.Normalize(toTarget);
                entity.Rotation = entity.TargetRotation;
            }
            Vector3i goal = new Vector3i(target.Position);
            if (entity.thePath == null || !entity.thePath.Position().Equals(goal))
                entity.thePath = new EntityPath(goal);

            float attackRangeSq = entity.RangedRangeSq > 0 ? entity.RangedRangeSq : entity.MeleeRangeSq;
            if (nearestSq <= attackRangeSq)
            {
                SetAnimation(entity, AnimationType.ATTACK);
                entity.AttackCooldown -= dt;
                if (entity.AttackCooldown <= 0)
                {
                    entity.AttackCooldown = AttackInterval;
                    HitAvatar(target, entity.GetAttackDamage());
                }
            }
            else
            {
                SetAnimation(entity, AnimationType.RUNNING);
                float step = RunSpeed * dt;
                if (step * step >= nearestSq)
                    entity.Position = target.Position;
                else
                    entity.Position += entity.TargetRotation * step;
            }
        }

        private static void SetAnimation(EntityBase entity, AnimationType animation)
        {
            if (entity.CurrentAnimation == animation)
                return;
            entity.CurrentAnimation = animation;
            entity.LoopAnimation = true;
            entity.TriggerSound(animation);
        }

        /// <summary>
        /// A remote player takes the hit in its own game.
        /// </summary>
        private static void HitAvatar(WorldAvatar avatar, float damage)
        {
            if (IsNetworkGame && avatar.UniqueId != ClientID && avatar.Gamer != null)
            {
                NetworkMessage message = MobHitPlayer.PackMessage(avatar.UniqueId, damage);
                message.Broadcast = false;
                message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                message.Gamer_To = avatar.Gamer;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(message);
            }
            else
            {
                avatar.DoDamage(damage);
            }
        }
        #endregion

        #region Damage
        /// <summary>
        /// A creature whose hit points reach zero dies, and is removed after DyingSeconds.
        /// </summary>
        public void DamageEntity(int mobID, DamageType damageType, float amount, int playerID)
        {
            lock (_lock)
            {
                EntityBase entity = FindEntity(mobID);
                if (entity == null || entity.IsDead)
                    return;

                entity.HitPoints -= amount;
                if (entity.IsDead)
                {
                    entity.DyingTimer = DyingSeconds;
                    entity.Die();
                }
            }
        }

        /// <summary>
        /// Another player's bullet hit a creature.
        /// </summary>
        public void NetworkHitMob(int mobID, byte damage, int firingPlayerID)
        {
            DamageEntity(mobID, default(DamageType), damage, firingPlayerID);
        }

        /// <summary>
        /// True when the ray meets a living creature within maxDistance.
        /// </summary>
        public bool IntersectsWithMobs(Vector3 source, Vector3 direction, float maxDistance, WorldAvatar caller)
        {
            Ray ray = new Ray(source, direction);
            lock (_lock)
            {
                for (int i = 0; i < _entities.Count; i++)
                {
                    if (_entities[i].IsDead)
                        continue;
                    float? distance = ray.Intersects(_entities[i].Bounds());
                    if (distance != null && distance.Value < maxDistance)
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region Network
        private static void SendMobSpawn(EntityBase mob)
        {
            NetworkMessage message = MobSpawnMsg.PackMessage(mob._entityType, mob.Position, mob._entityID, mob._clientControllerID);
            message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(message);
        }

        /// <summary>
        /// The host spawns the creature a client asked for, run by that client, and tells every
        /// peer.
        /// </summary>
        public void HostHandleSpawnRequest(byte entityType, Vector3 position, int clientUniqueId)
        {
            lock (_lock)
            {
                for (int i = 0; i < _spawnPoints.Count; i++)
                {
                    if (_spawnPoints[i].SpawnPosition == position && _spawnPoints[i].MobID >= 0)
                        return;
                }

                EntityBase mob = SpawnMob(entityType, position, NewMobID(), clientUniqueId);
                if (mob == null)
                    return;
                LinkSpawnPoint(mob);
                SendMobSpawn(mob);
            }
        }

        /// <summary>
        /// A creature the host spawned; one this game already has is left as it is.
        /// </summary>
        public void NetworkSpawnMob(int entityType, Vector3 position, int mobID, int ownerID)
        {
            lock (_lock)
            {
                if (FindEntity(mobID) != null)
                    return;
                EntityBase mob = SpawnMob((byte)entityType, position, mobID, ownerID);
                if (mob != null)
                    LinkSpawnPoint(mob);
            }
        }

        /// <summary>
        /// The host gives the creature to the player nearest to it within OwnerRangeSq, or removes
        /// it when there is none, and tells every peer.
        /// </summary>
        public void HostFindNewOwner(int mobID)
        {
            lock (_lock)
            {
                EntityBase entity = FindEntity(mobID);
                if (entity == null)
                    return;

                WorldAvatarList.WorldAvatars.CopyList(_avatars);
                int ownerID = -1;
                float nearestSq = OwnerRangeSq;
                for (int i = 0; i < _avatars.Length; i++)
                {
                    WorldAvatar avatar = _avatars.UnsafeAccess(i);
                    float distanceSq = Vector3.DistanceSquared(avatar.Position, entity.Position);
                    if (avatar.Gamer != null && distanceSq <= nearestSq)
                    {
                        nearestSq = distanceSq;
                        ownerID = avatar.UniqueId;
                    }
                }

                if (ownerID == -1)
                    RemoveEntity(mobID);
                else
                    ChangeEntityOwner(mobID, ownerID);

                if (IsNetworkGame)
                {
                    NetworkMessage message = MobAssignMsg.PackMessage(mobID, ownerID);
                    message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(message);
                }
            }
        }

        /// <summary>
        /// This game stops running a creature that is out of its player's reach.
        /// </summary>
        private void ReleaseEntity(EntityBase entity)
        {
            if (IsHost)
            {
                HostFindNewOwner(entity._entityID);
                return;
            }

            entity._clientControllerID = -1;
            entity.Net_LastPositon = entity.Net_TargetPosition = entity.Position;
            NetworkMessage message = MobReleaseMsg.PackMessage(entity._entityID);
            message.Broadcast = false;
            message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            message.Gamer_To = PrilerelNetworkHandler.NetworkHandler.Host;
            PrilerelNetworkHandler.NetworkHandler.SendMessageR(message);
        }

        public void ChangeEntityOwner(int mobID, int ownerID)
        {
            lock (_lock)
            {
                EntityBase entity = FindEntity(mobID);
                if (entity == null)
                    return;
                entity._clientControllerID = ownerID;
                entity.Net_LastPositon = entity.Net_TargetPosition = entity.Position;
            }
        }

        /// <summary>
        /// The host hands the creatures of a player who left to the players still near them.
        /// </summary>
        public void RemovePlayer(WorldAvatar player)
        {
            if (!IsHost)
                return;

            lock (_lock)
            {
                List<int> owned = new List<int>();
                for (int i = 0; i < _entities.Count; i++)
                {
                    if (_entities[i]._clientControllerID == player.UniqueId)
                        owned.Add(_entities[i]._entityID);
                }
                for (int i = 0; i < owned.Count; i++)
                    HostFindNewOwner(owned[i]);
            }
        }

        /// <summary>
        /// Position of a creature another game runs.
        /// </summary>
        public void NetworkUpdateEntity(MobUpdateMsg msg)
        {
            lock (_lock)
            {
                EntityBase entity = FindEntity(msg.mobID);
                if (entity == null || entity._clientControllerID == ClientID)
                    return;
                entity.SetNetworkTarget(msg.position, msg.rotation, msg.received);
            }
        }

        /// <summary>
        /// Sends where each living creature this game runs is.
        /// </summary>
        public void SendMobPositions()
        {
            lock (_lock)
            {
                for (int i = 0; i < _entities.Count; i++)
                {
                    EntityBase entity = _entities[i];
                    if (entity._clientControllerID != ClientID || entity.IsDead)
                        continue;
                    NetworkMessage message = MobUpdateMsg.PackMessage(entity._entityID, entity.Position, entity.Rotation);
                    message.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageIO(message);
                }
            }
        }

        /// <summary>
        /// The host tells every peer about every living creature, so a player who just joined
        /// gets them; the others already have them and leave them as they are.
        /// </summary>
        public void BroadcastMobs()
        {
            if (!IsNetworkGame || !IsHost)
                return;

            lock (_lock)
            {
                for (int i = 0; i < _entities.Count; i++)
                {
                    if (!_entities[i].IsDead)
                        SendMobSpawn(_entities[i]);
                }
            }
        }
        #endregion
    }
}
