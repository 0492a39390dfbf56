/*
 * Moves a first-person player through a voxel world whose gravity can be turned to any axis,
 * keeping personal down, right and forward axes that take the place of the world ones. Each frame
 * HandleInput applies any queued gravity shift, then aim input and walking, jumping and jetpack
 * input, which build frameMovement and playerVelocity; Update then runs UpdatePosition and passes
 * the result to the Camera. UpdatePosition smooths the time step, adds gravity, and sweeps two or
 * three body-point rays against inflated boxes of nearby non-walkable voxels, sliding along each
 * blocked axis. CalculateBodyPositions recomputes the body voxels and the voxel underfoot after
 * every position change, and that state drives jumping, footsteps, fall damage and the occupancy
 * checks that can refuse a gravity turn or reset.
 */
using System;
using Prilerel.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ZalbeTo;
using Prilerel.Helpers;
using Prilerel.World;
using Prilerel.TerrainSystem;
using Prilerel.Primitive;
using static Prilerel.Camera;

namespace Prilerel.GameObjects
{
    /// <summary>
    /// Holds the player's position in doubles and three personal axes (PersonalDown, PersonalRight,
    /// PersonalForward) that replace world down, right and forward whenever gravity is turned. The
    /// rotation code rounds these to whole components, and the math throughout relies on that:
    /// squaring PersonalDown component-wise yields a mask with 1 on the gravity axis and 0 on the
    /// others, whatever its sign.
    /// </summary>
    public class PlayerController
    {
        // These should be considered read-only
		public Vector3 Position { get { return position.asVector3(); } }
        /// <summary>
        /// Returned by value; the controller changes velocity itself through gravity, jumping,
        /// jetpack thrust and collisions.
        /// </summary>
        public Vector3 Velocity { get { return playerVelocity; } }
        /// <summary>
        /// Read by HandleAimInput, which flips the sign of stick and mouse pitch when set.
        /// </summary>
        public bool InvertY { get { return invertY; } set { invertY = value; } }
        /// <summary>
        /// Clamped into 0.5 to 2 on every set, so assigning 3 stores 2; it scales stick yaw and
        /// pitch rates and mouse rotation, but not the rotate keys.
        /// </summary>
        public float Sensitivity { get { return sensitivity; } set { sensitivity = MathHelper.Clamp(value, 0.5f, 2f); } }

        // have to be able to access the camera directly from the game, which makes slickly tying everything together to keep them up-to-date much harder
        public Camera Camera { get; private set; }
        public int MiniMapZoom = 1;

        //direction of gravity through the player.. (opposite direction from the player's head)
        // down is (0,-1,0), left = (-1,0,0)...
        // gravity applies on a LOCAL scale not a world scale so the gravity can be in any direction but the player's up-down
        // axis is always up-down from their perspective which makes controlling more manageable
        private Vector3 frameMovement = Vector3.Zero;
        private float sensitivity = 1f;
        /// <summary>
        /// In world units per second along world axes; UpdatePosition adds it times the smoothed dt
        /// to frameMovement each frame, and collisions zero its component along a blocked axis.
        /// </summary>
        private Vector3 playerVelocity = Vector3.Zero;
        /// <summary>
        /// Direction gravity pulls in, starting at world down; the camera eye sits 0.15 units
        /// against it, and movement input is turned about it by the camera yaw.
        /// </summary>
        public Vector3 PersonalDown { get; set; }
        public Vector3 PersonalRight { get; private set; }
        public Vector3 PersonalForward { get; set; }

        /// <summary>
        /// Double-precision store behind Position, which hands out a single-precision copy.
        /// </summary>
        private Vector3d position;

        // Store what the player is standing on so we can generate footstep sounds
        public bool SpawnLocationSet { get; private set; }
        /// <summary>
        /// Set false by SetPositionOnInit and ResetForRespawn, and to the caller's flag by
        /// SetPosition.
        /// </summary>
        public bool RespawnHeightSet { get; private set; }
        /// <summary>
        /// Set by CalculateBodyPositions when nothing is underfoot but a non-walkable voxel is
        /// found diagonally below an edge the body overhangs; it lets the player jump in that case.
        /// </summary>
        public bool OnNeighbor { get; private set; }
        /// <summary>
        /// Chosen by CalculateBodyPositions; it drives footstep sounds, the jump check, the return
        /// to world gravity on a Finish block and the Bank exemption from fall damage.
        /// </summary>
        public VoxelType FootVoxel { get; private set; }
        /// <summary>
        /// Filled by each CalculateBodyPositions from the point 0.41 units against gravity from
        /// position.
        /// </summary>
        private VoxelType feetVoxel;
        /// <summary>
        /// Set once in the constructor, to the centre of the spawn voxel.
        /// </summary>
        public Vector3 SpawnPosition { get; private set; }
        /// <summary>
        /// Movement across gravity during the last UpdatePosition; it is left unchanged on frames
        /// where a grav pad is active.
        /// </summary>
        public double MoveDistance { get; private set; }

        /// <summary>
        /// Sample points along the gravity axis: index 0 is lowest, 1.49999 along PersonalDown from
        /// position; index 1 is 0.4 against it; index 2 is one unit above index 0; index 3 is 0.7
        /// above index 0.
        /// </summary>
        private Vector3d[] bodyPoints = new Vector3d[4];
        /// <summary>
        /// Whole voxel cells containing each body point, kept index-for-index with bodyPoints.
        /// </summary>
        private Vector3i[] bodyVoxels = new Vector3i[4];
        /// <summary>
        /// Voxel types at bodyVoxels; only the first bodyPointCount entries are passed to
        /// CheckCanOccupy.
        /// </summary>
        private VoxelType[] bodyVoxelTypes = new VoxelType[4];

        /// <summary>
        /// Hands out the live array, so callers see each recomputation and any write they make
        /// lands in the controller's own state.
        /// </summary>
        public Vector3i[] PositionCheck { get { return bodyVoxels; } }

        // number of body points in use
        private int bodyPointCount;

        /// <summary>
        /// Inflated boxes of non-walkable voxels near the player, in coordinates relative to the
        /// scanned region's minimum corner; 125 is a 5 by 5 by 5 block, and BuildCollisionBoxes
        /// grows the array by 10 whenever it fills.
        /// </summary>
        private BoundingBox[] collisionBoxes = new BoundingBox[125];            // solid voxels around the player

        //internal variables
        private Ray[] rays = new Ray[4];            // one ray per body point
        /// <summary>
        /// 9999 is the no-hit value, which UpdatePosition tests for exactly.
        /// </summary>
        private float[] rayDistances = new float[4];  // distance to the nearest bounding box intersection for each ray
        /// <summary>
        /// -1 when that ray hit nothing; GetCollisionAxisMask is only reached for a ray that did
        /// hit.
        /// </summary>
        private int[] rayBoxes = new int[4];        // nearest bounding box for each ray, map to collisionBoxes
        /// <summary>
        /// Number of valid entries at the front of collisionBoxes; entries beyond it are left over
        /// from earlier frames.
        /// </summary>
        private int boxCount;

        /// <summary>
        /// Every voxel lookup goes through this static world instance.
        /// </summary>
        protected Prilerel.World.World World { get { return Prilerel.World.World.WORLD; } }

        //calculation constants
        private readonly Vector3d halfVector = new Vector3d(0.5, 0.5, 0.5);
        /// <summary>
        /// Subtracting a gravity-axis mask from this gives the mask of the two axes across gravity.
        /// </summary>
        private readonly Vector3d oneVector = new Vector3d(1d, 1d, 1d);

        /// <summary>
        /// Queued by the public ApplyGravity and consumed, whatever its outcome, on the next
        /// HandleInput.
        /// </summary>
        private GravityShift pendingGravityShift;
        /// <summary>
        /// Seconds left before the grav pad hum is stopped; reset to 1 on each frame spent on a
        /// pad.
        /// </summary>
        private float gravPadHumTime = 0f;

        /// <summary>
        /// Same role as oneVector, used to drop the gravity axis when measuring footstep distance.
        /// </summary>
        private Vector3d axisScale = new Vector3d(1d, 1d, 1d);
        /// <summary>
        /// Accumulated by AdjustJetpackThrust and added to velocity by HandleMovementInput while
        /// non-zero.
        /// </summary>
        private Vector3 jetpackThrust = Vector3.Zero;

		private const float LowestHeight = -21.333f;
		private const float HalfBlock = 0.5f;
        private const float DownSign = -1f;
        /// <summary>
        /// A body point within this fraction of its voxel's low face counts as overhanging the
        /// neighbour on that side; 0.7 is the matching limit for the high face.
        /// </summary>
        private const double DistToNegativeMin = 0.3;
        /// <summary>
        /// Half the body's width across gravity; it inflates collision boxes and sizes the avatar
        /// bounds.
        /// </summary>
        private const float PLAYER_BODY_OFFSET = 0.3f;
        /// <summary>
        /// Negative, so the upper body point lies 0.4 units against gravity from position.
        /// </summary>
        private const double BodyUpperOffset = -0.4;
        private const double BodyLowerOffset = 1.49999;
        /// <summary>
        /// Used only to sample feetVoxel.
        /// </summary>
        private const double FeetOffset = -0.41;
        /// <summary>
        /// Offset from the lowest body point for body point 3, pointing against gravity.
        /// </summary>
        private const double ReachOffset = -0.7;

        // body coordinates
        private const float AvatarFootOffset = -0.401f;
        /// <summary>
        /// With AvatarFootOffset this spans the avatar box from 0.401 to 1.499 units along gravity
        /// from position.
        /// </summary>
        private const float AvatarHeadOffset = 1.499f;
        private const float AvatarReachOffset = -0.7f;

        /// <summary>
        /// Static, so every PlayerController instance shares one history of the last five frame
        /// times.
        /// </summary>
        private static float[] frameTimes = new float[5];
        private static int frameTimeIndex = 0;
        /// <summary>
        /// Starts true, so the first UpdatePosition runs with dt zero and refills the history.
        /// </summary>
        private static bool resetFrameTimes = true;

        /// <summary>
        /// Milliseconds during which UpdatePosition skips gravity; Update subtracts elapsed time
        /// while it is positive, so it can end below zero, which still counts as off.
        /// </summary>
        public int NoGravityMS { get; set; }
        /// <summary>
        /// Smoothed horizontal look input, eased toward stick or mouse motion and clamped to ±0.01
        /// in HandleAimInput.
        /// </summary>
        public float LeftRightLerp { get; set; }
        public float UpDownLerp { get; set; }

        /// <summary>
        /// Receives the damage amount from CheckForFallDamage; may be null.
        /// </summary>
        public Action<float> FallDamageHandler { get; set; }
        /// <summary>
        /// Invoked after a jump sets the velocity; may be null.
        /// </summary>
        public Action JumpHandler { get; set; }

        
        private bool invertY = false;

        //unit steps along each axis
        private Vector3i unitPosX = new Vector3i(1, 0, 0);
        private Vector3i unitPosY = new Vector3i(0, 1, 0);
        private Vector3i unitPosZ = new Vector3i(0, 0, 1);
        private Vector3i unitNegX = new Vector3i(-1, 0, 0);
        private Vector3i unitNegY = new Vector3i(0, -1, 0);
        private Vector3i unitNegZ = new Vector3i(0, 0, -1);
        /// <summary>
        /// Up to two unit steps toward the neighbouring voxels a body point overhangs, filled in
        /// CalculateBodyPositions.
        /// </summary>
        private Vector3i[] edgeOffsets = new Vector3i[2];

        /// <summary>
        /// Tests whether voxel test lies within the player's body. For each counted body point it
        /// builds a comparison point that keeps the body point's exact coordinates across gravity
        /// but uses its voxel centre along gravity, then requires every axis to be within 0.8 of
        /// the test voxel's centre. Example with world down: body point (3.2, 5.7, 8.5) compares as
        /// (3.2, 5.5, 8.5); test (3,5,8) has centre (3.5,5.5,8.5), offsets 0.3, 0, 0, so true; test
        /// (4,5,8) is 1.3 away in X, so false.
        /// </summary>
        public bool IsPlayerVoxel(Vector3i test)
        {
            // calculate local coordinates from perspective of this GO
            Vector3d baseTest = new Vector3d(test) + halfVector;

            // Component-wise square of an axis-aligned unit vector: 1 on the gravity axis and 0
            // elsewhere, regardless of sign.
            Vector3d pVect = new Vector3d(PersonalDown * PersonalDown);
            Vector3d pInverseVector = oneVector - pVect;
            // Offsets are squared before comparing, so the 0.8 limit is compared as 0.64.
            double collSphere = 0.8 * 0.8;

            // bodyPointCount is 2 or 3, set by the last CalculateBodyPositions, so body point 3
            // never takes part.
            for (int i = 0; i < bodyPointCount; i++)
            {
                Vector3d relBaseCompare = bodyPoints[i] * pInverseVector + (new Vector3d(bodyVoxels[i]) + halfVector) * pVect;
                Vector3d comparison = relBaseCompare - baseTest;

                comparison *= comparison;
                if (comparison.X <= collSphere && comparison.Y <= collSphere && comparison.Z <= collSphere)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the player at the centre of the spawn voxel with world axes and a first-person
        /// camera. Body points are not computed here; the first HandleInput or UpdatePosition fills
        /// them.
        /// </summary>
        public PlayerController(Vector3i spawn)
        {
            Vector3 offset = new Vector3(0.5f, 0.5f, 0.5f);
            SetPositionOnInit(new Vector3(spawn.X + offset.X, spawn.Y + offset.Y, spawn.Z + offset.Z));
            // Read back through Position so the stored spawn includes the 0.5 centring.
            SpawnPosition = Position;

            Camera = new Camera();
            Camera.currentCameraMode = CameraMode.firstPerson;

            PersonalDown = Vector3.Down;
            PersonalRight = Vector3.Right;
            PersonalForward = Vector3.Forward;

            FootVoxel = VoxelType.None;
        }

        /// <summary>
        /// Puts the player back at GlobalHelpers.GetSpawnPoint with world gravity, no motion and
        /// yaw 1.5. Setting resetFrameTimes makes the next UpdatePosition use a zero time step and
        /// refill the shared history, so the time spent respawning is not turned into one large
        /// step.
        /// </summary>
        public void ResetForRespawn(float dt)
        {
            frameMovement = Vector3.Zero;
            playerVelocity = Vector3.Zero;
            PersonalDown = Vector3.Down;
            PersonalRight = Vector3.Right;
            PersonalForward = Vector3.Forward;
            Camera.RightLeftRotation = 1.5f;

            position = new Vector3d(GlobalHelpers.GetSpawnPoint());
            resetFrameTimes = true;
            SpawnLocationSet = true;
            RespawnHeightSet = false;
        }

        /// <summary>
        /// Unlike SetPosition, leaves body points and the voxels they cover untouched until the
        /// next recomputation.
        /// </summary>
        public void SetPositionOnInit(Vector3 pos)
        {
            SpawnLocationSet = true;
            RespawnHeightSet = false;
            position = new Vector3d(pos);
        }

        public void SetPosition(Vector3 pos)
        {
            SetPosition(pos, true);
        }

        public void SetPosition(Vector3 pos, bool resetSpawnHeight)
        {
            // The zero vector is treated as no position and ignored, so the world origin itself
            // cannot be set through this overload pair.
            if (pos == default(Vector3)) return;

            SpawnLocationSet = true;
            RespawnHeightSet = resetSpawnHeight;
            position = new Vector3d(pos);
            Vector3d pDown = new Vector3d(PersonalDown);
            // Refreshes body points at once so FootVoxel and the occupancy data match the new
            // spot.
            CalculateBodyPositions(pDown);
        }

        /// <summary>
        /// Snapshot of position and camera matrices as they stand; called after Update it reflects
        /// this frame's view.
        /// </summary>
        public PlayerViewState GatherViewState()
        {
            return new PlayerViewState
            {
                Position = Position,
                LookVector = Camera.LookVector,
                projectionMatrix = Camera.projectionMatrix,
                viewMatrix = Camera.viewMatrix
            };
        }

        /// <summary>
        /// Moves the player first and then updates the camera, so the view uses this frame's
        /// position; the eye sits 0.15 units against gravity from position.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (NoGravityMS > 0)
            {
                // The frame time is cast to int, so fractions of a millisecond are dropped from
                // the countdown.
                NoGravityMS -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            UpdatePosition(gameTime);

            // adjust camera to show the new state            
            Camera.Update(position - new Vector3d(PersonalDown) * 0.15, PersonalDown, PersonalRight, PersonalForward, gameTime);
        }

        ///<summary>Handles input and the GameObjects response, including Gravity, jumping, and movement</summary>
        public void HandleInput(GameTime gameTime, InputState input, PlayerIndex? curPlayerIndex)
        {
            // Nothing happens without input and a player index, including any queued gravity
            // shift, which then waits.
            if (input == null || curPlayerIndex == null)
                return;

            PlayerIndex tempPlayerIndex = curPlayerIndex.Value;
            // Gravity shifts run first so aiming and movement use the new axes; body points are
            // then recalculated so the jump test in HandleMovementInput sees the voxels under the
            // current orientation.
            ApplyGravity(input, tempPlayerIndex, gameTime);
            HandleAimInput(input, tempPlayerIndex, gameTime);

            CalculateBodyPositions(new Vector3d(PersonalDown));

            HandleMovementInput(input, tempPlayerIndex, gameTime);
        }

        /// <summary>
        /// Advances the player one frame: smooths the time step, turns the frame's movement by the
        /// camera yaw, applies gravity, sweeps the body rays through nearby collision boxes with
        /// sliding, then handles fall damage and sounds. frameMovement is cleared at the end, so
        /// HandleMovementInput must refill it before each call.
        /// </summary>
        public void UpdatePosition(GameTime gameTime)
        {
            Vector3d pDown = new Vector3d(PersonalDown);
            // If any counted body voxel is a Finish block the whole update returns here: no
            // gravity, no movement, and frameMovement is left as it was.
            CalculateBodyPositions(pDown);
            int i;
            for (i = 0; i < bodyPointCount; i++)
            {
                if (bodyVoxelTypes[i] == VoxelType.Finish)
                {
                    return;
                }
            }
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // After a respawn, or on the very first frame, dt is forced to zero and the history is
            // emptied.
            if (resetFrameTimes)
            {
                dt = 0f;

                // Reset the time we are using.
                Array.Clear(frameTimes, 0, frameTimes.Length);
                resetFrameTimes = false;
                frameTimeIndex = 0;
            }

            // Shift the history along one.
            if (frameTimes[0] == 0)
            {
                // While the first slot is zero every slot is overwritten with the current dt;
                // after a reset that means zeros until the first non-zero frame, which then fills
                // all five at once.
                for (int j = 0; j < frameTimes.Length; j++)
                {
                    frameTimes[j] = dt;
                }
            }
            else
            {
                // Normal case: write into the ring at frameTimeIndex and advance it, wrapping
                // after five slots.
                frameTimes[frameTimeIndex] = dt;
                frameTimeIndex = (frameTimeIndex + 1) % frameTimes.Length;
            }

            // Calculate smoothed time delta values.
            int k = 0;
            // The loop adds all five history slots onto dt, which already holds this frame's time,
            // and the total is divided by five.
            for (k = 0; k < frameTimes.Length; k++)
            {
                dt += frameTimes[k];
            }
            dt = dt / frameTimes.Length;  //smoothedDeltaTime;

            //figure body movements
            //translate the movement vector to the correct coordinates first
            frameMovement = Vector3.Transform(frameMovement, Quaternion.CreateFromAxisAngle(PersonalDown, -Camera.RightLeftRotation));

            // Reported by GravityUtility; when true the corner damping below is skipped and the
            // pad hum plays instead of footsteps.
            bool gravPadActivated = false;
            // While NoGravityMS is positive, velocity keeps its value with no gravity added.
            if (NoGravityMS <= 0)
            {
                playerVelocity = ApplyGravity(playerVelocity, dt, out gravPadActivated);
            }
            // 1024 is 32 squared, so reaching 32 units per second makes ResetGravity try to return
            // to world down; it returns at once if gravity already is world down.
            if (playerVelocity.LengthSquared() >= 1024f)
            {
                ResetGravity(dt);
            }

            //apply current velocity
            frameMovement += playerVelocity * dt;

            // A hard ceiling on the world Y axis whatever the gravity direction: position is held
            // at 124.995 and vertical motion is dropped.
            if (position.Y >= 125d)
            {
                frameMovement.Y = 0f;
                playerVelocity.Y = 0f;
                position.Y = 125f - 0.005f;
            }

            //if we've moved...
            Vector3 localMovement = frameMovement;
            // Velocity before collisions; a difference afterwards means something was hit and
            // triggers the fall damage check.
            Vector3 localVelocity = playerVelocity;
            // Remaining length to travel; the loop below shrinks it.
            float distence = localMovement.Length();

			Vector3d prevPos = position;

			if (distence != 0f)
			{
                //normalize the movement vector
                Vector3 unitMmovement = Vector3.Normalize(localMovement);

                //find the solid voxels around us and set up one ray per body point
                BuildCollisionBoxes(localMovement, unitMmovement);

                //try to move "distence" units in the direction of "unitMmovement" from the center.  If no collision, job done, otherwise
                //slide along the blocked axis until nothing is left to move
                bool velocityAdjustedForCorners = false;
                // Each pass takes the nearest hit among all rays. A clear path or a hit beyond the
                // remaining distance ends the loop; otherwise the body steps up to the hit, the
                // hit face's axis is removed from velocity, direction and remaining movement, and
                // the sweep repeats along what is left.
                while (true)
                {
                    //which ray had the closest collision?
                    float adjust = 0f;
                    int closest = FindClosestIntersection(out adjust);

                    // 9999 is FindClosestIntersection's exact no-hit value.
                    if (adjust == 9999f)
                    {
                        //nothing in the way, move the whole distance
                        if (distence > 0.001f)
                        {
                            position.AddVFloat(localMovement);
                        }
                        break;
                    }

                    // The nearest hit lies beyond this frame's travel, so the body moves its whole
                    // remaining distance less 0.001.
                    if (distence < adjust)
                    {
                        //collision is beyond our movement, move up to just before it
                        if (distence > 0.001f)
                        {
                            position.AddVFloat(rays[closest].Direction * (distence - 0.001f));
                        }
                        break;
                    }

                    Vector3 stepMovement;
                    Vector3 localNormal;
                    // A hit more than 0.001 away: step to 0.001 short of it. Otherwise the body
                    // already touches the box, so no step is taken and only the blocked axis is
                    // found.
                    if (adjust > 0.001f)
                    {
                        stepMovement = rays[closest].Direction * (adjust - 0.001f);
                        // The mask is worked out from the point the ray reaches after this step,
                        // before position moves.
                        localNormal = GetCollisionAxisMask(closest, stepMovement, unitMmovement);
                        position.AddVFloat(stepMovement);
                    }
                    else
                    {
                        stepMovement = rays[closest].Direction * adjust;
                        localNormal = GetCollisionAxisMask(closest, stepMovement, unitMmovement);
                        stepMovement = Vector3.Zero;

                        // One minus the mask has 1 only on the blocked axis; multiplied by
                        // PersonalDown it equals PersonalDown only when the blocked axis is the
                        // gravity axis, so the flag marks touching contact on a floor or ceiling.
                        velocityAdjustedForCorners = (Vector3.One - localNormal) * PersonalDown == PersonalDown;
                    }

                    // move every ray along with the body
                    for (int j = 0; j < bodyPointCount; j++)
                    {
                        // Rays sit in the collision region's local frame, so they advance by the
                        // same step as the body for the next intersection test.
                        rays[j].Position = rays[j].Position + stepMovement;
                    }
                    // Velocity loses its component along the blocked axis; landing, for instance,
                    // zeroes the fall speed.
                    playerVelocity *= localNormal;
                    unitMmovement = unitMmovement * localNormal;
                    // If every axis is blocked the direction stays zero and the loop ends below.
                    if (unitMmovement != Vector3.Zero)
                        unitMmovement = Vector3.Normalize(unitMmovement);

                    // update rays to new directions...
                    for (int j = 0; j < bodyPointCount; j++)
                    {
                        rays[j].Direction = unitMmovement;
                    }

                    // Example under world down: moving (0.4, -0.3, 0), length 0.5, with the floor
                    // 0.2 along the path, the step is (0.8,-0.6,0) times 0.199, about
                    // (0.159,-0.119,0); the mask is (1,0,1), so about (0.241,0,0) remains and the
                    // sweep goes on along +X.
                    localMovement = localMovement - stepMovement;
                    localMovement = localMovement * localNormal;
                    distence = localMovement.Length();
                    if (distence <= 0.001f)
                        break;
                    if (unitMmovement == Vector3.Zero)
                        break;
                }

                // Friction while in contact along gravity: with dt 0.02 velocity is scaled by
                // 0.93. Skipped on a grav pad.
                if (velocityAdjustedForCorners && !gravPadActivated)
                {
                    playerVelocity *= (1f - 3.5f * dt);
                }
			}

            // Recomputed at the final position so FootVoxel, OnNeighbor and the body voxels
            // describe where the player ended up.
            CalculateBodyPositions(pDown);

            if (localVelocity != playerVelocity)
            {
                CheckForFallDamage(localVelocity);
            }

            // On a pad the hum is started every frame and the timer reset to one second.
            if (gravPadActivated)
            {
                gravPadHumTime = 1f;
                AudioManager.PlaySound(SoundType.GravPadHum);
            }
            else
            {
                gravPadHumTime -= dt;
                // True only on the frame the timer crosses zero, so the stop is issued once: 0.01
                // left with dt 0.02 gives -0.01 now and 0.01 before.
                if (gravPadHumTime < 0f && (gravPadHumTime + dt) > 0f)
                {
                    AudioManager.StopSound(SoundType.GravPadHum);
                }

                // Subtracting the gravity mask from all ones keeps only the two axes across
                // gravity, so falling does not count as walking: with world down, a move of (0.03,
                // -0.5, 0.04) measures 0.05.
                double distance = Math.Sqrt(((axisScale - (pDown * pDown)) * (prevPos - position)).LengthSquared());

                MoveDistance = distance;
                // Any frame moving more than 0.005 across gravity calls PlayFootStepSound.
                if (distance > 0.005)
                {
                    PlayFootStepSound(FootVoxel);
                }
            }

            // Clears the input movement so it applies for one frame only.
            frameMovement = Vector3.Zero;
            return;
        }

        /// <summary>
        /// Collect the solid voxels around the player and set up the rays for the calculation of movement and collisions
        /// </summary>
        /// <param name="localMovement">Movement for this frame</param>
        /// <param name="unitMmovement">Normalized direction of movement</param>
        private void BuildCollisionBoxes(Vector3 localMovement, Vector3 unitMmovement)
        {
            // Clamping each axis to ±5 bounds how far past the body the voxel scan reaches.
            localMovement.X = Math.Max(-5, Math.Min(5, localMovement.X));
            localMovement.Y = Math.Max(-5, Math.Min(5, localMovement.Y));
            localMovement.Z = Math.Max(-5, Math.Min(5, localMovement.Z));

            // find the bounding box intersection list, and minimum x,y,z coors
            int leftX = int.MaxValue;
            int rightX = int.MinValue;
            int bottomY = int.MaxValue;
            int topY = int.MinValue;
            int nearZ = int.MaxValue;
            int farZ = int.MinValue;

            // Inflation of 0.3 on the two axes across gravity and none along it, so tracing each
            // body point as a ray acts like sweeping a column 0.6 wide.
            Vector3 projMovementAdjustment = new Vector3(PLAYER_BODY_OFFSET, PLAYER_BODY_OFFSET, PLAYER_BODY_OFFSET);
            projMovementAdjustment *= Vector3.One - PersonalDown * PersonalDown;

            Vector3i projMovementCheck;
            projMovementCheck = new Vector3i();

            int i;
            for (i = 0; i < bodyPointCount; i++)
            {
                // The region covers each body point's current voxel and the voxel it would reach
                // after the clamped movement.
                leftX = Math.Min(bodyVoxels[i].X, leftX);
                rightX = Math.Max(bodyVoxels[i].X, rightX);
                bottomY = Math.Min(bodyVoxels[i].Y, bottomY);
                topY = Math.Max(bodyVoxels[i].Y, topY);
                nearZ = Math.Min(bodyVoxels[i].Z, nearZ);
                farZ = Math.Max(bodyVoxels[i].Z, farZ);

                //include the voxel each body point would reach after this movement
                projMovementCheck.X = (int)(bodyPoints[i].X + localMovement.X);
                projMovementCheck.Y = (int)(bodyPoints[i].Y + localMovement.Y);
                projMovementCheck.Z = (int)(bodyPoints[i].Z + localMovement.Z);

                leftX = Math.Min(projMovementCheck.X, leftX);
                rightX = Math.Max(projMovementCheck.X, rightX);
                bottomY = Math.Min(projMovementCheck.Y, bottomY);
                topY = Math.Max(projMovementCheck.Y, topY);
                nearZ = Math.Min(projMovementCheck.Z, nearZ);
                farZ = Math.Max(projMovementCheck.Z, farZ);
            }

            // One voxel margin for boxes to check
            leftX -= 1;
            rightX += 1;
            bottomY = Math.Max(0, bottomY - 1);
            topY = Math.Min(127, topY + 1);
            nearZ -= 1;
            farZ += 1;

            //find the bounding boxes of all "non-walkable" voxels within those bounds
            //(clear the previous first)
            boxCount = 0;
            int y;
            int z;
            int x;
            BoundingBox[] tempArr;

            for (y = bottomY; y <= topY; y++)
            {
                for (z = nearZ; z <= farZ; z++)
                {
                    for (x = leftX; x <= rightX; x++)
                    {
                        // Walkable is indexed by voxel type number; every voxel that is not
                        // walkable becomes a box.
                        if (!VET_TerrainSystem._voxelCodex.Walkable[(int)World.VoxelAt(x, y, z)])
                        {
                            // Grows by ten entries when full, copying existing boxes; the larger
                            // array is kept for later frames.
                            if (boxCount == collisionBoxes.Length)
                            {
                                tempArr = new BoundingBox[boxCount + 10];
                                Array.Copy(collisionBoxes, tempArr, collisionBoxes.Length);
                                collisionBoxes = tempArr;
                            }
                            //apply an expanded/contracted width and height to the bouding box check...
                            collisionBoxes[boxCount].Min.X = x - leftX - projMovementAdjustment.X;
                            collisionBoxes[boxCount].Min.Y = y - bottomY - projMovementAdjustment.Y;
                            collisionBoxes[boxCount].Min.Z = z - nearZ - projMovementAdjustment.Z;
                            collisionBoxes[boxCount].Max.X = collisionBoxes[boxCount].Min.X + 2f * projMovementAdjustment.X + 1f;
                            collisionBoxes[boxCount].Max.Y = collisionBoxes[boxCount].Min.Y + 2f * projMovementAdjustment.Y + 1f;
                            collisionBoxes[boxCount].Max.Z = collisionBoxes[boxCount].Min.Z + 2f * projMovementAdjustment.Z + 1f;
                            boxCount++;
                        }
                    }
                }
            }

            //compute local coordinates/rays for intersection calculation...
            Vector3d vctrFrom;
            // Same region origin as the boxes, so rays and boxes share one local frame with small
            // float values.
            vctrFrom.X = leftX;
            vctrFrom.Y = bottomY;
            vctrFrom.Z = nearZ;
            for (int rayCounter = 0; rayCounter < bodyPointCount; rayCounter++)
            {
                rays[rayCounter].Position = (bodyPoints[rayCounter] - vctrFrom).asVector3();
                rays[rayCounter].Direction = unitMmovement;
            }
        }

        /// <summary>
        /// For each counted ray, finds the nearest box it enters at a positive distance; a hit at
        /// exactly zero is ignored. Returns the ray with the smallest distance, the lower index
        /// winning ties; when nothing is hit closestDistance is 9999 and ray 0 is returned.
        /// Directions are unit length, so distances are in world units.
        /// </summary>
        private int FindClosestIntersection(out float closestDistance)
        {
            for (int i = 0; i < bodyPointCount; i++)
            {
                rayDistances[i] = 9999f;
                rayBoxes[i] = -1;
                for (int j = 0; j < boxCount; j++)
                {
                    var result = collisionBoxes[j].Intersects(rays[i]);
                    if (result != null && result.Value > 0 && result.Value < rayDistances[i])
                    {
                        rayDistances[i] = result.Value;
                        rayBoxes[i] = j;
                    }
                }
            }

            int returnRay = 0;
            closestDistance = rayDistances[0];
            for (int i = 1; i < bodyPointCount; i++)
            {
                if (rayDistances[i] < closestDistance)
                {
                    returnRay = i;
                    closestDistance = rayDistances[i];
                }
            }
            return returnRay;
        }
        
        /// <summary>
        /// Decides which face the ray hit and returns all ones with that axis set to zero. Only
        /// axes the direction moves along are considered; for each, the squared distance from the
        /// hit point to the box's min and max planes is compared and the smallest wins, earlier
        /// axes keeping ties. Example: hit (1.0, 2.0, 0.5), box Min (0.7,1,0.7), Max (2.3,2,2.3),
        /// direction (0.8,-0.6,0): X gives 0.09, Y gives 0 at the max plane, Z is skipped, so the
        /// result is (1,0,1).
        /// </summary>
        private Vector3 GetCollisionAxisMask(int rayIndex, Vector3 movement, Vector3 direction)
        {
            Vector3 temp = Vector3.One;
            Vector3 hitPoint = rays[rayIndex].Position + movement;
            Vector3 toMin = hitPoint - collisionBoxes[rayBoxes[rayIndex]].Min;
            Vector3 toMax = hitPoint - collisionBoxes[rayBoxes[rayIndex]].Max;
            toMin *= toMin;
            toMax *= toMax;
            float nearest = 9999;
            int index = 0;
            if (direction.X != 0)
            {
                if (toMin.X < nearest)
                {
                    nearest = toMin.X;
                    index = 0;
                }
                if (toMax.X < nearest)
                {
                    nearest = toMax.X;
                    index = 0;
                }
            }
            if (direction.Y != 0)
            {
                if (toMin.Y < nearest)
                {
                    nearest = toMin.Y;
                    index = 1;
                }
                if (toMax.Y < nearest)
                {
                    nearest = toMax.Y;
                    index = 1;
                }
            }
            if (direction.Z != 0)
            {
                if (toMin.Z < nearest)
                {
                    nearest = toMin.Z;
                    index = 2;
                }
                if (toMax.Z < nearest)
                {
                    nearest = toMax.Z;
                    index = 2;
                }
            }
            if (index == 0)
            {
                temp.X = 0;
            }
            else if (index == 1)
            {
                temp.Y = 0;
            }
            else
            {
                temp.Z = 0;
            }
            return temp;
        }

        /// <summary>
        /// Only queues the shift; it is applied, or refused, in the next HandleInput, and a second
        /// call before then replaces the first.
        /// </summary>
        public void ApplyGravity(GravityShift gravityShift)
        {
            pendingGravityShift = gravityShift;
        }

        /// <summary>
        /// Picks which local axis to turn gravity about from where the camera faces. The look
        /// direction is PersonalForward turned by the yaw about PersonalDown; its angles to the
        /// four directions across gravity decide whether it points mostly along the forward or the
        /// right axis. Up and Down tilt about the axis across the look and Left and Right about the
        /// axis along it, with the sign taken from which half the look points into.
        /// </summary>
        private void ApplyGravity(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
            if (pendingGravityShift == GravityShift.None)  return;

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Quaternion rotation = Quaternion.CreateFromAxisAngle(PersonalDown, -Camera.RightLeftRotation);
            Vector3 lookDirection = Vector3.Transform(PersonalForward, rotation);
            lookDirection.Normalize();
            // Dot products of unit vectors, so Acos gives angles in radians between 0 and π.
            double angleToLeft = Math.Acos(Vector3.Dot(lookDirection, Vector3.Negate(PersonalRight)));
            double angleToRight = Math.Acos(Vector3.Dot(lookDirection, (PersonalRight)));
            double angleToBack = Math.Acos(Vector3.Dot(lookDirection, Vector3.Negate(PersonalForward)));
            double angleToForward = Math.Acos(Vector3.Dot(lookDirection, (PersonalForward)));
            double forwardAxisAngle = (angleToForward < angleToBack) ? angleToForward : angleToBack;
            double rightAxisAngle = (angleToRight < angleToLeft) ? angleToRight : angleToLeft;
            string pitchAxis;
            string rollAxis;
            // Facing mostly along PersonalForward: pitch turns about PersonalRight and roll about
            // PersonalForward; otherwise the two swap.
            if (forwardAxisAngle < rightAxisAngle)
            {
                pitchAxis = "right";
                rollAxis = "forward";
            }
            else
            {
                pitchAxis = "forward";
                rollAxis = "right";
            }

            bool downPositive;
            bool upPositive;
            bool leftPositive;
            bool rightPositive;

            if (pendingGravityShift == GravityShift.Down)
            {
                if (forwardAxisAngle < rightAxisAngle)
                {
                    downPositive = (angleToForward < angleToBack);
                }
                else
                {
                    downPositive = (angleToLeft < angleToRight);
                }
                RotateGravity(pitchAxis, !downPositive);
            }
            else if (pendingGravityShift == GravityShift.Up)
            {
                if (forwardAxisAngle < rightAxisAngle)
                {
                    upPositive = (angleToForward < angleToBack);
                }
                else
                {
                    upPositive = (angleToLeft < angleToRight);
                }
                RotateGravity(pitchAxis, upPositive);
            }
            else if (pendingGravityShift == GravityShift.Left)
            {
                if (forwardAxisAngle < rightAxisAngle)
                {
                    leftPositive = (angleToForward < angleToBack);
                }
                else
                {
                    leftPositive = (angleToRight < angleToLeft);
                }
                RotateGravity(rollAxis, leftPositive);
            }
            else if (pendingGravityShift == GravityShift.Right)
            {
                if (forwardAxisAngle < rightAxisAngle)
                {
                    rightPositive = (angleToForward < angleToBack);
                }
                else
                {
                    rightPositive = (angleToRight < angleToLeft);
                }
                RotateGravity(rollAxis, !rightPositive);
            }
            else
            {
                // Any other shift value returns gravity to world down.
                ResetGravity(dt);
            }
            // The shift is cleared even if RotateGravity refused the turn.
            pendingGravityShift = GravityShift.None;
        }

        /// <summary>
        /// Turns PersonalDown and one other axis by 90 degrees about the named axis, rounding away
        /// float error, and keeps the axis itself. The turn goes ahead only if GravityUtility finds
        /// a block within 16 voxels along the new down and the camera has finished rotating; the
        /// player is then snapped to its voxel centre and the body checked there under the new
        /// down. If any counted body voxel is not walkable, position and body points are restored
        /// and the axes stay as they were.
        /// </summary>
        private void RotateGravity(string axis, bool positive)
        {
            int sign = positive ? 1 : -1;
            Vector3 newDown = Vector3.Zero;
            Vector3 newForward = Vector3.Zero;
            Vector3 newRight = Vector3.Zero;
            if (axis == "right")
            {
                newDown = Vector3.Transform(PersonalDown, Quaternion.CreateFromAxisAngle(PersonalRight, MathHelper.ToRadians((float)(90 * sign))));
                newDown = ExtraVectorMath.RoundVectorComponents(newDown);
                newForward = Vector3.Transform(PersonalForward, Quaternion.CreateFromAxisAngle(PersonalRight, MathHelper.ToRadians((float)(90 * sign))));
                newForward = ExtraVectorMath.RoundVectorComponents(newForward);
                newRight = PersonalRight;
                newRight = ExtraVectorMath.RoundVectorComponents(newRight);
            }
            else if (axis == "forward")
            {
                newDown = Vector3.Transform(PersonalDown, Quaternion.CreateFromAxisAngle(PersonalForward, MathHelper.ToRadians((float)(90 * sign))));
                newDown = ExtraVectorMath.RoundVectorComponents(newDown);
                newRight = Vector3.Transform(PersonalRight, Quaternion.CreateFromAxisAngle(PersonalForward, MathHelper.ToRadians((float)(90 * sign))));
                newRight = ExtraVectorMath.RoundVectorComponents(newRight);
                newForward = PersonalForward;
                newForward = ExtraVectorMath.RoundVectorComponents(newForward);
            }
            int range = 16;
            // range is passed by ref, so GravityUtility may change it; it is not read afterwards.
            VoxelType voxelType = GravityUtility.findBlockWithinRange(new Vector3i(position), new Vector3i(newDown), ref range);
            if (voxelType != VoxelType.None)
            {
                if (Camera.CameraDoneRotating())
                {
                    Vector3d startPosition = position;
                                     
					position.X = (int)position.X + 0.5;
					position.Y = (int)position.Y + 0.5;
					position.Z = (int)position.Z + 0.5;

                    // Body points are tried with the new down before anything is committed.
                    CalculateBodyPositions(new Vector3d(newDown));

                    //validate the new position
                    if (CheckCanOccupy(bodyVoxelTypes, bodyPointCount))
                    {
                        // Committing clears all motion, so the player starts the new orientation
                        // at rest.
                        playerVelocity = Vector3.Zero;
                        frameMovement = Vector3.Zero;
                        PersonalDown = newDown;
                        PersonalRight = newRight;
                        PersonalForward = newForward;
                        return;
                    }
                    // Refused: back to the unsnapped position and the body under the old down.
                    position = startPosition;
                    CalculateBodyPositions(new Vector3d(PersonalDown));
                }
            }
        }

        /// <summary>
        /// Returns gravity to world down, trying three spots in turn: the current voxel centre, one
        /// voxel lower, then one voxel higher than the centre. If none is free of non-walkable
        /// voxels nothing changes. On success the old speed becomes a factor on the velocity
        /// GravityUtility gives from rest, and the last frame movement's length is redirected
        /// straight down. Camera pitch is reset.
        /// </summary>
        private void ResetGravity(float dt)
        {
            if (PersonalDown == Vector3.Down) return;

            Vector3 newDown = Vector3.Down;
            Vector3 newForward = Vector3.Forward;
            Vector3 newRight = Vector3.Right;

			Vector3d startPos = position;

			// Casting to int drops the fraction, so 3.7 becomes 3.5.
			position.X = (int)position.X + 0.5;
			position.Y = (int)position.Y + 0.5;
			position.Z = (int)position.Z + 0.5;

            CalculateBodyPositions(new Vector3d(newDown));

            if (!CheckCanOccupy(bodyVoxelTypes, bodyPointCount))
            {
                // One voxel further along the new down, world Y minus one.
                position = position + new Vector3d(newDown);
                CalculateBodyPositions(new Vector3d(newDown));
                if (!CheckCanOccupy(bodyVoxelTypes, bodyPointCount))
                {
                    position = startPos;

					position.X = (int)position.X + 0.5;
					position.Y = (int)position.Y + 0.5;
					position.Z = (int)position.Z + 0.5;

                    // From the snapped centre one voxel up, against the new down.
                    position = position + new Vector3d(Vector3.Negate(newDown));
                    CalculateBodyPositions(new Vector3d(newDown));
                    if (!CheckCanOccupy(bodyVoxelTypes, bodyPointCount))
                    {
                        position = startPos;
                        // No spot fits: original position and body points under the current down.
                        CalculateBodyPositions(new Vector3d(PersonalDown));
                        return;
                    }
                }
            }
            // Speed and movement lengths are saved before both are zeroed.
            float tempMag = playerVelocity.Length();
            playerVelocity = Vector3.Zero;

            float vectorDistance = frameMovement.Length();
            frameMovement = Vector3.Zero;

            PersonalDown = newDown;
            PersonalRight = newRight;
            PersonalForward = newForward;
            Camera.UpDownRotation = 0f;

            // Gravity is applied to a zero velocity with the new axes, then scaled by the saved
            // speed.
            playerVelocity = ApplyGravity(playerVelocity, dt);
            playerVelocity *= tempMag;

            // The old movement length now points straight down, with the new velocity added on.
            frameMovement = PersonalDown * vectorDistance;
            frameMovement += playerVelocity;
        }

        /// <summary>
        /// Each call with non-zero delta adds speed times delta against gravity, so speed 4 and
        /// delta 0.5 under world down add (0,2,0); a delta of zero clears the thrust. The total is
        /// applied in HandleMovementInput.
        /// </summary>
        public void AdjustJetpackThrust(float speed, float delta)
        {
            if (delta != 0f)
            {
                jetpackThrust += PersonalDown * (-speed * delta);
            }
            else
            {
                jetpackThrust = Vector3.Zero;
            }
        }

        /// <summary>
        /// Builds this frame's movement from keys and the left stick, handles jumping, and feeds
        /// jetpack thrust into velocity. It relies on FootVoxel and OnNeighbor from the
        /// CalculateBodyPositions call HandleInput makes just before.
        /// </summary>
        protected void HandleMovementInput(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            //on the finish block, return to normal gravity
            if (FootVoxel == VoxelType.Finish && PersonalDown != Vector3.Down)
            {
                // Standing on Finish with turned gravity: gravity is reset with zero dt and the
                // rest of the input is skipped for this frame.
                ResetGravity(0f);
                return;
            }

            //allow jumping if standing on something, OR moving along our head/foot axis...
            if (OnNeighbor || !VET_TerrainSystem._voxelCodex.Walkable[(int)FootVoxel])
            {
                // Jumping is allowed only when standing on something: the foot voxel is not
                // walkable or an overhung neighbour supports the player.
                if (input.IsJump(playerIndex))
                {
                    // Takes the position's coordinate along the gravity axis and measures how far
                    // its fraction is from 0.5: Y 5.5 gives 0 and Y 5.3 gives 0.2, so only a body
                    // centred along gravity within 0.001 may jump.
                    float dotPos = Math.Abs(Vector3.Dot(Position, PersonalDown));
                    float modDotPos = Math.Abs(dotPos - (int)dotPos - 0.5f);

                    //but only if body is centered enough to do so
                    if (modDotPos < 0.001f)
                    {
                        //apply a jump force
                        CheckForFallDamage(playerVelocity);

                        // Sets, rather than adds, 8 units per second against gravity.
                        playerVelocity = PersonalDown * -8f;

                        // The delegate is copied to a local before the null check and the call.
                        Action temp = JumpHandler;
                        if (temp != null) temp();
                    }
                }
            }

            if (input == null) return;

            float speed = 0f;
            if (input.IsNewButtonPress(Buttons.LeftThumbstickDown, playerIndex))
            {
                speed = 1f;
            }
            else
            {
                speed = 5;
            }
            if (input.IsNewKeyPress(Keys.LeftShift, playerIndex))
            {
                speed = 1f;
            }
            else
            {
                speed = 5;
            }
            // With thrust active the walk speed is 10 whatever the keys.
            if (jetpackThrust != Vector3.Zero)
            {
                speed = 10f;
            }
            // Movement is built along the personal axes; UpdatePosition then turns it by the
            // camera yaw about PersonalDown.
            frameMovement = Vector3.Zero;
            float step = speed * dt;
            if (input.IsMoveForward(playerIndex))
            {
                frameMovement += PersonalForward * step;
            }
            if (input.IsMoveBack(playerIndex))
            {
                frameMovement += Vector3.Negate(PersonalForward) * step;
            }
            if (input.IsStrafeLeft(playerIndex))
            {
                frameMovement += Vector3.Negate(PersonalRight) * step;
            }
            if (input.IsStrafeRight(playerIndex))
            {
                frameMovement += PersonalRight * step;
            }
            // Per-axis dead zone of 0.07; stick input adds to any key input.
            Vector2 leftThumbStickPos = input.GetLeftThumbStickPos(playerIndex);
            if (Math.Abs(leftThumbStickPos.X) > 0.07f)
            {
                frameMovement += PersonalRight * step * leftThumbStickPos.X;
            }
            if (Math.Abs(leftThumbStickPos.Y) > 0.07f)
            {
                frameMovement += PersonalForward * step * leftThumbStickPos.Y;
            }
            // Thrust is added to velocity, then speed is capped at 32/9, about 3.56, when there is
            // walking input and at 32/3, about 10.67, otherwise; velocity below the cap keeps its
            // length.
            if (jetpackThrust != Vector3.Zero)
            {
                playerVelocity += jetpackThrust;
                float length = playerVelocity.Length();
                if (playerVelocity != Vector3.Zero)
                {
                    playerVelocity.Normalize();
                }
                playerVelocity *= Math.Min(length, 32f / ((frameMovement != Vector3.Zero) ? 9 : 3));
            }
        }

        /// <summary>
        /// Updates camera yaw and pitch from the right stick, rotate keys and mouse, and eases
        /// LeftRightLerp and UpDownLerp toward the input. Yaw is unbounded; pitch is clamped to
        /// ±1.55 radians, just short of straight up or down. input must not be null; HandleInput
        /// checks that before calling.
        /// </summary>
        protected void HandleAimInput(InputState input, PlayerIndex playerIndex, GameTime gameTime)
        {
            int invert = InvertY ? -1 : 1;

            Vector2 rightThumbStickPos = input.GetRightThumbStickPos(playerIndex);
            // Each call moves 20% of the way toward a quarter of the stick value.
            LeftRightLerp = MathHelper.Lerp(LeftRightLerp, rightThumbStickPos.X / 4f, 0.2f);
            UpDownLerp = MathHelper.Lerp(UpDownLerp, -rightThumbStickPos.Y / 4f * invert, 0.2f);

            float mouseX = 0f;
            float mouseY = 0f;

            // Mouse movement is read only when the right stick is exactly centred, so the stick
            // takes precedence over the mouse.
            if (rightThumbStickPos == Vector2.Zero)
            {
                Vector2 mouseChange = input.GetMouseChange();
                mouseX = mouseChange.X;
                mouseY = mouseChange.Y;

                // Mouse deltas are divided by 1280 and 720 before easing.
                LeftRightLerp = MathHelper.Lerp(LeftRightLerp, mouseX / 1280f, 0.2f);
                UpDownLerp = MathHelper.Lerp(UpDownLerp, mouseY / 720f * invert, 0.2f);
            }

            // The stick turns at 2 radians per second at full tilt, times sensitivity.
            Camera.RightLeftRotation -= rightThumbStickPos.X * 2f * (float)gameTime.ElapsedGameTime.TotalSeconds * sensitivity;
            float upDown = Camera.UpDownRotation + rightThumbStickPos.Y * 2f * (float)gameTime.ElapsedGameTime.TotalSeconds * invert * sensitivity;
            Camera.UpDownRotation = MathHelper.Clamp(upDown, -1.55f, 1.55f);
            float maxLerp = 0.01f;
            // Clamped to ±0.01 after both easing steps.
            LeftRightLerp = MathHelper.Clamp(LeftRightLerp, -maxLerp, maxLerp);
            UpDownLerp = MathHelper.Clamp(UpDownLerp, -maxLerp, maxLerp);
            // Rotate keys turn at 0.5 radians per second, not scaled by sensitivity.
            if (input.IsRotateLeft(playerIndex))
            {
                Camera.RightLeftRotation += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;
            }
            if (input.IsRotateRight(playerIndex))
            {
                Camera.RightLeftRotation -= (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;
            }
            float upDownRotation = Camera.UpDownRotation;
            if (input.IsRotateUp(playerIndex))
            {
                upDownRotation = Camera.UpDownRotation + (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;
            }
            if (input.IsRotateDown(playerIndex))
            {
                upDownRotation = Camera.UpDownRotation - (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f;
            }
            Camera.UpDownRotation = MathHelper.Clamp(upDownRotation, -1.55f, 1.55f);
            if (mouseX != 0)
            {
                // Mouse rotation is per frame, not per second: a 100-pixel move at sensitivity 1
                // turns 0.2 × 2 = 0.4 radians.
                Camera.RightLeftRotation -= 0.2f * (mouseX / 50) * sensitivity;
            }
            if (mouseY != 0)
            {
                // InvertY flips the sign of the mouse pitch here, as the multiplier does for the
                // stick.
                if (InvertY)
                    Camera.UpDownRotation = MathHelper.Clamp(Camera.UpDownRotation + 0.2f * (mouseY / 50) * sensitivity, -1.55f, 1.55f);
                else
                    Camera.UpDownRotation = MathHelper.Clamp(Camera.UpDownRotation - 0.2f * (mouseY / 50) * sensitivity, -1.55f, 1.55f);
            }
        }

        /// <summary>
        /// Same as the overload below, with the anti-gravity flag discarded.
        /// </summary>
        protected Vector3 ApplyGravity(Vector3 velocity, float adjust)
        {
            bool tempBool = false;
            return GravityUtility.ApplyGravity(position, velocity, PersonalDown, adjust, out tempBool);
        }

        //apply gravity to the indicated velocity and report whether the player is inside an anti-gravity field
        protected Vector3 ApplyGravity(Vector3 velocity, float adjust, out bool inAntiGrav)
        {
            // GravityUtility reads the current position and PersonalDown along with the velocity
            // and time step.
            return GravityUtility.ApplyGravity(position, velocity, PersonalDown, adjust, out inAntiGrav);
        }

        #region Body Placements
        //for each part of our body (along "personalDown"), find the voxel location of those points
        //in the world
        public void CalculateBodyPositions(Vector3d pDown)
        {
            // Recomputes the body points, their voxels and types, FootVoxel, feetVoxel and
            // OnNeighbor from position and the given down. The count starts at 2 and becomes 3
            // only when point 2 falls in a different voxel from point 1. Under world down at Y
            // 10.5, points 0, 1 and 2 lie at 9.00001, 10.9 and 10.00001, so points 1 and 2 share
            // voxel 10, two points count, and FootVoxel is voxel Y 8 below point 0. At Y 10.2
            // points 1 and 2 split, three count, and FootVoxel is point 0's own voxel, Y 8.
            bodyPointCount = 2;
			bodyPoints[0] = position + pDown * BodyLowerOffset;
            bodyPoints[1] = position + pDown * BodyUpperOffset;
            Vector3d pointAtFeet = position + pDown * FeetOffset;
            bodyPoints[2] = bodyPoints[0] - pDown;    //one unit above the first point

            // Point 3's type is stored but it is never counted by bodyPointCount.
            bodyPoints[3] = bodyPoints[0] + pDown * ReachOffset;

            //convert the locations of these four points into voxel coordinates
            bodyVoxels[0].Set(bodyPoints[0]);
            bodyVoxels[1].Set(bodyPoints[1]);
            bodyVoxels[2].Set(bodyPoints[2]);
            bodyVoxels[3].Set(bodyPoints[3]);

            bodyVoxelTypes[0] = (VoxelType)World.VoxelAt(bodyVoxels[0]);
            bodyVoxelTypes[1] = (VoxelType)World.VoxelAt(bodyVoxels[1]);
            if (bodyVoxels[1] != bodyVoxels[2])
            {
                bodyPointCount++;
                bodyVoxelTypes[2] = (VoxelType)World.VoxelAt(bodyVoxels[2]);
                FootVoxel = bodyVoxelTypes[0];
            }
            else
            {
                Vector3i forwardsOne = new Vector3i(bodyPoints[0] + pDown);
                FootVoxel = (VoxelType)World.VoxelAt(forwardsOne);
            }

            feetVoxel = (VoxelType)World.VoxelAt(new Vector3i(pointAtFeet));
            bodyVoxelTypes[3] = (VoxelType)World.VoxelAt(bodyVoxels[3]);

            // Reset on each call, so the overhang support lasts only while the conditions below
            // hold.
            OnNeighbor = false;
            //nothing directly underfoot, check whether we are standing on the edge of a neighbouring block
            if (FootVoxel == VoxelType.None)
            {
                //only when not moving along the gravity axis
                float downSpeed = Vector3.Dot(playerVelocity, PersonalDown);
                // Only checked when velocity has exactly no component along gravity, so while
                // falling or jumping the player is never treated as supported.
                if (downSpeed == 0)
                {
                    VoxelType neighborVoxel = VoxelType.None;
                    // One step in the gravity direction, used to look at the voxel below each
                    // neighbour.
                    Vector3i toNegativeVector = new Vector3i(PersonalDown);

                    int whichNextAndAdjacent = 0;

                    //the approach to the surface will either be negative/positive to X
                    //or negative/positive to Z
                    double XAnchor = bodyPoints[0].X - bodyVoxels[0].X;
                    // Fractions of the lowest body point within its voxel on each axis; the two
                    // axes across gravity are tested against 0.3 and 0.7.
                    double YAnchor = bodyPoints[0].Y - bodyVoxels[0].Y;
                    double ZAnchor = bodyPoints[0].Z - bodyVoxels[0].Z;
                    // Each branch checks the two axes across gravity; for each, a fraction of at
                    // most 0.3 adds a step to the lower neighbour and one of at least 0.7 a step
                    // to the upper one, giving zero, one or two offsets.
                    if (toNegativeVector.X != 0)
                    {
                        if (YAnchor <= DistToNegativeMin)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitNegY;
                        }
                        else if (YAnchor >= 0.7)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitPosY;
                        }

                        if (ZAnchor <= DistToNegativeMin)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitNegZ;
                        }
                        else if (ZAnchor >= 0.7)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitPosZ;
                        }
                    }
                    else if (toNegativeVector.Y != 0)
                    {
                        if (XAnchor <= DistToNegativeMin)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitNegX;
                        }
                        else if (XAnchor >= 0.7)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitPosX;
                        }

                        if (ZAnchor <= DistToNegativeMin)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitNegZ;
                        }
                        else if (ZAnchor >= 0.7)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitPosZ;
                        }
                    }
                    else if (toNegativeVector.Z != 0)
                    {
                        if (XAnchor <= DistToNegativeMin)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitNegX;
                        }
                        else if (XAnchor >= 0.7)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitPosX;
                        }

                        if (YAnchor <= DistToNegativeMin)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitNegY;
                        }
                        else if (YAnchor >= 0.7)
                        {
                            edgeOffsets[whichNextAndAdjacent++] = unitPosY;
                        }
                    }

                    if (whichNextAndAdjacent > 0)
                    {
                        // Example under world down: fractions 0.2 on X and 0.5 on Z give one
                        // offset (-1,0,0), so the voxel one lower in X and one step along gravity
                        // is checked.
                        neighborVoxel = (VoxelType)World.VoxelAt(bodyVoxels[0] + edgeOffsets[0] + toNegativeVector);
                    }
                    // With two offsets, a walkable first neighbour leads to the second, and a
                    // walkable second to the voxel diagonal between them.
                    if (VET_TerrainSystem._voxelCodex.Walkable[(int)neighborVoxel] && whichNextAndAdjacent == 2)
                    {
                        neighborVoxel = (VoxelType)World.VoxelAt(bodyVoxels[0] + edgeOffsets[1] + toNegativeVector);
                        if (VET_TerrainSystem._voxelCodex.Walkable[(int)neighborVoxel])
                        {
                            neighborVoxel = (VoxelType)World.VoxelAt(bodyVoxels[0] + edgeOffsets[0] + edgeOffsets[1] + toNegativeVector);
                        }
                    }

                    // A non-walkable neighbour supports the player and becomes FootVoxel for
                    // jumping and footsteps.
                    if (!VET_TerrainSystem._voxelCodex.Walkable[(int)neighborVoxel])
                    {
                        OnNeighbor = true;
                        FootVoxel = neighborVoxel;
                    }
                }
            }
        }

        #endregion Body Positions

        /// <summary>
        /// Builds a box around the avatar in world space. The position is split into its whole
        /// voxel and fractional part, two opposite corners are built from the fraction along the
        /// personal axes, 0.401 and 1.499 units along gravity and 0.3 across, and the box is
        /// shifted back by the whole voxel at the end. vctrAvatarMax holds the component-wise
        /// minimum corner and vctrAvatarMin the maximum. With tight false each bound is rounded to
        /// the nearest whole number and pushed out by one more voxel.
        /// </summary>
        public BoundingBox AvatarBounds(bool tight)
        {
            Vector3i vctrAvatarSimple = new Vector3i(position);
            
            // The exact position of our avatar models "feet"
            var feetPosition = new Vector3(
                    (float)(position.X - vctrAvatarSimple.X),
                    (float)(position.Y - vctrAvatarSimple.Y),
                    (float)(position.Z - vctrAvatarSimple.Z)
                );

            var vctrAvatarPosition = vctrAvatarSimple.asVector3();

            Vector3 vctrAvatarFloat =
                feetPosition - AvatarFootOffset * PersonalDown - PLAYER_BODY_OFFSET * PersonalForward - PLAYER_BODY_OFFSET * PersonalRight;

            //recalculated head point...
            Vector3 vctrAvatarFloat2 =
                feetPosition + AvatarHeadOffset * PersonalDown + PLAYER_BODY_OFFSET * PersonalForward + PLAYER_BODY_OFFSET * PersonalRight;

            Vector3 vctrAvatarMax = Vector3.Min(vctrAvatarFloat, vctrAvatarFloat2);
            Vector3 vctrAvatarMin = Vector3.Max(vctrAvatarFloat, vctrAvatarFloat2);

            if (!tight)
            {
                // Example: a low bound of 0.2 becomes (int)0.7 − 1 = −1 and a high bound of 1.9
                // becomes (int)2.4 + 1 = 3.
                vctrAvatarMax.X = (int)(vctrAvatarMax.X + 0.5f) - 1f;
                vctrAvatarMax.Y = (int)(vctrAvatarMax.Y + 0.5f) - 1f;
                vctrAvatarMax.Z = (int)(vctrAvatarMax.Z + 0.5f) - 1f;
                vctrAvatarMin.X = (int)(vctrAvatarMin.X + 0.5f) + 1f;
                vctrAvatarMin.Y = (int)(vctrAvatarMin.Y + 0.5f) + 1f;
                vctrAvatarMin.Z = (int)(vctrAvatarMin.Z + 0.5f) + 1f;
            }

            return new BoundingBox(vctrAvatarMax + vctrAvatarPosition, vctrAvatarMin + vctrAvatarPosition);
        }

        /// <summary>
        /// Applies damage if fall was from a great distance
        /// </summary>
        /// <param name="velocity"></param>
        protected void CheckForFallDamage(Vector3 velocity)
        {
            // Only velocity with a component along gravity, toward the feet, is checked; upward or
            // sideways hits return at once.
            float velocityDotDown = Vector3.Dot(velocity, PersonalDown);

            if (velocityDotDown <= 0) return;

            // 256 is 16 squared, so harm starts above 16 units per second. At 24, 576 − 256 = 320,
            // and the handler receives 320 / 768 × 10, about 4.17.
            float damage = velocity.LengthSquared() - 256f;

            // A Bank foot voxel never does damage; such a landing, like any undamaging one faster
            // than 3 units per second, plays the soft fall sound.
            if (FootVoxel != VoxelType.Bank && damage > 0)
            {
                AudioManager.PlaySound(SoundType.HardFall);

                float temp = damage / 768f;

                Action<float> temp1 = FallDamageHandler;
                if (temp1 != null)  temp1(temp * 10f);
                // A damaging landing also stops the player completely.
                playerVelocity = Vector3.Zero;
            }
            else if (velocity.LengthSquared() > 9f)
            {
                AudioManager.PlaySound(SoundType.SoftFall);
            }
        }

        /// <summary>
        /// Maps the foot voxel type to one of five step sounds; None plays nothing and unlisted
        /// types use the basalt step.
        /// </summary>
        private void PlayFootStepSound(VoxelType voxelType)
        {
            if (voxelType == VoxelType.None)
                return;

            switch (voxelType)
            {
                case VoxelType.Rego:
                case VoxelType.Grav:
                case VoxelType.Mago:
                case VoxelType.Tin:
                case VoxelType.Bank:
                case VoxelType.PurplePlasma:
                case VoxelType.Start:
                    AudioManager.PlaySound(SoundType.RegoStep);
                    break;

                case VoxelType.BlueCrystal:
                case VoxelType.Talis:
                case VoxelType.RedCrystal:
                    AudioManager.PlaySound(SoundType.BasaltStep);
                    break;

                case VoxelType.Ice:
                    AudioManager.PlaySound(SoundType.IceStep);
                    break;

                case VoxelType.GreenCatalyst:
                case VoxelType.YellowCatalyst:
                case VoxelType.CapGamma:
                case VoxelType.CapAlpha:
                case VoxelType.CapLu:
                case VoxelType.PurpleCatalyst:
                case VoxelType.BlueCatalyst:
                case VoxelType.CapLambda:
                case VoxelType.CapPi:
                case VoxelType.Dark:
                case VoxelType.RecallRune:
                case VoxelType.PurpleYellowCrystal:
                    AudioManager.PlaySound(SoundType.CrystalStep);
                    break;

                case VoxelType.Limium:
                case VoxelType.RedishLimium:
                case VoxelType.BlueishLimium:
                case VoxelType.Scanite:
                    AudioManager.PlaySound(SoundType.MetalStep);
                    break;

                default:
                    AudioManager.PlaySound(SoundType.BasaltStep);
                    break;
            }
        }

        /// <summary>
        /// Check position is viable for player/ magnetism field
        /// </summary>
        /// <param name="vox">Voxel types at the body points</param>
        /// <param name="count">Number of body points to check</param>
        /// <returns></returns>
        public bool CheckCanOccupy(VoxelType[] vox, int count)
        {
            // True only if each of the first count types is walkable; a count of zero gives true.
            // Callers pass bodyPointCount, so body point 3 is never checked.
            for (int i = 0; i < count; i++)
            {
                if (!VET_TerrainSystem._voxelCodex.Walkable[(int)vox[i]])
                {
                    return false;
                }
            }
            return true;
        }

    }
}
