using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using Xunit;
using ZalbeTo;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// Devices placed in the world as the game places them (WorldItems.SetVoxel), on the arena's
    /// VLock (0, 0) with the shipped voxel types; the world thread's part, writing the queued voxel
    /// edits into the VLock, is Settle. Needs DISPLAY (Xvfb).
    /// </summary>
    [Collection("GraphicsDevice")]
    public class PowerGridTests
    {
        static readonly PrilerelNetworkGamer Gamer = new PrilerelNetworkGamer("Miner", "Miner", 1, true, true);

        sealed class DeviceWorld : IDisposable
        {
            public readonly Game Game;
            public readonly GameWorld GameWorld;
            public readonly Player Player = new Player(Gamer, false);
            public readonly VLockData Vlock;
            readonly VDataManager_Arena _data;
            readonly List<SetVoxelCommand> _edits = new List<SetVoxelCommand>();
            readonly VoxelTypeCodex _previousCodex;

            public DeviceWorld()
            {
                AudioTests.RestartAudio();
                Game = InventoryTests.NewScreenManager();
                NetworkManager.Initialize();
                // VoxelWorldTests sets its own voxel types when first used; these are put back after.
                RuntimeHelpers.RunClassConstructor(typeof(VoxelWorldTests).TypeHandle);
                _previousCodex = VET_TerrainSystem._voxelCodex;
                GameWorld = BotTests.ArenaGameWorld(Game, _edits, out Vlock, out _data);
                VertexLightProcessor.SetLookups(VET_TerrainSystem._voxelCodex);
                GameWorld.gameWorldGameTime = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.Zero);
                GameWorld.gameplayTime = new DateTime(2000, 1, 1, 12, 0, 0);
                Player.PlayerOne = Player;
                Player.PlayerController.SetPosition(new Vector3(40, 64, 40));
            }

            public void Place(BaseItem item, int x, int y, int z)
            {
                item.Position = new Vector3i(x, y, z);
                Assert.True(GameWorld.WorldItems.SetVoxel((VoxelTypeItem)item, Gamer));
                Settle();
                Step(0);
            }

            public void Settle()
            {
                foreach (var edit in _edits)
                {
                    VDataChildManager.ProcessSetVoxelCommand(edit, Vlock);
                    edit.FinalizeCommand();
                }
                _edits.Clear();
            }

            /// <summary>
            /// One game frame of ms milliseconds for the world's items.
            /// </summary>
            public GameTime Step(int ms)
            {
                var time = GameWorld.gameWorldGameTime.TotalGameTime + TimeSpan.FromMilliseconds(ms);
                GameWorld.gameWorldGameTime = new GameTime(time, TimeSpan.FromMilliseconds(ms));
                GameWorld.WorldItems.Update(GameWorld.gameWorldGameTime, GameWorld.gameplayTime);
                Settle();
                return GameWorld.gameWorldGameTime;
            }

            /// <summary>
            /// The world thread's relight of the VLock after an edit.
            /// </summary>
            public void Relight()
            {
                VertexLightProcessor.SetLightHeights(Vlock);
                new VertexLightProcessor().PropInternal(_data, Vlock);
            }

            public byte VoxelAt(int x, int y, int z)
            {
                return World.WORLD.VoxelAt(x, y, z);
            }

            public void Dispose()
            {
                World.WORLD = null;
                GameWorld.GAMEWORLD = null;
                Player.PlayerOne = null;
                VET_TerrainSystem._voxelCodex = _previousCodex;
                if (_previousCodex != null)
                    VertexLightProcessor.SetLookups(_previousCodex);
                VLockChangeLog.FlushLog();
                VoxelLock.Flush();
                Game.Dispose();
            }
        }

        /// <summary>
        /// A two-panel door opening upward from its frame at (4, 64, 4), and a switch wired to the
        /// frame through a conduit.
        /// </summary>
        static Switch BuildDoor(DeviceWorld w)
        {
            var frame = (DoorFrame)ItemFactory.GetItem("Dual Panel Door Frame");
            frame.Direction = Vector3.Up;
            w.Place(frame, 4, 64, 4);
            w.Place(ItemFactory.GetItem("Door Panel"), 4, 65, 4);
            w.Place(ItemFactory.GetItem("Door Panel"), 4, 66, 4);
            w.Place(ItemFactory.GetItem("Conduit"), 5, 64, 4);
            var signal = (Switch)ItemFactory.GetItem("Signal Switch");
            w.Place(signal, 6, 64, 4);
            // The first use arms the frame; each further use reaches one more cell.
            for (int i = 0; i < 3; i++)
                frame.PlayerInteract(w.Player, true);
            return signal;
        }

        static void Press(DeviceWorld w, Switch signal)
        {
            signal.PlayerInteract(w.Player, true);
            for (int i = 0; i < 8; i++)
                w.Step(600);
        }

        [Fact]
        public void SwitchSignalThroughAConduitOpensTheDoorAndTheNextClosesIt()
        {
            using var w = new DeviceWorld();
            var signal = BuildDoor(w);

            Press(w, signal);
            Assert.Equal((byte)VoxelType.Door_Opening, w.VoxelAt(4, 65, 4));
            Assert.Equal((byte)VoxelType.Door_Opening, w.VoxelAt(4, 66, 4));

            Press(w, signal);
            Assert.Equal((byte)VoxelType.DoorPanel, w.VoxelAt(4, 65, 4));
            Assert.Equal((byte)VoxelType.DoorPanel, w.VoxelAt(4, 66, 4));
        }

        [Fact]
        public void DoorClosingOnAPlayerUnderARoofHoldsAndHurtsThem()
        {
            using var w = new DeviceWorld();
            var signal = BuildDoor(w);
            Press(w, signal);
            w.Vlock.SetVoxel(4, 68, 4, (byte)VoxelType.LIGHT_BASALT);
            // Feet in the door's far cell, head under the roof.
            w.Player.PlayerController.SetPosition(new Vector3(4.5f, 67.5f, 4.5f));
            float hitPoints = w.Player.HitPoints;

            Press(w, signal);

            Assert.True(w.Player.HitPoints < hitPoints);
            Assert.Equal((byte)VoxelType.Door_Opening, w.VoxelAt(4, 66, 4));
        }

        [Fact]
        public void DoorHeldOnItsLastClosingStepClosesOnceThePlayerStepsAway()
        {
            using var w = new DeviceWorld();
            var signal = BuildDoor(w);
            Press(w, signal);
            w.Vlock.SetVoxel(4, 69, 4, (byte)VoxelType.LIGHT_BASALT);
            w.Player.PlayerController.SetPosition(new Vector3(4.5f, 68.5f, 4.5f));
            float hitPoints = w.Player.HitPoints;
            Press(w, signal);
            Assert.True(w.Player.HitPoints < hitPoints);

            w.Player.PlayerController.SetPosition(new Vector3(10.5f, 64.5f, 10.5f));
            for (int i = 0; i < 8; i++)
                w.Step(600);

            Assert.Equal((byte)VoxelType.DoorPanel, w.VoxelAt(4, 65, 4));
            Assert.Equal((byte)VoxelType.DoorPanel, w.VoxelAt(4, 66, 4));
        }

        /// <summary>
        /// A player out of reach of any panel, in reach of a relay, with a battery 200 short of
        /// full.
        /// </summary>
        static Battery PlayerByARelay(DeviceWorld w)
        {
            var backpack = (Backpack)ItemFactory.GetItem("DayTrek II");
            w.Player.Equip(backpack, false);
            var battery = (Battery)ItemFactory.GetItem("Celrite+");
            backpack.GearSlots.Add(battery);
            battery.Discharge(200);
            w.Place(ItemFactory.GetItem("DataEnergy Relay 5x"), 14, 64, 14);
            return battery;
        }

        static float Charge(DeviceWorld w, Battery battery)
        {
            w.GameWorld.WorldItems.PowerGrid.Update(w.GameWorld, w.Step(1200));
            return battery.PowerAmount;
        }

        [Fact]
        public void RelayCarriesASolarPanelsPowerToThePlayerAndNoneWithoutIt()
        {
            using var w = new DeviceWorld();
            var battery = PlayerByARelay(w);
            Assert.Equal(200f, Charge(w, battery));

            w.Place(ItemFactory.GetItem("Class A Solar Array"), 2, 64, 2);
            w.Relight();
            Assert.True(Charge(w, battery) > 200f);
        }

        [Fact]
        public void MiningThePanelCutsTheRelayOff()
        {
            using var w = new DeviceWorld();
            var battery = PlayerByARelay(w);
            w.Place(ItemFactory.GetItem("Class A Solar Array"), 2, 64, 2);
            w.Relight();

            Assert.True(w.GameWorld.WorldItems.RemoveVoxel(new Vector3i(2, 64, 2), Gamer));
            w.Settle();
            float charge = battery.PowerAmount;

            Assert.Equal(charge, Charge(w, battery));
        }

        [Fact]
        public void LightDiskLightsTheVoxelsAroundItInItsColour()
        {
            using var w = new DeviceWorld();
            w.Place(ItemFactory.GetItem("Red Light"), 8, 64, 8);
            w.Relight();

            int light = w.Vlock.GetLight(10, 64, 8);
            Assert.True(((light >> 4) & 15) > ((light >> 8) & 15), light.ToString("X"));
        }

        [Fact]
        public void GravPadLiftsWhatIsAboveIt()
        {
            using var w = new DeviceWorld();
            var above = new Vector3d(8.5, 67.5, 8.5);
            bool lifted;
            Vector3 falling = GravityUtility.ApplyGravity(above, Vector3.Zero, Vector3.Down, 0.1f, out lifted);
            Assert.False(lifted);

            w.Place(ItemFactory.GetItem("Xenotech Gravity Platform"), 8, 64, 8);
            Vector3 velocity = GravityUtility.ApplyGravity(above, Vector3.Zero, Vector3.Down, 0.1f, out lifted);

            Assert.True(lifted);
            Assert.True(velocity.Y > falling.Y, velocity + " " + falling);

            // Near the top of the world the scan still reaches a pad ten cells below.
            w.Place(ItemFactory.GetItem("Xenotech Gravity Platform"), 8, 110, 8);
            GravityUtility.ApplyGravity(new Vector3d(8.5, 120.5, 8.5), Vector3.Zero, Vector3.Down, 0.1f, out lifted);
            Assert.True(lifted);
        }

        [Fact]
        public void PlayerReachesTheirContainmentUnitThroughARelay()
        {
            using var w = new DeviceWorld();
            var unit = (Containment)ItemFactory.GetItem("Stasis Containment Unit");
            w.Place(unit, 2, 64, 2);
            Assert.True(unit.Add(ItemFactory.GetItem("Iron Ore", 5)));
            Assert.Empty(w.Player.GetExternalStorage(true));

            w.Place(ItemFactory.GetItem("DataEnergy Relay 5x"), 14, 64, 14);

            Assert.Same(unit, Assert.Single(w.Player.GetExternalStorage(true)));
        }

        [Fact]
        public void CoreAddsItsProcessingPowerWhereARelayReachesIt()
        {
            using var w = new DeviceWorld();
            w.Place(ItemFactory.GetItem("Threadless Process Array"), 2, 64, 2);
            Assert.Equal(1, w.GameWorld.GetProcessingPower(new Vector2(40, 40)));

            w.Place(ItemFactory.GetItem("DataEnergy Relay 5x"), 14, 64, 14);

            Assert.Equal(101, w.GameWorld.GetProcessingPower(new Vector2(40, 40)));
        }
    }
}
