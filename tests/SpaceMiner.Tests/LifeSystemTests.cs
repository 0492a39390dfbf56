using System;
using System.Collections.Generic;
using AiLab.EntityObjects;
using AiLab.Networking.Mobs;
using AiLab.WorldModel;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// A single-player game: no network handler, which NetworkHandlerTests sets.
    /// </summary>
    [Collection("NetworkHandler")]
    public class LifeSystemTests : IDisposable
    {
        private static readonly GameTime Tick = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.1));
        private readonly PrilerelNetworkHandler _networkHandler = PrilerelNetworkHandler.NetworkHandler;

        public LifeSystemTests()
        {
            PrilerelNetworkHandler.NetworkHandler = null;
            LifeManager.PeacefulMode = false;
            List<EntityBase> templates = new List<EntityBase> { new EntityBase { _entityType = (byte)EntityBase.EntityTypes.HUNTER } };
            LifeManager.StartLifeSystem(7, Vector3.Zero, templates);
            LifeManager.LifeSystem.AddMobSpawnPoints(new List<MobSpawnPoint> { new MobSpawnPointNestHunter(new Vector3i(3, 0, 3), false) });
        }

        public void Dispose()
        {
            LifeManager.StopLifeSystem();
            LifeManager.PeacefulMode = false;
            PrilerelNetworkHandler.NetworkHandler = _networkHandler;
        }

        [Fact]
        public void SpawnPointNearThePlayerSpawnsAMobNearIt()
        {
            LifeManager.LifeSystem.Update(Tick, Vector3.Zero);

            List<EntityBase> mobs = LifeManager.LifeSystem.GetRenderList();
            Assert.Single(mobs);
            Assert.True(Vector3.Distance(new Vector3(3, 0, 3), mobs[0].Position) <= 1.5f);
            Assert.Equal(7, mobs[0]._clientControllerID);
        }

        [Fact]
        public void MobWithoutHitPointsDiesAndIsRemovedAfterDying()
        {
            LifeManager.LifeSystem.Update(Tick, Vector3.Zero);
            EntityBase mob = LifeManager.LifeSystem.GetRenderList()[0];

            LifeManager.LifeSystem.DamageEntity(mob._entityID, default(LifeManager.DamageType), EntityBase.MaxHitPoints, 7);
            Assert.Equal(AnimationType.DYING, mob.CurrentAnimation);
            Assert.Single(LifeManager.LifeSystem.GetRenderList());

            for (int i = 0; i < 30; i++)
                LifeManager.LifeSystem.Update(Tick, Vector3.Zero);
            Assert.Empty(LifeManager.LifeSystem.GetRenderList());
        }

        [Fact]
        public void PeacefulModeSpawnsNothing()
        {
            LifeManager.PeacefulMode = true;

            LifeManager.LifeSystem.Update(Tick, Vector3.Zero);

            Assert.Empty(LifeManager.LifeSystem.GetRenderList());
        }

        [Fact]
        public void SpawnPointFarFromThePlayerWaits()
        {
            LifeManager.LifeSystem.Update(Tick, new Vector3(500, 0, 0));

            Assert.Empty(LifeManager.LifeSystem.GetRenderList());
        }

        [Fact]
        public void MobUpdateMsgKeepsItsFields()
        {
            NetworkMessage sent = MobUpdateMsg.PackMessage(12, new Vector3(1, 2, 3), Vector3.Left);
            NetworkMessage received = new NetworkMessage { Buffer = new DynamicCustomBinaryBuffer(sent.Buffer.Data) };

            MobUpdateMsg msg = MobUpdateMsg.UnPack(received, Tick);

            Assert.Equal(NetCode.MOBUPDATE, sent.Code);
            Assert.Equal(12, msg.mobID);
            Assert.Equal(new Vector3(1, 2, 3), msg.position);
            Assert.Equal(Vector3.Left, msg.rotation);
            Assert.Equal(Tick.TotalGameTime, msg.received);
        }
    }
}
