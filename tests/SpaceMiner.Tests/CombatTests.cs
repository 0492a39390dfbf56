using System;
using System.Collections.Generic;
using AiLab.EntityObjects;
using AiLab.WorldModel;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.ParticleSystems;
using Prilerel.Primitive;
using Prilerel.Screens;
using SpaceMiner.Screens;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.IO;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Bullets, mobs and the player's death as a single-player game runs them: the life system
    /// spawns the mobs, BulletManager flies the bullets into them, and the DeathScreen respawns the
    /// player. The player and the death screen need the screen manager's device (DISPLAY, Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class CombatTests : IDisposable
    {
        static readonly GameTime Tick = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.1));
        static readonly PrilerelNetworkGamer Gamer = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        readonly Game _game = InventoryTests.NewScreenManager();
        readonly Vector3i _spawnPoint = GlobalHelpers.SpawnPoint;
        readonly Player _player;

        public CombatTests()
        {
            // As the game's LoadContent and GameWorld: the single-player network handler, the
            // particle tasks bullets emit, the local player and the life system with a hunter.
            NetworkManager.Initialize();
            if (ParticleSystemTaskList.ps_TaskList_ForThread == null)
                ParticleSystemTaskList.RegisterPSTaskList();
            _player = new Player(Gamer, false);
            Player.PlayerOne = _player;
            LifeManager.PeacefulMode = false;
            EntityBase hunter = new EntityBase { _entityType = (byte)EntityBase.EntityTypes.HUNTER, HostileRangeSq = 25 * 25 };
            LifeManager.StartLifeSystem(_player.UniqueId, _player.Position, new List<EntityBase> { hunter });
        }

        public void Dispose()
        {
            LifeManager.StopLifeSystem();
            LifeManager.PeacefulMode = false;
            BulletManager.Reset();
            WorldAvatarList.Flush();
            Player.PlayerOne = null;
            GlobalHelpers.SpawnPoint = _spawnPoint;
            _game.Dispose();
        }

        /// <summary>
        /// A nest the given distance along X from the player; its mob stands on the cell above.
        /// </summary>
        EntityBase SpawnMob(float distance)
        {
            Vector3i nest = new Vector3i(_player.Position + new Vector3(distance, -1, 0));
            LifeManager.LifeSystem.AddMobSpawnPoints(new List<MobSpawnPoint> { new MobSpawnPointNestHunter(nest, false) });
            LifeManager.LifeSystem.Update(Tick, _player.Position);
            return LifeManager.LifeSystem.GetRenderList()[0];
        }

        /// <summary>
        /// A pistol bullet from 8 cells in front of the mob, aimed through it, flown for a second.
        /// </summary>
        static void Shoot(EntityBase mob, bool processIntersections)
        {
            Vector3 muzzle = mob.Position - new Vector3(8, 0, 0);
            BulletManager.FireBullet(Bullet.BulletType.PistolBullet, muzzle, muzzle + new Vector3(32, 0, 0), false, processIntersections);
            for (int i = 0; i < 10; i++)
                BulletManager.Update(Tick, LifeManager.LifeSystem.GetRenderList(), Player.PlayerOne.Position);
        }

        [Fact]
        public void BulletsFiredAtAMobDamageItOnceEachAndEnoughKillIt()
        {
            EntityBase mob = SpawnMob(10);

            Shoot(mob, true);
            Assert.Equal(EntityBase.MaxHitPoints - 2, mob.HitPoints);

            for (int shot = 2; shot <= 5; shot++)
                Shoot(mob, true);
            Assert.Equal(AnimationType.DYING, mob.CurrentAnimation);
        }

        [Fact]
        public void ShotReplayedFromAnotherPlayerLeavesTheMobUnharmed()
        {
            EntityBase mob = SpawnMob(10);

            Shoot(mob, false);

            Assert.Equal(EntityBase.MaxHitPoints, mob.HitPoints);
        }

        [Fact]
        public void MobRunsToThePlayerInRangeAndStrikes()
        {
            WorldAvatarList.WorldAvatars.AddWorldAvatar(_player);
            EntityBase mob = SpawnMob(6);

            for (int i = 0; i < 30; i++)
                LifeManager.LifeSystem.Update(Tick, _player.Position);

            Assert.True(Vector3.Distance(mob.Position, _player.Position) <= 1.5f);
            Assert.Equal(AnimationType.ATTACK, mob.CurrentAnimation);
            Assert.True(_player.HitPoints < _player.MaxHitPoints);
        }

        [Fact]
        public void PlayerAtZeroHealthDiesAndRespawnsAtTheSpawnPointWithAirToBreathe()
        {
            GlobalHelpers.SpawnPoint = new Vector3i(24, 40, -8);
            _player.Position = new Vector3(60, 30, 60);
            // The starting kit's tank breathed empty, then the rest of the health lost (Normal
            // halves the damage).
            Equipinator2000.DefaultEquip(_player);
            float hours = _player.GetHoursOfAir();
            _player.PersonalStore.Breathe(ref hours);
            hours = 1f;
            Assert.False(_player.PersonalStore.Breathe(ref hours));
            _player.TakeDamage(2 * _player.MaxHitPoints);

            // As GameWorld.Update does when the player's hit points are gone, with the fonts the
            // game loads at start.
            GameFonts.Initialize<XenoMinerFonts>(_game.Content);
            var deathScreen = new DeathScreen();
            GlobalHelpers.screenManager.AddScreen(deathScreen, null);
            for (int i = 0; i < 5; i++)
                GlobalHelpers.screenManager.Update(Tick);
            // The hidden game is never active, so the manager hands its screens no input: as it
            // would to the top screen of the running game.
            deathScreen.HandleInput(Tick, InputState.Instance);

            Assert.Equal(GlobalHelpers.GetSpawnPoint(), _player.Position);
            Assert.Equal(_player.MaxHitPoints, _player.HitPoints);
            Assert.Equal(1, _player.Logger.TotalDeaths);
            hours = 1f;
            Assert.True(_player.PersonalStore.Breathe(ref hours));
        }

        [Fact]
        public void PeacefulModeInTheUserOptionsSpawnsNoneUntilTurnedOff()
        {
            var options = new OptionsIO { PeacefulMode = true };
            LifeManager.LifeSystem.AddMobSpawnPoints(new List<MobSpawnPoint> { new MobSpawnPointNestHunter(new Vector3i(_player.Position), false) });

            LifeManager.LifeSystem.Update(Tick, _player.Position);
            Assert.Empty(LifeManager.LifeSystem.GetRenderList());

            options.PeacefulMode = false;
            LifeManager.LifeSystem.Update(Tick, _player.Position);
            Assert.Single(LifeManager.LifeSystem.GetRenderList());
        }
    }
}
