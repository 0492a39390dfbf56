/*
 * Implements a placeable door frame that turns the column of up to Size voxels in front of it,
 * along Direction, into a sliding door. Opening records that column in _doorVoxels, then Update
 * steps DoorUpdateInternal every 500 ms, sliding the stored voxels toward the frame and leaving
 * Door_Opening voxels behind. Closing replays them outward and uses CheckIsBlocked to push or hurt
 * the player in the way. Repeated interaction cycles Size up to MaxAbility and is broadcast, while
 * incoming messages are applied without resending. State is saved both as XML attributes and as a
 * binary pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prilerel;
using Prilerel.Primitive;
using Microsoft.Xna.Framework;
using static SpaceMiner.EffectVoxMap;
using SpaceMiner.Networking;
using SpaceMiner.Networking.NetMessages;
using SpaceMiner.Networking.NetMessages.WorldChange;
using ZalbeTo;
using Prilerel.Helpers;
using Prilerel.Audio;
using Microsoft.Xna.Framework.Audio;
using Prilerel.TerrainSystem;
using Prilerel.World;
using Prilerel.IO;
using Prilerel.Network;
using System.Xml.Linq;

namespace SpaceMiner.GameObjects.Items
{
    public class DoorFrame : VoxelTypeGear, IInteractive
    {
        /// <summary>
        /// True after a first interaction; a second interaction while it holds changes Size. Update
        /// clears it once _recentInteractTimer passes RECENT_INTERACT_TIME_MAX.
        /// </summary>
        public bool RecentInteract;
        /// <summary>
        /// Upper bound for Size; PlayerInteract wraps Size to 0 once it is exceeded.
        /// </summary>
        public int MaxAbility;

        public enum DoorState
        {
            Open,
            Opening,
            Closed,
            Closing,
        }

        /// <summary>
        /// Unit step from the frame to the first door cell; cell k of the door sits at Position +
        /// Direction * k.
        /// </summary>
        public Vector3 Direction = Vector3.Zero;
        /// <summary>
        /// Number of cells the door spans; 0 makes OperateDoor do nothing.
        /// </summary>
        public int Size = 1;
        /// <summary>
        /// Voxel types taken from the door column, nearest the frame first; they are written back
        /// in this order when the door closes.
        /// </summary>
        private List<VoxelType> _doorVoxels = new List<VoxelType>();
        private DoorState _doorState = DoorState.Closed;
        /// <summary>
        /// Scratch lists rebuilt on each animation step from _doorVoxels and closingIndex.
        /// </summary>
        protected List<VoxelType> _openingDoor = new List<VoxelType>();
        protected List<VoxelType> _closingDoor = new List<VoxelType>();
        /// <summary>
        /// _doorPadding is the count of spanned cells holding no stored voxel; _doorPadCount counts
        /// the idle closing steps already spent on them.
        /// </summary>
        protected int _doorPadding;
        protected int _doorPadCount;

        #region Door Class Private Fields
        /// <summary>
        /// Milliseconds since the last animation step; a step runs once this exceeds
        /// RECENT_INTERACT_TIME.
        /// </summary>
        private double _accumDoorTime = 500;
        private const int DOOR_TIME_2 = 2;
        private const int DOOR_TIME_5 = 5;
        private const int DOOR_TIME_10 = 10;
        private double _recentInteractTimer = 0;
        /// <summary>
        /// Used both as the 500 ms animation step length and as the preset that makes the first
        /// step run on the next Update.
        /// </summary>
        private const double RECENT_INTERACT_TIME = 500;
        /// <summary>
        /// Length of the interaction window and of the glow fade, in milliseconds.
        /// </summary>
        private const double RECENT_INTERACT_TIME_MAX = 10000;
        /// <summary>
        /// Static, so one cue, emitter and listener are shared by every door frame.
        /// </summary>
        private static AudioEmitter audioEmitter;
        private static AudioListener audioListener;
        private static Cue cue;
        /// <summary>
        /// Number of animation steps taken: it rises from 0 while opening and falls from
        /// _doorVoxels.Count while closing.
        /// </summary>
        private int closingIndex = 0;
        private bool _isBlocked = false;
        #endregion

        /// <summary>
        /// Constructor for A Door. IE enums no Longer needed -
        /// </summary>
        /// 
        /// <param name="name">Name of the door</param>
        /// <param name="level">level of the door - DONT NEED TO SET VoxelType</param>
        public DoorFrame(string name, int level) : base(name, VoxelType.DoorFrame)
        {
            Level = level;
            // Level 1 allows 2 cells, level 2 allows 5, and levels 3, 4 or any other value allow
            // 10.
            MaxAbility = getMaxVoxelAbility(level);
            Size = 0;

            // Only the first door constructed creates the shared audio objects; later doors reuse
            // them.
            if (cue == null)
                cue = AudioManager.GetCue(SoundType.DoorClose_RepairDrone);
            if (audioEmitter == null)
                audioEmitter = new AudioEmitter();
            if (audioListener == null)
                audioListener = new AudioListener();
            cue.Apply3D(audioListener, audioEmitter);
        }

        public DoorFrame()
        {
        }

        private int getMaxVoxelAbility(int level)
        {
            int dVa = DOOR_TIME_10;
            switch (level)
            {
                case 1:
                    dVa = DOOR_TIME_2;
                    break;
                case 2:
                    dVa = DOOR_TIME_5;
                    break;
                case 3:
                    dVa = DOOR_TIME_10;
                    break;
                case 4:
                    dVa = DOOR_TIME_10;
                    break;
            }
            return dVa;
        }

        /// <summary>
        /// Must be used on load
        /// </summary>
        public override void Initialize()
        {
            Scale = .4f;
            CanStack = true;
            HotbarItem = true;
            StackableRendering = true;
        }

        protected override BaseItem Clone()
        {
            return new DoorFrame(Name, Level);
        }

        /// <summary>
        /// Used to render the player held version of the Door Frame -- none yet, door thrown does not make sense.
        /// </summary>
        /// 
        public override BaseModel Model { get { return null; } }

        /// <summary>
        /// Method to clear the door without packing it into a gear.
        /// </summary>
        /// 
        public void ClearDoor(bool returnInventoryToThisPlayer)
            {
                // Only cells still holding Door_Opening or Door_Closing become air, so any
                // restored door voxels are left in place.
                for (int i = 0; i < Size; i++)
                {
                    Vector3i dynamicPos = Position + new Vector3i(Direction * (i + 1));
                    byte voxIn = World.WORLD.VoxelAt(dynamicPos.asVector3());
                    if (voxIn == (byte)VoxelType.Door_Opening || voxIn == (byte)VoxelType.Door_Closing)
                        World.WORLD.SetVoxel(SetVoxelCommand.AllocateCommand(dynamicPos, (byte)VoxelType.Air, null, false));
                }

                // Each stored voxel is turned back into an item by its type name and given to the
                // local player.
                if (returnInventoryToThisPlayer)
                {
                    for (int i = 0; i < _doorVoxels.Count; i++)
                        Player.PlayerOne.AddToInventory(ItemFactory.GetItem(ItemFactory.GetName(_doorVoxels[i])));
                }
                _doorVoxels.Clear();
            }

        public void OperateDoor(DoorOperateMsg msg)
        {
            // A request is applied only when it moves the door from a settled state, Closed to
            // Opening or Open to Closing. Mid-animation or repeated requests are ignored, and the
            // door is driven with broadcast off so the message is not sent back out.
            if ((msg.State == DoorState.Opening && _doorState == DoorState.Closed) ||
                (msg.State == DoorState.Closing && _doorState == DoorState.Open))
                OperateDoor(msg.Position, false);
        }

        
        /// <summary>
        /// Sets the stored voxels and a settled state directly without animating. Opening and
        /// Closing are rejected with a log entry.
        /// </summary>
        public void HardSetDoor(Vector3i pos, DoorState state, VoxelType[] voxelTypes)
        {
            switch (state)
            {
                case DoorState.Open:
                    _doorState = state;
                    _doorVoxels.Clear();
                    foreach (var v in voxelTypes)
                        _doorVoxels.Add(v);
                    return;
                case DoorState.Closed:
                    _doorState = state;
                    _doorVoxels.Clear();
                    foreach (var v in voxelTypes)
                        _doorVoxels.Add(v);
                    return;
                default:
                    Logger.Log("Asked to hardSet a Door to non-viable state.");
                    return;
            }
        }

        public void OperateDoor(Vector3i pos, bool broadcast)
        {
            bool ShouldBroadcast = true;
            Vector3i iniPos = pos;
            // A door sized to zero cells cannot open or close.
            if (Size == 0)
            {
                return;
            }

            switch (_doorState)
            {
                // Starts closing. closingIndex begins at the stored count and each step lowers it
                // by one until every voxel is back.
                case DoorState.Open:
                    GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Add(pos);
                    _accumDoorTime = RECENT_INTERACT_TIME;
                    _doorState = DoorState.Closing;
                    ShouldBroadcast = true;
                    // Presetting _accumDoorTime to 500 makes Update run the first step as soon as
                    // any time has passed.
                    closingIndex = _doorVoxels.Count;
                    break;
                case DoorState.Closed:
                    _doorVoxels.Clear();
                    int forLoopCounter = 0;
                    // Walks outward from the frame and records voxels until one cannot be taken. A
                    // Bounds voxel aborts the whole operation. Air, a model voxel, a voxel the
                    // codex forbids below level 4, or another DoorFrame at level 4 or higher only
                    // ends the column. For example, with Size 3 and stone, stone, air, two stones
                    // are recorded and pos ends on the air cell.
                    for (int i = 0; i < Size; i++)
                    {
                        pos = pos + new Vector3i(Direction);
                        byte vox = World.WORLD.VoxelAt(pos);
                        if (vox == (byte)VoxelType.Bounds)
                            return;
                        if (vox == (byte)VoxelType.Air 
                            || (Level < 4 && !VET_TerrainSystem._voxelCodex.CanDoorFrameSuck[vox])
                            || (Level >= 4 && vox == (byte)VoxelType.DoorFrame)
                            || VET_TerrainSystem._voxelCodex.IsModel[vox])
                            break;
                        _doorVoxels.Add((VoxelType)vox);
                        forLoopCounter++;
                    }
                    // If the first cell cannot be taken, nothing is recorded and the door stays
                    // closed.
                    if (forLoopCounter == 0)
                        return;
                    GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Add(pos);
                    _accumDoorTime = RECENT_INTERACT_TIME;
                    closingIndex = 0;
                    _doorState = DoorState.Opening;
                    _isBlocked = false;
                    ShouldBroadcast = true;
                    break;
            }

            // ShouldBroadcast is always true here, so the broadcast flag alone decides whether
            // DoorOperateMsg is sent with the resulting state and the frame's original position.
            if (broadcast)
            {
                if (ShouldBroadcast)
                {
                    var msg = DoorOperateMsg.PackMessage(_doorState, iniPos);
                    msg.Gamer_To = msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
                }
            }
        }


        /// <summary>
        /// Output the voxels in the collision detection away from the door frame by 1.
        /// </summary>
        /// <param name="tempPos">Position of the voxel open which a collision is testing.</param>
        protected void CheckIsBlocked(Vector3i tempPos)
        {
            // Tests the cell one step past tempPos, the cell the closing door is pushing into,
            // against the player's collision cells.
            _isBlocked = false;
            Vector3i directioni = new Vector3i(Direction);
            tempPos += new Vector3i(Direction);
            bool hit = false;
            bool onlyVoxelStuff = true;
            for (int i = 0; i < Player.PlayerOne.PlayerController.PositionCheck.Length; i++)
            {
                if (tempPos == Player.PlayerOne.PlayerController.PositionCheck[i])
                {
                    hit = true;
                    for (int j = 0; j < Player.PlayerOne.PlayerController.PositionCheck.Length; j++)
                    {
                        // Once the player overlaps, every player cell is tested one step further
                        // along Direction; any voxel other than air or a moving door voxel means
                        // the player cannot be pushed.
                        switch ((VoxelType)World.WORLD.VoxelAt(Player.PlayerOne.PlayerController.PositionCheck[j] + directioni))
                        {
                            case VoxelType.Air:
                                continue;
                            case VoxelType.Door_Closing:
                                continue;
                            case VoxelType.Door_Opening:
                                continue;
                            default:
                                // Something solid is in the doors way.
                                {
                                    _isBlocked = true;
                                    onlyVoxelStuff = false;
                                    break;
                                }
                        }
                    }                    
                }
                if (_isBlocked)
                    break;
            }

            // A pinned player takes 0.3 damage and the step timer resets, so the same cell is
            // tried again after 500 ms.
            if (_isBlocked)
            {
                AudioManager.PlaySound(SoundType.DoorBlocked);
                _accumDoorTime = 0;
                _isBlocked = true;
                Player.PlayerOne.TakeDamage(0.3f);
                AudioManager.PlaySound(SoundType.DoorSqeeshDeath);
            }
            else
            {
                // If the player overlaps but has room, they are moved one unit along Direction and
                // held without gravity for 1500 ms, and the door keeps closing.
                if (hit)
                {
                    if (onlyVoxelStuff)
                    {
                        // No other enitity than the player is blocking it from closing.
                        Player.PlayerOne.PlayerController.SetPosition(Player.PlayerOne.PlayerController.Position + Direction * 1f);
                        Player.PlayerOne.PlayerController.NoGravityMS = 1500;
                        _accumDoorTime = 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// Update the LERP of the door voxels.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // The timer stops counting just past 10000 ms, and from then on RecentInteract is
            // cleared every frame.
            if (_recentInteractTimer <= RECENT_INTERACT_TIME_MAX)
            {
                _recentInteractTimer += gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            else
            {
                RecentInteract = false;
            }

            // The shared cue is positioned at this door and heard from the local player's position
            // and view direction.
            if (_doorState == DoorState.Opening || _doorState == DoorState.Closing)
            {
                // Play Door SWs
                audioEmitter.Position = fPosition;
                audioEmitter.Up = Vector3.Up;
                audioListener.Position = Player.PlayerOne.PlayerController.Position;
                audioListener.Up = Vector3.Up;
                audioListener.Forward = Player.PlayerOne.Camera.LookVector;
                cue.Apply3D(audioListener, audioEmitter);

                switch (_doorState)
                {
                    case DoorState.Open:
                        break;
                    case DoorState.Opening:
                        // For example, Size 5 with 3 stored voxels gives a padding of 2.
                        _doorPadding = Size - _doorVoxels.Count;
                        _accumDoorTime += gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (!cue.IsPlaying)
                            cue.Play();
                        if (cue.IsPaused)
                            cue.Resume();
                        // Opening advances one step at a time, so a column of n voxels takes n + 1
                        // steps of over 500 ms each.
                        if (_accumDoorTime > RECENT_INTERACT_TIME)
                        {
                            DoorUpdateInternal();
                        }
                        break;
                    case DoorState.Closing:
                        _doorPadding = Size - _doorVoxels.Count;
                        _accumDoorTime += gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (!cue.IsPlaying)
                            cue.Play();
                        if (cue.IsPaused)
                            cue.Resume();
                        if (_accumDoorTime > RECENT_INTERACT_TIME)
                        {
                            // Closing first waits padding + 1 idle steps before restoring voxels.
                            // With padding 2, _doorPadCount goes 0, 1, 2, 3, spending three steps
                            // of over 500 ms.
                            if (_doorPadCount <= _doorPadding)
                            {
                                _doorPadCount++;
                                _accumDoorTime = 0;
                                return;
                            }
                            DoorUpdateInternal(false);
                        }
                        break;
                    case DoorState.Closed:
                        break;
                }
            }
        }

        private void DoorUpdateInternal(bool open = true)
        {
            if (open)
            {
                /// Opening
                _openingDoor.Clear();
                // Takes the voxels beyond position closingIndex, so each step leaves one fewer
                // voxel in front.
                for (int i = 1 + closingIndex; i < _doorVoxels.Count; i++)
                    _openingDoor.Add(_doorVoxels[i]);

                for (int i = 0; i < _openingDoor.Count; i++)
                {
                    // Writes cell i + 1 only when its new voxel differs from the stored voxel it
                    // replaces; equal neighbours are already correct in the world. With A, B, C in
                    // cells 1 to 3, step 0 writes B and C into cells 1 and 2.
                    if (_openingDoor[i] != _doorVoxels[i + closingIndex])
                    {
                        Vector3i dynamicPos = Position + new Vector3i(Direction * (i+1));
                        World.WORLD.SetVoxel(SetVoxelCommand.AllocateCommand(dynamicPos, (byte)_openingDoor[i], null, false));
                    }
                }

                // The farthest remaining cell becomes a Door_Opening voxel. With three voxels,
                // cells 3, 2 and 1 change in turn over the three steps.
                GameWorld.GAMEWORLD.WorldItems.SetVoxelForced_FromDoor(
                    Position + new Vector3i(Direction * (_doorVoxels.Count - closingIndex)),
                    VoxelType.Door_Opening, null, true);
  
                // After the last step closingIndex equals the stored count, which is where closing
                // starts.
                if (_openingDoor.Count == 0)
                {
                    _doorState = DoorState.Open;
                    _doorPadding = 0;
                    _doorPadCount = 0;
                    cue.Pause();
                }
                closingIndex++;
            }
            else
            {
                /// Closing                
                _closingDoor.Clear();
                // Takes stored voxels closingIndex through the last in reverse, so the list grows
                // by one each step. When closingIndex equals the count, the step restores nothing.
                for (int i = _doorVoxels.Count - 1; i >= closingIndex; i--)
                    _closingDoor.Add(_doorVoxels[i]);

                for (int i = 0; i < _closingDoor.Count; i++)
                {
                    // Places the reversed list from the frame outward. For A, B, C with
                    // closingIndex 1, cell 1 gets B and cell 2 gets C.
                    Vector3i dynamicPos = Position + new Vector3i(Direction * (_closingDoor.Count - i));
                    if ((byte)_closingDoor[i] != World.WORLD.VoxelAt(dynamicPos))
                    {
                        // Checked only for cells whose voxel actually changes; a blocked cell
                        // stops this step before it is written.
                        CheckIsBlocked(dynamicPos);
                        if (_isBlocked)
                            break;

                        GameWorld.GAMEWORLD.WorldItems.SetVoxelForced_FromDoor(dynamicPos, _closingDoor[i], null, true);
                    }
                }

                // The door closes only once the whole list has been written with no block.
                // closingIndex then ends at -1, and the next opening resets it to 0.
                if (_doorVoxels.Count == _closingDoor.Count && !_isBlocked)
                {
                    _doorVoxels.Clear();
                    _closingDoor.Clear();
                    _doorState = DoorState.Closed;
                    _doorPadding = 0;
                    _doorPadCount = 0;
                    cue.Pause();
                }
                // A blocked step does not advance, so the same step reruns after the timer fills
                // again.
                if (!_isBlocked)
                    closingIndex--;
            }
            _accumDoorTime = 0;
        }

        private static readonly Vector3 GlowOffset = new Vector3(2f, 0f, 0f);
        private readonly GlowCube GlowCube = new GlowCube(GlobalHelpers.screenManager.GraphicsDevice);
        public void DrawDoorGlowCubes(Player player, GameTime gameTime)
        {
            Camera camera = player.Camera;
            GlowCube.Position = Position.asVector3();
            // Alpha falls from 1 toward 0 as the interaction timer runs to 10000 ms. Only the
            // upper right corner is coloured.
            var color = new Vector4(Color.Yellow.ToVector3(), 1f - (float)(_recentInteractTimer / RECENT_INTERACT_TIME_MAX));
            for (int i = 1; i <= Size; i++)
            {
                GlowCube.Position += Direction;
                EffectsHelper.RenderGlowCube(
                    camera.viewMatrix,
                    camera.projectionMatrix,
                    camera.position,
                    GlowCube,
                    1.02f,
                    GlowOffset,
                    color, // upper right
                    Vector4.Zero, // upper left
                    Vector4.Zero, // lower left
                    Vector4.Zero);// lower right
            }
        }

        public void PlayerInteract(Player player, bool interact)
        {
            if (!interact)
                return;

            _recentInteractTimer = 0;

            // Inside the window, any door within reach whose span covers the cell just past this
            // door's current end sets Size to 0. The increment below then makes it 1, so growth
            // restarts instead of overlapping.
            if (RecentInteract)
            {
                for (int i = 0; i < GameWorld.GAMEWORLD.WorldItems.doorFrameList.Count; i++)
                {
                    var door = GameWorld.GAMEWORLD.WorldItems.doorFrameList[i];
                    if (door == null)
                        continue;
                    
                    var d = Vector3.Distance(Position.asVector3(), door.Position.asVector3());
                    // Rough distance filter: centres no more than the two sizes plus one apart.
                    if (d - (door.Size + Size) <= 1)
                    {
                        for (int j = 0; j < door.Size; j++)
                        {
                            if ((Position.asVector3() + Direction * (Size + 1) ==
                                (door.Position.asVector3() + (door.Direction) * (j + 1))))
                            {
                                Size = 0;
                            }
                        }
                    }
                }

                // Size cycles 0, 1, up to MaxAbility, then back to 0. With MaxAbility 2 that is 0,
                // 1, 2, 0.
                Size++;
                if (Size > MaxAbility)
                    Size = 0;

                var msg = DoorInteractMsg.PackMessage((byte)Size, Position);
                msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                msg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(msg);
            }
            else
            {
                RecentInteract = true;
            }
        }

        public void InteractDoorNetwork(DoorInteractMsg msg)
        {
            int size = msg.DoorSize;
            // Received sizes above this door's limit are treated as 0, and the glow window
            // restarts as for a local interaction.
            if (size > MaxAbility)
                size = 0;
            this.Size = size;
            RecentInteract = true;
            _recentInteractTimer = 0;
        }

        public bool IsInteractType(InteractionType type)
        {
            // Only the XInteract interaction type applies to door frames.
            return type == InteractionType.XInteract;
        }

        #region Serialization

        public override XElement Serialize(string elementName)
        {
            var e = base.Serialize(elementName);

            // Unlike Pack, this stores the exact state, including Opening or Closing, and the
            // closingIndex.
            e.Add(new XAttribute("DoorDirection", XnaExtensions.Serialize(Direction)));            
            e.Add(new XAttribute("CI", closingIndex));
            e.Add(new XAttribute("DS", (int)_doorState));            
            e.Add(new XAttribute("DoorSize", Size));
            e.Add(new XAttribute("DoorMax", MaxAbility));
            e.Add(new XAttribute("DP", Packer()));

            return e;
        }

        public override void Deserialize(XElement element)
        {
            Direction = BaseItem.Parse(element.GetAttribute("DoorDirection"));
            // These fields are read before base.Deserialize; the size defaults are computed after
            // it, from Level as it stands after the base call.
            _doorVoxels = Unpacker(element.GetAttribute("DP"));            
            closingIndex = element.GetIntAttribute("CI", 0);
            _doorState = (DoorState)element.GetIntAttribute("DS", 0);

            base.Deserialize(element);

            // Attributes missing from older data fall back to the level's limit for both size and
            // maximum.
            var dVa = getMaxVoxelAbility(Level);
            Size = element.GetIntAttribute("DoorSize", dVa);
            MaxAbility = element.GetIntAttribute("DoorMax", dVa);
        }

        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);            

            // Binary layout: base data, direction code, open flag, Size, MaxAbility, voxel count,
            // then one byte per voxel type.
            byte dirCode = (byte)DirectionCodeDecoder.GetDirForVector3(Direction);
            buffer.Write(dirCode);

            byte open = 0;
            // Opening is packed as open and Closing as closed, so the receiver gets only a settled
            // state.
            if ((int)_doorState == (int)DoorState.Open || _doorState == DoorState.Opening)
                open = 1;
            buffer.Write(open);

            buffer.Write((byte)Size);
            buffer.Write((byte)MaxAbility);

            // The count is a single byte, and the loop reads back that same byte value.
            byte size = (byte)_doorVoxels.Count;
            buffer.Write(size);
            for (int i = 0; i < size; i++)
                buffer.Write((byte)_doorVoxels[i]);
        }

        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);

            int i = buffer.ReadByte();
            // An unknown direction code leaves the door with a zero direction.
            if (i < DirectionCodeDecoder.Direction_Vector3.Length)
                Direction = DirectionCodeDecoder.Direction_Vector3[i];
            else
                Direction = Vector3.Zero;
            int open = buffer.ReadByte();
            if (open == 1)
            {
                _doorState = DoorState.Open;
            }
            else
            {
                _doorState = DoorState.Closed;
            }

            Size = buffer.ReadByte();
            MaxAbility = buffer.ReadByte();

            int size = buffer.ReadByte();
            _doorVoxels.Clear();
            for (int j = 0; j < size; j++)
                _doorVoxels.Add((VoxelType)buffer.ReadByte());
        }
        #endregion

        /// <summary>
        /// Joins voxel type bytes with "|", for example 3, 7, 7 as "3|7|7"; an empty list gives an
        /// empty string.
        /// </summary>
        private string Packer()
        {
            StringBuilder s = new StringBuilder(80);
            foreach (var v in _doorVoxels)
            {
                if (s.Length > 0)
                    s.Append("|");
                s.Append((byte)v);                
            }

            return s.ToString();
        }

        private List<VoxelType> Unpacker(string data)
        {
            // Parts that do not parse as integers are skipped, so an empty string yields an empty
            // list.
            var key = data.Split('|');
            var values = new List<VoxelType>(key.Length);
            int number;
            foreach (string s in key)
            {
                if (int.TryParse(s, out number))
                    values.Add((VoxelType)number);
            }

            return values;
        }

    }
}
