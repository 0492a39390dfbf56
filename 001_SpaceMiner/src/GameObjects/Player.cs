using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Screens.Inventory;
using SpaceMiner.Statistics;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// The miner: a PlayerBase moved by its PlayerController, wearing gear by slot, carrying the
    /// equipped backpack (PersonalStore) and the hotbar, and breathing from the backpack's tanks.
    /// PlayerOne is the local player.
    /// </summary>
    public class Player : PlayerBase
    {
        #region Constants

        private const int Version = 1;
        private const float FullHitPoints = 100f;

        /// <summary>
        /// Rads taken in per second for each unit of radiation the gear does not stop.
        /// </summary>
        private const float RadIntake = 1f / 120f;
        private const float MaxRadLevel = 100f;
        private const float RadDamagePerSecond = 1f;
        private const float SuffocationDamagePerSecond = 5f;

        /// <summary>
        /// The same air levels, in hours, that HudWarning shows as low and critical.
        /// </summary>
        private const float LowAirHours = 1.5f;
        private const float VeryLowAirHours = 1f;

        /// <summary>
        /// How far away an interactive item can be used.
        /// </summary>
        private const float InteractReach = 7f;

        #endregion

        #region Fields

        public static Player PlayerOne { get; set; }

        public VibrationController vibrate = new VibrationController(PlayerIndex.One);

        /// <summary>
        /// Equipped gear indexed by GearType; the backpack sits in the Storage slot.
        /// </summary>
        private readonly Gear[] _equipment = new Gear[(int)GearType.NotGear];
        private PlayerToolBase _tool;
        private float _radResistance;
        private byte _teamId;
        private bool _lowAirWarned;
        private bool _veryLowAirWarned;

        #endregion

        #region Constructors

        /// <summary>
        /// A player for the gamer, at the spawn point. A network player (another machine's) is
        /// moved only by its updates, so fall damage and jumps are counted only for a local one.
        /// </summary>
        public Player(PrilerelNetworkGamer gamer, bool isNetworkPlayer)
        {
            Gamer = gamer;
            // The crew list (HostMenu) finds each gamer's player through its Tag.
            if (gamer != null)
                gamer.Tag = this;
            PlayerController = new PlayerController(GlobalHelpers.SpawnPoint);
            Camera = PlayerController.Camera;
            Logger = new PlayerLogger();
            HotItems = new Hotbar();
            HotItems.SetOwner(this);
            SubSystem = new SubSystem(this);
            HitPoints = MaxHitPoints;

            if (!isNetworkPlayer)
            {
                PlayerController.FallDamageHandler = TakeDamage;
                PlayerController.JumpHandler = Logger.CountJumps;
            }
        }

        /// <summary>
        /// A network player rebuilt from the player data another machine sent.
        /// </summary>
        public Player(PrilerelNetworkGamer gamer, NetworkMessage playerData)
            : this(gamer, true)
        {
            UnpackMessage(playerData.Buffer);
        }

        #endregion

        #region Properties

        public PlayerController PlayerController { get; private set; }
        public PlayerLogger Logger { get; private set; }
        public Hotbar HotItems { get; private set; }
        public SubSystem SubSystem { get; private set; }

        public float HitPoints { get; private set; }

        public float MaxHitPoints
        {
            get { return FullHitPoints; }
        }

        public float RadLevel { get; private set; }
        public int PlayerLevel { get; set; }
        public string LastPackMenu { get; set; }
        public string LastCentriforgeMenu { get; set; }

        /// <summary>
        /// True once the player has been read from a save, here or on the host.
        /// </summary>
        public bool IsLoaded { get; private set; }

        public Backpack PersonalStore
        {
            get { return _equipment[(int)GearType.Backpack] as Backpack; }
        }

        public Tank Tank
        {
            get { return GetEquipedItem(GearType.ThrusterPack) as Tank; }
        }

        public Battery Battery
        {
            get { return GetEquipedItem(GearType.PowerPack) as Battery; }
        }

        /// <summary>
        /// Percent left in the active tank.
        /// </summary>
        public float Oxygen
        {
            get { return Tank == null ? 0 : Tank.Amount; }
        }

        /// <summary>
        /// Percent left in the active battery.
        /// </summary>
        public float BatteryLevel
        {
            get { return Battery == null ? 0 : Battery.PercentPower; }
        }

        /// <summary>
        /// The backpack first, then the containment units in reach, in that order.
        /// </summary>
        public IEnumerable<Storage> StorageList
        {
            get
            {
                var list = new List<Storage> { PersonalStore };
                list.AddRange(GetExternalStorage(true).Select(containment => containment.Container));
                return list;
            }
        }

        #endregion

        #region WorldAvatar

        public override Vector3 Position
        {
            get { return PlayerController.Position; }
            set { PlayerController.SetPositionOnInit(value); }
        }

        public override Vector3 PersonalDown
        {
            get { return PlayerController.PersonalDown; }
            set { PlayerController.PersonalDown = value; }
        }

        public override Vector3 PersonalForward
        {
            get { return PlayerController.PersonalForward; }
            set { PlayerController.PersonalForward = value; }
        }

        public override Vector3 Velocity
        {
            get { return PlayerController.Velocity; }
        }

        public override byte TeamId
        {
            get { return _teamId; }
            set { _teamId = value; }
        }

        public override BoundingBox AvatarBounds(bool tight)
        {
            return PlayerController.AvatarBounds(tight);
        }

        public override bool DoDamage(float amount)
        {
            TakeDamage(amount);
            return true;
        }

        #endregion

        #region Vitals

        /// <summary>
        /// The damage is scaled by the difficulty; hit points never fall below zero; the damage
        /// taken is logged.
        /// </summary>
        public void TakeDamage(float amount)
        {
            PlayerOptions.AdjustDamage(ref amount);
            HitPoints = Math.Max(0, HitPoints - amount);
            Logger.LogDamage(amount);
        }

        public void ResetHitpoints()
        {
            HitPoints = MaxHitPoints;
        }

        public void ResetRadLevel()
        {
            RadLevel = 0;
        }

        /// <summary>
        /// The pause menu's respawn: the backpack is emptied (its active tank and battery stay),
        /// then as Respawn(GameTime).
        /// </summary>
        public void Respawn()
        {
            if (PersonalStore != null)
                PersonalStore.RemoveAll();
            Respawn(0f);
        }

        /// <summary>
        /// Back to the spawn point with full health, no rads and a full tank; a death is counted
        /// when the player had none left.
        /// </summary>
        public void Respawn(GameTime gameTime)
        {
            Respawn((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        private void Respawn(float dt)
        {
            if (HitPoints <= 0)
                Logger.DiedAgain();

            PlayerController.ResetForRespawn(dt);
            ResetHitpoints();
            ResetRadLevel();
            if (Tank != null)
                Tank.Fill();
        }

        /// <summary>
        /// The radiation resistance of all equipped gear, worn down by its damage.
        /// </summary>
        public void UpdateRadResistance()
        {
            _radResistance = GetEquipment().Sum(gear => gear.RadResistance);
        }

        public float GetHoursOfAir()
        {
            return PersonalStore == null ? 0 : PersonalStore.TotalAir;
        }

        public float GetTotalBattery()
        {
            return PersonalStore == null ? 0 : PersonalStore.TotalPower;
        }

        /// <summary>
        /// Sounds the low and very low air alarms once each as the air falls past them; a refill
        /// above a level arms its alarm again.
        /// </summary>
        public void UpdateWarnings()
        {
            float hours = GetHoursOfAir();

            if (hours < VeryLowAirHours)
            {
                if (!_veryLowAirWarned)
                    AudioManager.PlaySound(SoundType.VeryLowAir);
                _veryLowAirWarned = _lowAirWarned = true;
            }
            else if (hours < LowAirHours)
            {
                if (!_lowAirWarned)
                    AudioManager.PlaySound(SoundType.LowAir);
                _lowAirWarned = true;
                _veryLowAirWarned = false;
            }
            else
            {
                _lowAirWarned = _veryLowAirWarned = false;
            }
        }

        #endregion

        #region Power and thrust

        /// <summary>
        /// The power drawn is scaled by the difficulty.
        /// </summary>
        public bool UsePower(float power)
        {
            PlayerOptions.AdjustPower(ref power);
            return PersonalStore != null && PersonalStore.UsePower(power);
        }

        /// <summary>
        /// Charges the batteries from power, scaled by the difficulty, and leaves in power what
        /// none of them took.
        /// </summary>
        public void Consume(ref float power)
        {
            PlayerOptions.AdjustCharge(ref power);
            foreach (var battery in GetBatteries())
                battery.Consume(ref power);
        }

        public List<Battery> GetBatteries()
        {
            return PersonalStore == null ? new List<Battery>() : PersonalStore.GetBatteries();
        }

        public List<Tank> GetTanks()
        {
            return PersonalStore == null ? new List<Tank>() : PersonalStore.GetTanks();
        }

        /// <summary>
        /// The jetpack burns air from the tanks as breathing does; true while there is air to
        /// burn.
        /// </summary>
        public bool JetpackThrust(GameTime gameTime)
        {
            float hours = GameHours(gameTime);
            PlayerOptions.AdjustAir(ref hours);
            if (PersonalStore == null || !PersonalStore.Thrust(ref hours))
                return false;

            vibrate.Enqueue(0.5f, (float)gameTime.ElapsedGameTime.TotalSeconds);
            return true;
        }

        /// <summary>
        /// A zero delta ends the thrust, and the result says whether thrust is applied.
        /// </summary>
        public bool AdjustJetpackThrust(float speed, float delta)
        {
            PlayerController.AdjustJetpackThrust(speed, delta);
            return delta != 0f;
        }

        public void ApplyGravity(GravityShift gravityShift)
        {
            PlayerController.ApplyGravity(gravityShift);
        }

        public void ZoomCamera(int zoomLevel)
        {
            Camera.Zoom(zoomLevel);
        }

        public void ResetZoom()
        {
            Camera.ResetZoom();
        }

        /// <summary>
        /// The equipped helmet's lamp; without a helmet there is no light.
        /// </summary>
        public Vector4 GetLightColor(out float radius)
        {
            var helmet = GetEquipedItem(GearType.Helmet) as Helmet;
            if (helmet == null)
            {
                radius = 0;
                return Vector4.Zero;
            }
            return helmet.GetLightColor(out radius);
        }

        private static float GameHours(GameTime gameTime)
        {
            return (float)gameTime.ElapsedGameTime.TotalHours * Prilerel.World.World.TIMEFACTOR;
        }

        #endregion

        #region Gear

        public Gear GetEquipedItem(GearType gearType)
        {
            return _equipment[(int)gearType];
        }

        public IEnumerable<Gear> GetEquipment()
        {
            return _equipment.Where(gear => gear != null).ToList();
        }

        /// <summary>
        /// Puts the gear in its slot. The gear it replaces is taken off and, with storeOld, put in
        /// the inventory. A backpack becomes the PersonalStore.
        /// </summary>
        public void Equip(Gear gear, bool storeOld)
        {
            if (gear == null)
                return;

            var backpack = gear as Backpack;
            if (backpack != null)
            {
                var oldPack = SetBackpack(backpack);
                if (storeOld && oldPack != null)
                    AddToInventory(oldPack, false, true);
                return;
            }

            var old = _equipment[(int)gear.Type];
            if (old == gear)
                return;
            if (old != null)
                old.Equip(false);

            _equipment[(int)gear.Type] = gear;
            gear.SetOwner(this);
            gear.Equip(true);

            if (storeOld && old != null)
                AddToInventory(old, false, true);

            UpdateRadResistance();
            // Only gear with controls is listed in the subsystem; swapping tanks or batteries
            // leaves the selection alone.
            if (gear.HasInteraction || (old != null && old.HasInteraction))
                SubSystem.UpdateItems();
        }

        /// <summary>
        /// The new backpack takes over the contents of the old one; what does not fit is dropped.
        /// Returns the old, emptied backpack.
        /// </summary>
        public BaseItem SetBackpack(Backpack backpack)
        {
            var oldPack = PersonalStore;
            _equipment[(int)GearType.Backpack] = backpack;
            backpack.SetOwner(this);

            if (oldPack != null)
            {
                var excess = backpack.CopyFrom(oldPack).Where(item => item != null).ToList();
                if (excess.Any())
                    Drop(excess);
            }

            UpdateRadResistance();
            return oldPack;
        }

        /// <summary>
        /// The tool in hand: a selected weapon, else the equipped pick.
        /// </summary>
        public PlayerToolBase GetTool()
        {
            return _tool ?? GetEquipedItem(GearType.Pick) as PlayerToolBase;
        }

        public void SetTool(PlayerToolBase tool)
        {
            _tool = tool;
        }

        #endregion

        #region Inventory

        public bool AddToInventory(BaseItem item)
        {
            return AddToInventory(item, true, false);
        }

        /// <summary>
        /// Tries the hotbar first when asked, then the backpack. With dropOnFull an item that does
        /// not fit is dropped at the player's feet.
        /// </summary>
        public bool AddToInventory(BaseItem item, bool hotbar, bool dropOnFull)
        {
            if (item == null)
                return false;

            bool onHotbar = hotbar && HotItems.Add(item);
            bool added = onHotbar || (PersonalStore != null && PersonalStore.Add(item));
            if (added)
                item.SetOwner(this);
            else if (dropOnFull)
                Drop(item);

            // An item landing in the selected slot is taken up at once.
            if (onHotbar)
                HotItems.Update(item);

            return added;
        }

        public bool RemoveFromInventory(BaseItem item)
        {
            return HotItems.Remove(item) || PersonalStore.Remove(item);
        }

        public bool RemoveFromInventory(BaseItem item, bool specificItem)
        {
            return HotItems.Remove(item, specificItem) || PersonalStore.Remove(item, specificItem);
        }

        /// <summary>
        /// Everything carried in the backpack and on the hotbar.
        /// </summary>
        public IEnumerable<BaseItem> GetItems()
        {
            return PersonalStore.Items.Concat(HotItems.Items).Where(item => item != null).ToList();
        }

        /// <summary>
        /// How much of an item the backpack and hotbar hold together.
        /// </summary>
        public AvailableType AvailableTypes(string name)
        {
            var available = PersonalStore.GetAvailableTypes(name);
            available.Amount += HotItems.GetAvailableTypes(name).Amount;
            return available;
        }

        /// <summary>
        /// The player's containment units: those within reach (directly or through a relay), or
        /// all of them.
        /// </summary>
        public IList<Containment> GetExternalStorage(bool inRange)
        {
            var grid = SpaceMiner.GameWorld.GetGrid();
            if (!inRange)
                return grid.GetContainmentUnits(this).ToList();

            var containments = new List<Containment>();
            grid.ContainmentInRange(this, containments);
            return containments;
        }

        /// <summary>
        /// Throws the item into the world along the look direction.
        /// </summary>
        public void Drop(BaseItem item)
        {
            var world = SpaceMiner.GameWorld.GAMEWORLD;
            world.WorldItems.Drop(item, Position, LookVector, world.gameplayTime);
        }

        public void Drop(IEnumerable<BaseItem> items)
        {
            var world = SpaceMiner.GameWorld.GAMEWORLD;
            world.WorldItems.DropList(items, Position, LookVector, world.gameplayTime);
        }

        /// <summary>
        /// Counts a block this player mined (removed) or placed.
        /// </summary>
        public void UpdateBlocks(BaseItem item, bool removed)
        {
            if (removed)
                Logger.BlocksRemoved(item.VoxType);
            else
                Logger.BlocksAdded(item.VoxType);
        }

        #endregion

        #region Bots

        /// <summary>
        /// Deploys a bot in the player's cell, facing the way the player looks, running the compiled
        /// program, tied to its hotbar item.
        /// </summary>
        public void AddBot(string program, VoxelTypeItem[] types, BotItem botItem)
        {
            var bot = new Bot(Position, Camera.LookVector, program, types, Gamer) { Item = botItem };
            SpaceMiner.GameWorld.GAMEWORLD._bots.AddBot(bot);
            Logger.CountBots();
        }

        /// <summary>
        /// Ties the bots loaded with the world to their items on this player's hotbar.
        /// </summary>
        public void ConnectBots(BotContainer bots)
        {
            // Bot items read from a save wait in ItemFactory.InventoryBots; they come back first.
            while (ItemFactory.InventoryBots.Count > 0)
                AddToInventory(ItemFactory.InventoryBots.Dequeue());
            for (int i = 0; i < bots.BotCount; i++)
            {
                var bot = bots.GetBot(i);
                if (bot.BotId.HasValue)
                {
                    var item = HotItems.GetBot(bot.BotId.Value);
                    if (item != null)
                        bot.Item = item;
                }
            }
        }

        #endregion

        #region Interaction

        /// <summary>
        /// The interactive item the player looks at, within reach, that answers to the
        /// interaction type; with interact it is also used.
        /// </summary>
        public IInteractive ObjectIntersect(bool interact, InteractionType type)
        {
            Vector3i? voxel;
            Vector3 targetPoint;
            bool hit = Prilerel.Helpers.RayTarget.FindVoxelTarget(out voxel, out targetPoint, Camera.position, Camera.LookVector, InteractReach) && voxel != null;

            // A bot stands in an open cell, so the cells on the ray before the voxel are asked first.
            IInteractive interactive = null;
            float reach = Vector3.Distance(Camera.position, targetPoint);
            for (float d = 0; interactive == null && d < reach; d += 0.25f)
                interactive = SpaceMiner.GameWorld.GAMEWORLD.GetInteractive(new Vector3i(Camera.position + Camera.LookVector * d));
            if (interactive == null && hit)
                interactive = SpaceMiner.GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.FindItem(voxel.Value) as IInteractive;
            if (interactive == null || !interactive.IsInteractType(type))
                return null;

            if (interact)
                interactive.PlayerInteract(this, true);
            return interactive;
        }

        public void HandleInput(GameTime gameTime, InputState input, PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer == null)
                return;
            PlayerIndex playerIndex = controllingPlayer.Value;

            PlayerController.HandleInput(gameTime, input, controllingPlayer);

            // A selected piece of gear takes the input it handles.
            if (SubSystem.HandleInput(input, playerIndex, gameTime))
                return;

            // Moving along the hotbar puts the old item away and takes up the new one.
            var selected = HotItems.CurrentItem;
            if (input.IsNewButtonPress(Buttons.RightShoulder, playerIndex) || input.IsNewKeyPress(ActionMap.Map[GameActions.TabRight], playerIndex) || input.IsMouseWheelScrolledDown())
                HotItems.Next();
            else if (input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex) || input.IsNewKeyPress(ActionMap.Map[GameActions.TabLeft], playerIndex) || input.IsMouseWheelScrolledUp())
                HotItems.Previous();
            if (selected != HotItems.CurrentItem)
            {
                var switchable = selected as ISwitchSelect;
                if (switchable != null)
                    switchable.Switch(false);
                HotItems.Update(HotItems.CurrentItem);
            }

            if (input.IsNewButtonPress(Buttons.Y, playerIndex) || input.IsNewKeyPress(ActionMap.Map[GameActions.Inventory], playerIndex))
            {
                SpaceMiner.GameWorld.AddScreen(new InventoryScreen(this));
                return;
            }

            // Observers look around but do not act on the world.
            if (IsObserver)
                return;

            if (input.IsNewButtonPress(Buttons.X, playerIndex) || input.IsNewKeyPress(ActionMap.Map[GameActions.Interact], playerIndex))
                ObjectIntersect(true, InteractionType.XInteract);

            var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            var primary = Max(input.GetRightTriggerState(playerIndex, 0.5f), input.GetLeftMouseState());
            var secondary = Max(input.GetLeftTriggerState(playerIndex, 0.5f), input.GetRightMouseState());

            bool used = Activate(gameTime, dt, true, primary);
            if (!used)
            {
                var pick = GetTool() as BasicMinerTool;
                if (pick != null && primary != PressState.NONE)
                    pick.Dig(dt * 1000, primary); // Dig counts in milliseconds
            }
            Activate(gameTime, dt, false, secondary);
        }

        /// <summary>
        /// Uses the selected hotbar item; an item used up is taken off the hotbar.
        /// </summary>
        private bool Activate(GameTime gameTime, float dt, bool isPrimary, PressState pressState)
        {
            var item = HotItems.CurrentItem;
            if (item == null || pressState == PressState.NONE)
                return false;

            bool remove;
            bool used = item.Activate(this, gameTime, dt, isPrimary, pressState, out remove);
            if (remove)
                HotItems.Remove(item);
            return used;
        }

        /// <summary>
        /// The stronger of the pad and mouse states: a press beats a hold beats a release.
        /// </summary>
        private static PressState Max(PressState pad, PressState mouse)
        {
            if (pad == PressState.NEW_PRESS || mouse == PressState.NEW_PRESS) return PressState.NEW_PRESS;
            if (pad == PressState.HELD || mouse == PressState.HELD) return PressState.HELD;
            if (pad == PressState.RELEASED || mouse == PressState.RELEASED) return PressState.RELEASED;
            return PressState.NONE;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Moves the player, breathes, takes in radiation and keeps the statistics.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            var dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            PlayerController.Update(gameTime);

            Logger.AddTotalTime(dt);
            Logger.AddSessionTime(dt);
            Logger.AddCeilingTime(dt);
            Logger.AddWallTime(dt);
            if (IsOnGround())
                Logger.AddMetersWalked((float)PlayerController.MoveDistance);
            Logger.FurthestDistanceTravelled = Math.Max(Logger.FurthestDistanceTravelled, Vector3.Distance(PlayerController.SpawnPosition, Position));

            // Air: a game hour of air for each game hour, scaled by the difficulty.
            float hours = GameHours(gameTime);
            PlayerOptions.AdjustAir(ref hours);
            Logger.AddOxygen(hours);
            if (PersonalStore == null || !PersonalStore.Breathe(ref hours))
            {
                AudioManager.PlayCue(SoundType.CantBreathe, null, false);
                TakeDamage(SuffocationDamagePerSecond * dt);
            }
            UpdateWarnings();

            // Radiation: what the gear does not stop, scaled by the difficulty, adds up until treated.
            float rads = Math.Max(0, SpaceMiner.GameWorld.GAMEWORLD.GetRadiation(this) - _radResistance) * RadIntake * dt;
            PlayerOptions.AdjustRadation(ref rads);
            RadLevel += rads;
            Logger.LogRads(rads);
            if (RadLevel > MaxRadLevel)
                TakeDamage(RadDamagePerSecond * dt);

            var tool = GetTool();
            if (tool != null)
            {
                tool.Targeted((float)gameTime.ElapsedGameTime.TotalMilliseconds);
                tool.Update(gameTime);
            }

            var helmet = GetEquipedItem(GearType.Helmet) as Helmet;
            if (helmet != null)
                helmet.UpdateXRay(dt);
        }

        /// <summary>
        /// Draws the tool in the player's hands.
        /// </summary>
        public void Draw(GameTime gameTime, float brightness)
        {
            var tool = GetTool();
            if (tool != null)
                tool.Draw(this, gameTime, brightness);
        }

        /// <summary>
        /// Draws another machine's player in the suit model, its feet 1.5 along its down (where
        /// PlayerBase.Intersect tests it), facing where it looks, lit by the local player's lamp.
        /// </summary>
        public override void DrawPlayer(Prilerel.Camera camera, GameTime gameTime, float ignore, Vector3 ignore2, Vector4 ingore4)
        {
            var model = BaseModel.GetModel("NETWORKPLAYERS");
            var world = SpaceMiner.GameWorld.GAMEWORLD;
            Matrix orientation = Prilerel.Helpers.DirectionCodeDecoder.GetRenderRotMatrix(Camera.LookVector, PersonalDown);
            Matrix transform = Matrix.CreateScale(model.ScaleNorm) * orientation *
                               Matrix.CreateTranslation(Position + PersonalDown * 1.5f - camera.position);

            float radius;
            Vector4 lightColor = PlayerOne.GetLightColor(out radius);
            Vector3 light = Vector3.Normalize(camera.LookVector + PlayerOne.PersonalDown * 0.2f);
            Vector3 reflect = Vector3.Transform(new Vector3(0, 0.1f, 0), camera.cameraRotation);
            model.Render(camera.viewMatrix, camera.projectionMatrix, transform, world.LightDir, world.DayLightLevel(), 1, gameTime,
                light, reflect, lightColor, radius, 1, false, world.Brightness, world.LightLevel(Position));
        }

        #endregion

        #region Save and load

        /// <summary>
        /// Writes the player (vitals, gear, hotbar) as a Player element into element.
        /// </summary>
        public void Serialize(XElement element)
        {
            var player = new XElement("Player",
                new XAttribute("Version", Version),
                new XAttribute("AssemblyVersion", typeof(Player).Assembly.GetName().Version.ToString()),
                new XAttribute("HitPoints", HitPoints),
                new XAttribute("RadLevel", RadLevel));

            foreach (var gear in GetEquipment())
                player.Add(gear.Serialize("Gear"));
            player.Add(HotItems.Serialize("Hotbar"));

            element.Add(player);
        }

        public void Deserialize(XElement element)
        {
            var player = element.Element("Player");
            if (player == null)
                return;

            HitPoints = XmlUtils.GetFloatAttribute(player, "HitPoints", FullHitPoints);
            RadLevel = XmlUtils.GetFloatAttribute(player, "RadLevel", 0);

            foreach (var gear in player.Elements("Gear"))
                Equip(ItemFactory.Create(gear) as Gear, false);

            var hotbar = player.Element("Hotbar");
            if (hotbar != null)
            {
                HotItems.Deserialize(hotbar);
                HotItems.SetOwner(this);
                HotItems.Update(HotItems.CurrentItem);
            }

            if (PersonalStore != null)
                PersonalStore.Setup();
            IsLoaded = true;
        }

        /// <summary>
        /// A save without an AssemblyVersion was written before voxel types were renumbered, so
        /// the voxel items it holds get their current types.
        /// </summary>
        public void Remap(string version)
        {
            if (version != null)
                return;

            foreach (var item in GetItems().OfType<VoxelTypeItem>())
                item.VoxType = VoxelTypeRemap.gs_remap[(byte)item.VoxType];
        }

        /// <summary>
        /// Network form: whether loaded, position and view, vitals, gear, hotbar, then the contents
        /// of the player's containment units (read back by LoadContainments).
        /// </summary>
        protected override void Write(DynamicCustomBinaryBuffer buffer)
        {
            buffer.Write((byte)(IsLoaded ? 1 : 0));
            buffer.Write(Position);
            buffer.Write(Camera.UpDownRotation);
            buffer.Write(Camera.RightLeftRotation);
            buffer.Write(HitPoints);
            buffer.Write(RadLevel);
            ItemFactory.PackItems(buffer, _equipment, 0);
            HotItems.Pack(buffer);

            var containments = SpaceMiner.GameWorld.GAMEWORLD == null ? new List<Containment>() : GetExternalStorage(false);
            buffer.Write(containments.Count);
            foreach (var containment in containments)
                containment.PackItems(buffer);
        }

        protected override void Read(DynamicCustomBinaryBuffer buffer)
        {
            IsLoaded = buffer.ReadByte() != 0;
            PlayerController.SetPositionOnInit(buffer.ReadVector3());
            Camera.UpDownRotation = buffer.ReadFloat();
            Camera.RightLeftRotation = buffer.ReadFloat();
            HitPoints = buffer.ReadFloat();
            RadLevel = buffer.ReadFloat();

            var equipment = new BaseItem[_equipment.Length];
            ItemFactory.UnpackItems(buffer, equipment, 0);
            foreach (var gear in equipment.OfType<Gear>())
                Equip(gear, false);

            HotItems.UnPack(buffer);
            HotItems.SetOwner(this);
            HotItems.Update(HotItems.CurrentItem);
            if (PersonalStore != null)
                PersonalStore.Setup();
        }

        /// <summary>
        /// Fills the player's containment units from the rest of the player data, matching each
        /// by network id. Reading stops at a unit that is not in the list.
        /// </summary>
        public static void LoadContainments(List<Containment> containments, DynamicCustomBinaryBuffer buffer)
        {
            int count = buffer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int networkId = buffer.ReadInt32();
                var containment = containments.FirstOrDefault(c => c.NetworkId == networkId);
                if (containment == null)
                    return;
                containment.UnpackItems(buffer, false);
            }
        }

        /// <summary>
        /// In a network game, tells the other players where the local player is, so they add it
        /// at once.
        /// </summary>
        public static void SpawnMessages()
        {
            if (PlayerOne != null && PrilerelNetworkHandler.NetworkHandler.IsNetworkGame)
                PlayerSystem.SendPlayerPositions();
        }

        #endregion
    }
}
