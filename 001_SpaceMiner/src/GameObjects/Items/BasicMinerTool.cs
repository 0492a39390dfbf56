/*
 * A player tool that aims along the camera's look ray, removes the targeted voxel after a timed
 * primary hold and places items into the cell next to it with a secondary use. Targeted runs each
 * frame to pick the target voxel, the neighbouring placement cell and the face normal, and it also
 * works out the beam contact point. Dig and PrimaryBlast build up hold time on that target and
 * call RemoveVoxel once the time passes a threshold that grows with density and the owner pays the
 * power. Use places items into the neighbouring cell, subject to a cooldown. DrawExtra renders
 * glow cubes and the beam from the same shared fields, and the level sets colours and reach.
 */
using System;
using System.Xml.Linq;
using static AiLab.WorldModel.LifeManager;
using Microsoft.Xna.Framework;
using static SpaceMiner.EffectVoxMap;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Screens.Hud;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Helpers;
using Prilerel.Primitive;
using Prilerel.ParticleSystems;
using Prilerel.RenderProcessors;
using Prilerel.Structures;
using Prilerel.TerrainSystem;
using Prilerel.World;
using Prilerel.World.FlowSystems;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
    public class BasicMinerTool : PlayerToolBase
    {
        /// <summary>
        /// Glow colour for a freshly placed cube in Use and the second colour of the target glow
        /// cube in DrawExtra.
        /// </summary>
        private static readonly Vector4 primaryDrillColor = new Vector4(0.9f, 0.1f, 0.1f, 1);

        /// <summary>
        /// Minimum gap in milliseconds between two successful placements in Use, measured against
        /// secondaryBlastTime.
        /// </summary>
        private const int MinToolMsakePlaceMsec = 250;
        
        /// <summary>
        /// Floor, in milliseconds, on the hold time PrimaryBlast requires before a voxel is
        /// removed.
        /// </summary>
        private const float MinPrimarySuccessTime = 450;

        /// <summary>
        /// XML attribute names shared by Serialize and Deserialize, so both must keep using these
        /// constants.
        /// </summary>
        private const string ALLOWED_DENSITY = "AllowedDensity";
        private const string LEVEL = "Level";

        /// <summary>
        /// One glow cube is reused for both cubes in DrawExtra, with Position reassigned before
        /// each render; it needs the screen manager's graphics device to exist when the tool is
        /// constructed.
        /// </summary>
        private readonly GlowCube primaryDrillGlow = new GlowCube(GlobalHelpers.screenManager.GraphicsDevice);
        /// <summary>
        /// Milliseconds accumulated on the current primary target; zeroed on target change and by
        /// ResetPrimary, and DrawExtra draws the beam whenever it is non-zero.
        /// </summary>
        private float primaryBlastTime;
        #region update (focus) variables
        /// <summary>
        /// Previously targeted voxel, drawn as a fading cube until secondaryFadeTime reaches zero.
        /// </summary>
        private Vector3i? lastBlastPosition;
        private Vector3 lastGlowObCenter;
        private VoxelType lastVoxelType;
        private Vector3 lastVoxelNormal;
        /// <summary>
        /// Empty cell beside the target, as reported by the ray search; Use places items here.
        /// </summary>
        private Vector3i? waitingBlastPosition;
        /// <summary>
        /// Set after a successful placement so the next Targeted call uses the active-voxel ray
        /// search; Dig clears it on every call.
        /// </summary>
        private Vector3i? activeVoxelPosition;
        /// <summary>
        /// Filled by FindTarget_ActiveVoxel through ref; it changes which cell is highlighted and
        /// which items may be placed.
        /// </summary>
        private bool targetAgain;
        /// <summary>
        /// secondaryFadeTime falls 0.004 per ms, so a full fade takes 250 ms; primaryFadeTime rises
        /// 0.002 per ms, reaching full in 500 ms.
        /// </summary>
        private float secondaryFadeTime;
        private float primaryFadeTime;
        private Vector3i? primaryTargetPosition;
        private Vector3 primaryCollisionPoint;
        /// <summary>
        /// Hold progress or wobble value: a ratio in PrimaryBlast, a sine in ReducePulse, zero
        /// after a reset; returned as tool jitter and used for pulse alpha.
        /// </summary>
        private float primaryHandleControl;
        private BoundingBox primaryCollsionBox;
        private Ray primarycollisionRay;
        private bool primarySoundIsPlaying;
        private float secondaryBlastTime;
        /// <summary>
        /// Fractional particle carry: 50 particles per second are owed, and only the integer part
        /// is emitted. At 16 ms frames it goes 0.8 (none), 1.6 (one, keeps 0.6).
        /// </summary>
        private float extraEmitter;

        private float nextLaserCollapse = 0;
        private float handleRefundSeconds;
        private float beamInnerPulseTime;
        private int _allowedDensity;

        /// <summary>
        /// Highest codex density this tool can remove; checked in GetColor, GetPowerUsage and
        /// PrimaryBlast.
        /// </summary>
        private int AllowedDensity
        {
            get => _allowedDensity;
            set => _allowedDensity = value;
        }

        /// <summary>
        /// The setter routes through SetLevel so colours and reach follow the level; both the
        /// constructor and Deserialize rely on this.
        /// </summary>
        public override int Level
        {
            get => base.Level;
            protected set
            {
                base.Level = value;
                SetLevel(value);
            }
        }

        /// <summary>
        /// Levels 2 and 3 have their own palettes and reach (8.5 and 10); any other value,
        /// including 1 or 0, falls to the default blue palette with reach 7. The reach becomes the
        /// ray length in Targeted.
        /// </summary>
        protected void SetLevel(int level)
        {
            switch (level)
            {
                default:
                    _beamCore = new Vector4(0.2f, 0.2f, 1f, .5f);
                    _beamPulse = new Vector4(0.1f, 0.1f, 1f, .9f);
                    _beamInnerPulse = new Vector4(0.2f, 0.2f, 1f, .25f);

                    _derezCore = Color.FromNonPremultiplied(new Vector4(0f, .3f, .8f, 1f));
                    _derezPlasma = Color.FromNonPremultiplied(new Vector4(0.7f, 0.7f, 1f, 0.65f));
                    _derezBurst = Color.FromNonPremultiplied(new Vector4(0.6f, 0.6f, 0.8f, 1f));

                    _maxDistance = 7f;
                    break;
                case 2:
                    _beamCore = new Vector4(0.2f, 1f, 0.2f, .5f);
                    _beamPulse = new Vector4(0.1f, 1f, 0.1f, .9f);
                    _beamInnerPulse = new Vector4(0.2f, 1f, 0.2f, .25f);

                    _derezCore = Color.FromNonPremultiplied(new Vector4(.3f, .8f, 0f, 1f));
                    _derezPlasma = Color.FromNonPremultiplied(new Vector4(0.7f, 1f, 0.7f, 0.65f));
                    _derezBurst = Color.FromNonPremultiplied(new Vector4(0.6f, .8f, 0.6f, 1f));

                    _maxDistance = 8.5f;
                    break;
                case 3:
                    _beamCore = new Vector4(1f, 0.2f, 0.2f, .5f);
                    _beamPulse = new Vector4(1f, 0.1f, 0.1f, .9f);
                    _beamInnerPulse = new Vector4(1f, 0.2f, 0.2f, .25f);

                    _derezCore = Color.FromNonPremultiplied(new Vector4(.8f, .3f, 0f, 1f));
                    _derezPlasma = Color.FromNonPremultiplied(new Vector4(1f, 0.7f, 0.7f, 0.65f));
                    _derezBurst = Color.FromNonPremultiplied(new Vector4(0.8f, 0.6f, 0.6f, 1f));

                    _maxDistance = 10f;
                    break;
            }
        }

        /// <summary>
        /// Written only by SetLevel; after the parameterless constructor they stay at default
        /// values, including a zero reach, until Level is assigned.
        /// </summary>
        public Vector4 _beamCore { get; set; }
        public Vector4 _beamPulse { get; set; }
        public Vector4 _beamInnerPulse { get; set; }
        public Color _derezCore { get; set; }

        public Color _derezPlasma { get; set; }
        public Color _derezBurst { get; set; }
        public float _maxDistance { get; set; }
        #endregion

        /// <summary>
        /// AllowedDensity is stored before Level; SetLevel does not read it, so the order has no
        /// effect on the result.
        /// </summary>
        public BasicMinerTool(string name, GearType gearType, int density, int level)
            : base(name, gearType)
        {
            AllowedDensity = density;
            Level = level;
        }

        /// <summary>
        /// Leaves AllowedDensity at zero and the level-driven properties at their defaults until
        /// Deserialize or a Level assignment fills them.
        /// </summary>
        public BasicMinerTool()
        {
        }

        public override void Initialize()
        {
            // 10 degrees converted to radians (about 0.1745) for X and Y, and then copied into Z.
            Vector3 adjustRot = new Vector3(10.0f / 180f * (float)Math.PI, 10.0f / 180f * (float)Math.PI, 0);
            adjustRot.Z = adjustRot.X;
            SetModel(BaseModel.GetModel("PLASMA_CANNON"),
                new Vector3(0.4f, 0.4f, 0.28f),
                new Vector3(0.35f, -0.2f, -0.7f),
                new Vector3(-7.288f, 7.168f, 3f),
                adjustRot);
        }

        /// <summary>
        /// Copies only name, type, density and level; targeting and hold state start fresh in the
        /// copy.
        /// </summary>
        protected override BaseItem Clone()
        {
            return new BasicMinerTool(Name, Type, AllowedDensity, Level);
        }

        public override float GetToolJitter()
        {
            return primaryHandleControl;
        }

        public override void Update(Crosshairs crossHairs, GameTime gameTime)
        {
            // Only pick crosshairs receive target data; for any other crosshair type nothing is
            // updated.
            PickCrosshairs pick = crossHairs as PickCrosshairs;

            if (pick == null)
            {
                return;
            }

            if (CurrentTargetVoxel != null)
            {
                pick.SetTargetElevation((int)CurrentTargetVoxel.Value.Y);
                Vector3 diff = Owner.Position - CurrentTargetVoxel.Value.asVector3();
                // Rounding to one decimal and then casting truncates: 4.96 gives 5.0 and then 5,
                // while 4.94 gives 4.9 and then 4.
                pick.SetTargetDistance((int)Math.Round(diff.Length(), 1));
                var item = GameWorld.WorldItems.ItemsInWorld.FindItem(CurrentTargetVoxel.Value);

                byte vox = (byte)CurrentVoxType;

                pick.SetVoxelType(item, CurrentVoxType, gameTime);

                if (VET_TerrainSystem._voxelCodex.IsDuctSystem[vox])
                {
                    int id = 0;
                    
                    // id and stats are filled through ref by GetIdAndFlowStats.
                    var stats = new StructFlowData()
                    {
                        Type = default(FlowSystem.FlowSystemType)
                    };

                    var systemType = 
                        GameWorld.world.StructFlowSystem.GetIdAndFlowStats(FlowSystem.FlowSystemType.AIR, CurrentTargetVoxel.Value, ref id, ref stats, false);

                    // The network values are updated only when a system is found; otherwise the
                    // crosshair keeps whatever it showed before.
                    if (systemType > 0)
                    {
                        pick.DuctAirNetworkID = id;
                        // The integer cast happens before the multiply, so the strength is either
                        // 0 or 3. Produce 5, draw 2 gives 2.5, then 2, then 6, clamped to 3;
                        // produce 1, draw 2 gives 0. Draws below 1 count as 1.
                        pick.DuctAirStrength = Math.Min(3, 3 * ((int)(stats.SteadyStateProduce_kw / Math.Max(1f, stats.SteadyStateDraw_kw))));
                    }
                }
                else
                {
                    // A non-duct target clears the network id but leaves DuctAirStrength
                    // unchanged.
                    pick.DuctAirNetworkID = 0;
                }
            }
            else
            {
                pick.Clear();
            }

            pick.SetPlayerElevation((int)Owner.Position.Y);
        }

        public override Color GetReticleColor()
        {
            if (CurrentTargetVoxel == null)
            {
                return base.GetReticleColor();
            }
            return GetColor(CurrentTargetVoxel.Value);
        }

        /// <summary>
        /// The density test reads CurrentVoxType whatever position is passed; only the interactive
        /// lookup uses the argument. Too dense gives red. An interactive owned by someone else
        /// shows blue to the local player and the base colour otherwise. Any other interactive
        /// gives green, and no interactive gives the base colour.
        /// </summary>
        private Color GetColor(Vector3i vector3i)
        {
            int density = VET_TerrainSystem._voxelCodex.Density[(byte)CurrentVoxType];
            if (AllowedDensity < density)
            {
                return Color.Red;
            }

            IInteractive item = GameWorld.GetInteractive(vector3i, true);
            if (item != null)
            {
                IOwnerInteractive ownerInteracive = item as IOwnerInteractive;
                if (ownerInteracive != null && ownerInteracive.UniqueId != Owner.UniqueId)
                {
                    if (!Owner.IsLocalPlayer)
                    {
                        return base.GetReticleColor();
                    } 
                    else
                    {
                        return Color.Blue;
                    }
                }
                return Color.Green;
            }
            return base.GetReticleColor();
        }
        

        public override void Targeted(float deltaMs)
        {
            const float ToolTipWiggleRadius = 0.02f;
            const float ToolTipWiggleSpeed = 0.004f;

            secondaryFadeTime = Math.Max(0, secondaryFadeTime - ToolTipWiggleSpeed * deltaMs);
            primaryFadeTime = Math.Min(1, primaryFadeTime + 0.002f * deltaMs);

            Vector3i? blockPosition;
            Vector3i? temp;
            float distance = 0;
            bool targetFound = false;

            // The previous frame's flag is kept because targetAgain is cleared here and may be set
            // again by the active-voxel search.
            bool preTargetAgain = targetAgain;
            targetAgain = false;

            if (activeVoxelPosition != null)
            {
                targetFound = RayTarget.FindTarget_ActiveVoxel(_maxDistance,
                out blockPosition, out temp, out distance, Owner.Camera.LookVector, Owner.Camera.position, activeVoxelPosition.Value, ref targetAgain);
            }
            else
            {
                targetFound = RayTarget.FindTarget(_maxDistance,
                out blockPosition, out temp, out distance, Owner.Camera.LookVector, Owner.Camera.position);
            }

            // A found voxel is rejected if the look ray meets an avatar or a mob within reach
            // first.
            if (targetFound)
            {
                if (PlayerSystem.IntersectsWithAvatar(Owner.PlayerController.Position, Owner.PlayerController.Camera.LookVector, _maxDistance, Owner, true))
                {
                    targetFound = false;
                }
                if (LifeSystem.IntersectsWithMobs(Owner.PlayerController.Position, Owner.PlayerController.Camera.LookVector, _maxDistance, Owner))
                {
                    targetFound = false;
                }
            }

            if (!targetFound)
            {
                // State is cleared once, on the frame the target is lost; the old cube fades from
                // its current brightness because secondaryFadeTime takes over primaryFadeTime.
                if (CurrentTargetVoxel != null)
                {
                    lastBlastPosition = null;
                    lastGlowObCenter = Vector3.Zero;
                    lastVoxelType = default(VoxelType);
                    CurrentTargetVoxel = null;
                    secondaryFadeTime = primaryFadeTime;
                    primaryTargetPosition = null;
                    nextLaserCollapse = 0;
                    primaryHandleControl = 0;
                }
                return;
            }
            // Same block as before: only the neighbouring cell can change, when the ray moves to
            // another face, and this needs a placement cell to be recorded already.
            if (blockPosition.Equals(CurrentTargetVoxel))
            {
                if (temp != null && waitingBlastPosition != null && temp != waitingBlastPosition)
                {
                    waitingBlastPosition = temp;
                    Vector3 tempPos = CurrentTargetVoxel.Value.asVector3();
                    Vector3 supPrecisePosition = waitingBlastPosition.Value.asVector3() - tempPos;
                    // Only a one-axis step counts as a face: (0,1,0) has length squared 1 and
                    // passes, (1,1,0) has 2 and returns early. waitingBlastPosition has already
                    // been updated while the normal is not.
                    if (supPrecisePosition.LengthSquared() != 1)
                    {
                        return;
                    }
                    lastBlastPosition = CurrentTargetVoxel;
                    lastVoxelType = CurrentVoxType;

                    CurrentTargetVoxel = blockPosition;
                    CurrentVoxType = (VoxelType)World.WORLD.VoxelAt(CurrentTargetVoxel.Value);
                    if (!preTargetAgain)
                    {
                        secondaryFadeTime = primaryFadeTime;
                    }
                    primaryFadeTime = 0;

                    // The old normal moves to lastGlowObCenter so the fading cube keeps the face
                    // it was lit on.
                    lastGlowObCenter = lastVoxelNormal;
                    lastVoxelNormal = supPrecisePosition;
                }               
            }
            else
            {
                // New block: the current target becomes the fading one and all hold progress
                // restarts.
                lastBlastPosition = CurrentTargetVoxel;
                lastVoxelType = CurrentVoxType;
                CurrentTargetVoxel = blockPosition;
                CurrentVoxType = (VoxelType)World.WORLD.VoxelAt(CurrentTargetVoxel.Value);

                if (!preTargetAgain)
                {
                    secondaryFadeTime = primaryFadeTime;
                }
                primaryFadeTime = 0;
                primaryHandleControl = 0;
                handleRefundSeconds = 0;
                nextLaserCollapse = 0;
                primaryTargetPosition = null;
                primaryBlastTime = 0;

                if (CurrentTargetVoxel != null && temp != null)
                {
                    waitingBlastPosition = temp;
                    Vector3 supPosition = CurrentTargetVoxel.Value.asVector3();
                    Vector3 precisePosition = waitingBlastPosition.Value.asVector3() - supPosition;
                    // The normalized offset becomes the face normal used to orient the glow cubes
                    // and the particle emission.
                    precisePosition.Normalize();
                    // When both tests hold, the target is dropped and the method returns before
                    // the contact point is updated.
                    if (precisePosition.LengthSquared() != 1 && precisePosition.Y == 0)
                    {
                        CurrentTargetVoxel = null;
                        return;
                    }
                    lastGlowObCenter = lastVoxelNormal;
                    lastVoxelNormal = precisePosition;
                }
            }

            if (CurrentTargetVoxel != null)
            {
                Vector3 center = CurrentTargetVoxel.Value.asVector3();

                // The box is the voxel cell grown by 0.02 on every side, expressed relative to the
                // camera. Target (5,3,2) with the camera at (4,3,1) gives Min (0.98,-0.02,0.98)
                // and Max (2.02,1.02,2.02).
                primaryCollsionBox.Min = center - Owner.PlayerController.Camera.position - ToolTipWiggleRadius * Vector3.One;
                primaryCollsionBox.Max = primaryCollsionBox.Min + (1 + 2 * ToolTipWiggleRadius) * Vector3.One;

                // Only Direction is ever assigned, so the ray keeps its default zero origin, which
                // is where the camera sits in this camera-relative box.
                primarycollisionRay.Direction = Owner.PlayerController.Camera.LookVector;

                float? result = primaryCollsionBox.Intersects(primarycollisionRay);

                if (result != null)
                {
                    // The hit distance along the look vector is turned back into a world point by
                    // adding the camera position.
                    primaryCollisionPoint = Owner.PlayerController.Camera.LookVector * result.Value + Owner.PlayerController.Camera.position;
                }
            }
        }

        /// <summary>
        /// For the local player this is always false. For others it is true only when the target
        /// holds an owner-interactive item whose id differs from the owner's, and then Dig does
        /// nothing. It assumes CurrentTargetVoxel is set, which Dig checks first.
        /// </summary>
        private bool ActiveVoxelIsDeep()
        {
            if (Owner.IsLocalPlayer)
            {
                return false;
            }
            IOwnerInteractive interactive = GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.FindItem(CurrentTargetVoxel.Value) as IOwnerInteractive;
            if (interactive == null)
            {
                return false;
            }
            return interactive.UniqueId != Owner.UniqueId;
        }

        /// <summary>
        /// Called each frame with dt in milliseconds. The first call on a new target only records
        /// primaryTargetPosition, so progress starts on the following call. Released input or a
        /// missing target resets everything.
        /// </summary>
        public void Dig(float dt, PressState pressState)
        {
            activeVoxelPosition = null;
            if (CurrentTargetVoxel != null && pressState != PressState.Released && !ActiveVoxelIsDeep())
            {
                Vector3i position = CurrentTargetVoxel.Value;
                VoxelType activeVoxel = (VoxelType)GameWorld.world.VoxelAt(position);

                if (CurrentTargetVoxel.Equals(primaryTargetPosition))
                {
                    // On CrackedCook time still builds up, but ReducePulse only wobbles the handle
                    // and nothing is removed.
                    if (activeVoxel == VoxelType.CrackedCook)
                    {
                        primaryBlastTime += dt;
                        ReducePulse(dt);
                        return;
                    }

                    if (PrimaryBlast(activeVoxel, dt))
                    {

                        float usage = GetPowerUsage(activeVoxel, true);
                        // -1 from GetPowerUsage marks a voxel denser than allowed, so progress is
                        // reset.
                        if (usage < 0)
                        {
                            primaryHandleControl = 0;
                            primaryBlastTime = 0;
                            return;
                        }
                        // Power is charged only when the hold completes. On failure
                        // PlayActivateSound sets primarySoundIsPlaying, which makes PrimaryBlast
                        // return false while the battery stays below the cost.
                        bool usedPower = Owner.UsePower(usage);
                        PlayActivateSound(usedPower, true);
                        if (usedPower)
                        {
                            GameWorld.WorldItems.RemoveVoxel(CurrentTargetVoxel.Value, Owner.Gamer);
                            // Spawn explosions
                            if (!VET_TerrainSystem._voxelCodex.IsModel[(byte)activeVoxel])
                            {
                                // The offset of 0.5 moves from the voxel corner to its centre;
                                // smoke is spawned only for non-model voxel types.
                                Vector3 pos = CurrentTargetVoxel.Value.asVector3() + new Vector3(0.5f, 0.5f, 0.5f);
                                ParticleSystemTask.Construct_ExplosionSmokeMedium(pos, Color.WhiteSmoke, 4.0f, 5, 0);

                                ParticleSystemTask.Construct_ExplosionSmokeAccent(pos, _derezBurst, 2.0f, 2, 0);
                            }
                        }
                    }
                }
                else
                {
                    ResetPrimary();

                    // Remembering the target here is what makes the next call take the hold
                    // branch.
                    primaryTargetPosition = CurrentTargetVoxel;
                }
            }
            else
            {
                ResetPrimary();
                primaryTargetPosition = null;
            }
        }


        /// <summary>
        /// Static and mutable: DrawExtra rewrites the W components every frame, and Use passes
        /// these same fields to GlowACube, so all instances share them.
        /// </summary>
        private static Vector4 primaryBeamInnerPulse = new Vector4(0.9f, 0.5f, 0.1f, 1);
        private static readonly Vector3 emitNorm = new Vector3(2, 0, 0);
        private static Vector4 primaryMovingDots = new Vector4(1, 1, 0, 1);

        /// <summary>
        /// Try to use the present voxel
        /// </summary>
        /// <param name="item">The item being used.</param>
        /// <returns>"If the position was placed." <br></br>
        /// Remove should always be false for false for tools, but true for items.</returns>
        public bool Use(VoxelTypeItem item, GameTime gameTime, float deltaTime, out bool remove)
        {
            remove = false;
            // A target, a recorded neighbouring cell, CanPlace approval and a height of at most
            // 128 are all required before anything else happens.
            if (CurrentTargetVoxel == null || // if can't place see if we can activate, if we can't deactivate
                waitingBlastPosition == null ||
                !GameWorld.CanPlace(waitingBlastPosition.Value) ||
                waitingBlastPosition.Value.Y > 128)
            {
                return false;
            }

            TimeSpan currentTime = gameTime.TotalGameTime;
            // Cooldown: with the last placement at 1000 ms, a try at 1200 ms is refused and one at
            // 1250 ms is allowed.
            if (currentTime.TotalMilliseconds - secondaryBlastTime < MinToolMsakePlaceMsec)
            {
                return false;
            }
            float powerUsage = GetPowerUsage(item.VoxType, false);
            bool didUsePower = Owner.UsePower(powerUsage);
            if (!didUsePower && item is SolarPanel) // solar panels can be placed in darkness, but will use no power when on
            {
                didUsePower = true;
            }
            Vector3 blockPosition = blockPosition = waitingBlastPosition.Value.asVector3();
            
            // When the active-voxel search re-targeted and the cell below is empty or CrackedCook,
            // only a VoxelStackItem may be placed; any other item counts as not powered.
            if (targetAgain)
            {
                // we want to place on the ground, not inside
                if (CurrentVoxType == default(VoxelType) || CurrentVoxType == VoxelType.CrackedCook)
                {
                    if (!(item is VoxelStackItem))
                    {
                        didUsePower = false;
                    }
                }
            }

            // Sound plays either way; the bullet effect only fires when powered.
            SecondaryBlast(didUsePower, blockPosition);

            if (didUsePower)
            {      
                // Switches the next Targeted call to the active-voxel search around the cell just
                // filled.
                activeVoxelPosition = waitingBlastPosition;

                // GetPlacementItem may return a different item and decides remove; null aborts
                // without placing.
                item = item.GetPlacementItem(CurrentTargetVoxel.Value, waitingBlastPosition.Value, out remove);

                if (item == null)
                {
                    return false;
                }
                if (item.VoxType == VoxelType.DOOR_FRAME)
                {
                    (item as DoorFrame).Direction = lastVoxelNormal;
                }
                // On failure the item goes into Player.PlayerOne's inventory and the method
                // reports that nothing was placed.
                if (!GameWorld.WorldItems.SetVoxel(item, Owner.Gamer))
                {
                    Player.PlayerOne.AddToInventory(item);
                    return false;
                }

                GlowCubeAnimate.GlowACube(blockPosition, 1.02f, 1.0f, primaryDrillColor, primaryBeamInnerPulse, primaryMovingDots); 
                                           
                // Stored as whole milliseconds for the cooldown check above.
                secondaryBlastTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                Owner.UpdateBlocks(item, false);
            }
            return didUsePower;
        }

        #region overload Usage
        /// <summary>
        /// Cost is density times the rate from PowerUsage: a density 3 voxel costs 3 to remove and
        /// 6 to place. Any density above the allowance returns -1 instead.
        /// </summary>
        protected virtual float GetPowerUsage(VoxelType voxelType, bool primary)
        {
            int density = VET_TerrainSystem._voxelCodex.Density[(byte)voxelType];
            
            if (density > AllowedDensity)
            {
                return -1;
            }
            else
            {
                return density * PowerUsage(primary);
            }
        }

        protected virtual float PowerUsage(bool primary)
        {
            return primary ? 1f : 2f;
        }
        #endregion

        #region overload Effects
        protected virtual void SecondaryBlast(bool activated, Vector3 target)
        {
            primarySoundIsPlaying = false;

            PlayActivateSound(activated, false);
            if (!activated)
            {
                return;
            }
            // Midpoint of the beam contact point and the placed cell's centre: contact (2,3,4) and
            // cell (5,3,4) give centre (5.5,3.5,4.5) and target (3.75,3.25,4.25).
            Vector3 targetPoint = (primaryCollisionPoint + target + 0.5f * Vector3.One) * 0.5f;
            FireBullet(ToolTip, targetPoint, true);
        }

        protected void FireBullet (Vector3 toolTip, Vector3 targetPoint, bool hitVoxel)
        {
            // Direction comes from the ToolTip property, while the start point below uses the
            // parameter; SecondaryBlast passes ToolTip for both.
            Vector3 bulletVector = Vector3.Normalize(targetPoint - ToolTip);
            BulletManager.FireBullet(Bullet.BulletType.Pick_0, toolTip - 0.3f * bulletVector, targetPoint, hitVoxel, false);
        }

        /// <summary>
        /// Zeroes hold progress and stops the looping hold sound; Dig and the target-change path in
        /// Targeted rely on this to start each voxel from scratch.
        /// </summary>
        public void ResetPrimary()
        {
            primaryBlastTime = 0;
            primaryHandleControl = 0;
            nextLaserCollapse = 0;
            handleRefundSeconds = 0;
            AudioManager.StopSound(SoundType.MinePrimaryBample, true);
            primarySoundIsPlaying = false;
        }

        /// <summary>
        /// Damage and Derez the current voxel "primary" blast sound and emission
        /// </summary>
        protected virtual bool PrimaryBlast(VoxelType currentVoxel, float dt)
        {
            // dt is in milliseconds here, matching the ms thresholds below; dtSeconds is used for
            // the per-second rates.
            primaryBlastTime += dt;

            float dtSeconds = dt * 0.001f;
            beamInnerPulseTime += dtSeconds;
            // Keeps the pulse phase in the range 0 to 1 second; DrawExtra passes it negated to the
            // beam shader.
            if (beamInnerPulseTime > 1)
            {
                beamInnerPulseTime -= 1;
            }

            int density = VET_TerrainSystem._voxelCodex.Density[(byte)currentVoxel];
            if (density <= AllowedDensity)
            {
                // After a failed activation, keep refusing while the battery cannot cover one
                // removal.
                if (primarySoundIsPlaying && Owner.BatteryLevel < GetPowerUsage(currentVoxel, true))
                {
                    return false;
                }
                if (AudioManager.PlaySounds)
                {
                    AudioManager.PlayCue(SoundType.MinePrimaryBample);
                }
                // Required hold grows with density relative to the allowance. With AllowedDensity
                // 6: density 2 needs 750 ms, density 6 needs 2250 ms, and density 1 computes 375,
                // which the next line raises to 450.
                float time = ((float)density / (AllowedDensity / 3f)) * 750f;
                time = Math.Max(time, MinPrimarySuccessTime);
                // Progress ratio, which passes 1 on the frame the hold completes.
                primaryHandleControl = primaryBlastTime / time;

                nextLaserCollapse += (float)dtSeconds * 32 * 1f;

                handleRefundSeconds += (float)dtSeconds * 3;

                extraEmitter += (float)dtSeconds * 50;
                int emits = (int)extraEmitter;
                extraEmitter -= emits;
                ParticleSystemTask.Construct_EmitBeamContactPoint(emits, primaryCollisionPoint, lastVoxelNormal,
                    _derezCore, _derezPlasma, 0);

                // Dig treats true as the cue to charge power and remove the voxel.
                return (primaryBlastTime > time);
            }
            ReducePulse(dt);
            return false;
        }
        void ReducePulse(float dt)
        {
            // Exact equality holds only on the first frame after progress was zero, so the
            // dense-material sound plays once per attempt.
            if (primaryBlastTime == dt)
            {
                AudioManager.StopSound(SoundType.MinePrimaryBample);
                AudioManager.PlaySound(SoundType.MineDenseMaterial);
            }
            // Two-second wobble: 500 ms gives 0.5, 1000 ms gives 0, 1500 ms gives -0.5.
            primaryHandleControl = (float)Math.Sin((primaryBlastTime / 1000) * Math.PI) * 0.5f;
        }
        protected virtual void PlayActivateSound(bool activated, bool primary)
        {
            // MineOff plays once per run of failures; the flag blocks repeats until a success
            // clears it.
            if (!activated)
            {
                if (!primarySoundIsPlaying)
                {
                    AudioManager.StopSound(SoundType.MinePrimaryBample);
                    AudioManager.StopSound(SoundType.MineOff);
                    AudioManager.PlaySound(SoundType.MineOff);
                    primarySoundIsPlaying = true;
                    primaryHandleControl = 0;
                }
            }
            else
            {
                primarySoundIsPlaying = false;
                if (AudioManager.PlaySounds)
                {
                    // primary true picks MineAddMaterial and false picks MineRemoveMaterial.
                    AudioManager.PlaySound(primary ?
                        SoundType.MineAddMaterial :
                        SoundType.MineRemoveMaterial);
                }
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws up to three things: the fading cube of the previous target, the cube of the
        /// current target, and the beam while a hold is in progress.
        /// </summary>
        protected override void DrawExtra(Player player, GameTime gameTime)
        {
            Prilerel.Camera camera = player.PlayerController.Camera;
            if (lastBlastPosition != null && secondaryFadeTime != 0)
            {
                Color color = GetColor(lastBlastPosition.Value);
                Vector4 lastForceCubeColor = color.ToVector4();

                primaryDrillGlow.Position = lastBlastPosition.Value.asVector3();

                lastForceCubeColor.W = secondaryFadeTime;

                // Opaque, non-retargeted voxels use their recorded face normal; translucent ones
                // or active-voxel targets use the fixed emitNorm instead.
                if (!VertexLightProcessor._translucentTypes[(byte)lastVoxelType] && !targetAgain)
                {
                    EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position,
                     primaryDrillGlow, 1.02f, lastGlowObCenter, lastForceCubeColor, Vector4.Zero, Vector4.Zero, Vector4.Zero);
                }
                else
                {
                    EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position,
                     primaryDrillGlow, 1.02f, emitNorm, lastForceCubeColor, Vector4.Zero, Vector4.Zero, Vector4.Zero);
                }
            }

            if (CurrentTargetVoxel != null)
            {
                Vector3i position;
                // After an active-voxel search, the neighbouring cell is highlighted instead of
                // the target.
                if (targetAgain && waitingBlastPosition != null)
                {
                    position = waitingBlastPosition.Value;
                }
                else
                {
                    position = CurrentTargetVoxel.Value;
                }
                Color color = GetColor(position);
                Vector4 secondaryColor = color.ToVector4();

                primaryDrillGlow.Position = position.asVector3();

                secondaryColor.W = primaryFadeTime;

                // The inner pulse follows progress, and the moving dots appear only past half
                // progress: at 0.8 the pulse alpha is 0.6 and the dots alpha is 0.15.
                primaryBeamInnerPulse.W = Math.Max(0, primaryHandleControl - 0) * 0.75f;
                primaryMovingDots.W = Math.Max(0, primaryHandleControl - 0.5f) * 0.5f;


                if (!VertexLightProcessor._translucentTypes[(byte)CurrentVoxType] && !targetAgain)
                {
                    EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position,
                     primaryDrillGlow, 1.02f, lastVoxelNormal, secondaryColor, primaryDrillColor, primaryBeamInnerPulse, primaryMovingDots);
                }
                else
                {
                    EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position,
                     primaryDrillGlow, 1.02f, emitNorm, secondaryColor, primaryDrillColor, primaryBeamInnerPulse, primaryMovingDots);
                }
            }

            if (primaryBlastTime != 0)
            {
                // The beam starts 0.25 short of the contact point and ends 0.375 behind the tool
                // tip; its length parameter is a quarter of the start-to-tip distance.
                Vector3 orientation = Vector3.Normalize(primaryCollisionPoint - ToolTip);
                Vector3 end = ToolTip - 0.25f * 1.5f * orientation;
                Vector3 start = primaryCollisionPoint - 0.25f * orientation;
                float length = Vector3.Distance(start, ToolTip) * 0.25f;
                Matrix cylinder = Cylinder.PointCylinder(start, end, .1f);

                EffectsHelper.RenderWeaponCylinder(camera,
                orientation, cylinder, end, _beamCore, _beamPulse, _beamInnerPulse, -beamInnerPulseTime, length);
            }
        }
                
        #endregion

        public override XElement Serialize(string elementName)
        {
            // The base element is built first and then the tool's own attributes are added to it.
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute(ALLOWED_DENSITY, AllowedDensity));
            element.Add(new XAttribute(LEVEL, Level));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            AllowedDensity = XmlUtils.GetIntAttribute(element, ALLOWED_DENSITY);
            // Level is assigned through its setter, so SetLevel rebuilds colours and reach from
            // the loaded value before the base reads its part.
            Level = XmlUtils.GetIntAttribute(element, LEVEL);
            base.Deserialize(element);
        }
    }
}
