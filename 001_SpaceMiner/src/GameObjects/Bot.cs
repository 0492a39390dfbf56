/*
 * Runs a voxel-building bot that executes a short command string as a timed program of moves,
 * turns, digs and builds, while broadcasting its position and rotation to other players. The
 * constructor parses the string into a list of BotAction entries and sends the starting pose. Each
 * frame, Update advances one of four mutually exclusive states: a pending dig delay (targetVoxel),
 * a move in progress (newPosition), a turn in progress (newFacing), or, once idle for botSpeed
 * seconds, the next action at botActionCursor. Blocks it builds are taken from the player's
 * storages, and dug items go back into them or are dropped. Removal is requested by setting
 * remove, and BotRemove then runs on later frames until it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SpaceMiner.GameObjects.BotScripts;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Players;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.Primitive;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner.GameObjects
{
    public class Bot : WorldAvatar, INetworkObject, IInteractive
    {
        /// <summary>
        /// Public static constant; nothing in this class reads it.
        /// </summary>
        public static int BOT_ID = -10;

        /// <summary>
        /// Target cell of a move in progress; Vector3.Zero means no move is pending, which Update
        /// relies on to pick its state.
        /// </summary>
        public Vector3 newPosition;
        /// <summary>
        /// Horizontal unit vector along one world axis; Move, Dig, Build and Check resolve Forward
        /// and Backward against it.
        /// </summary>
        public Vector3 facing;
        /// <summary>
        /// Target of a turn in progress; Vector3.Zero means no turn is pending.
        /// </summary>
        public Vector3 newFacing;
        public float rotation;
        /// <summary>
        /// Seconds accumulated since the last reset; it gates both the dig delay and the pause
        /// between actions.
        /// </summary>
        private double time;
        /// <summary>
        /// Cell chosen by Remove that Update will dig once the dig delay passes.
        /// </summary>
        public Vector3i? targetVoxel;
        /// <summary>
        /// Elapsed time as a fraction of the dig delay, recomputed at the end of every Update.
        /// </summary>
        public float derexFraction;
        public string commands;
        /// <summary>
        /// Parsed program, filled once by the constructor and indexed by botActionCursor.
        /// </summary>
        private List<BotAction> botActions = new List<BotAction>();
        public int botActionCursor;
        public bool done;
        public bool repeat;
        /// <summary>
        /// When true, Update calls BotRemove instead of running the program.
        /// </summary>
        public bool remove;
        public bool _waitingVoxelACK;
        public Cue soundCue;
        private BotItem botItem;

        private Vector3 position;
        public override Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public override Vector3 Velocity
        {
            get { return Vector3.Zero; }
        }

        private Vector3 personalDown;
        public override Vector3 PersonalDown
        {
            get { return personalDown; }
            set { personalDown = value; }
        }

        private Vector3 personalForward;
        public override Vector3 PersonalForward
        {
            get { return personalForward; }
            set { personalForward = value; }
        }

        private Vector3 lookVector;
        public override Vector3 LookVector
        {
            get { return lookVector; }
            set { lookVector = value; }
        }

        public override bool IsOnGround()
        {
            return true;
        }

        public override bool CacheLocationInWorld
        {
            get { return true; }
        }

        public override string StringTag
        {
            get { return Gamer.Gamertag; }
        }

        private PrilerelNetworkGamer gamer;
        public override PrilerelNetworkGamer Gamer
        {
            get { return gamer; }
            set { gamer = value; }
        }

        private int networkId;
        private float botSpeed = 0.8f;
        private float currentSpeed = 1f;

        private AudioListener audioListener = new AudioListener();
        private AudioEmitter audioEmitter = new AudioEmitter();

        /// <summary>
        /// Indexed by the single digit that may follow a build command, so valid digits are 0 to 9.
        /// </summary>
        public VoxelTypeItem[] voxelTypes = new VoxelTypeItem[10];

        public int NetworkId
        {
            get { return networkId; }
            set { networkId = value; }
        }

        /// <summary>
        /// Always reports the wrapped gamer's id; assignments are ignored.
        /// </summary>
        public override int UniqueId
        {
            get { return Gamer.UniqueID; }
            set { }
        }

        private byte teamId;
        public override byte TeamId
        {
            get { return teamId; }
            set { teamId = value; }
        }

        private Guid? botId;
        public Guid? BotId
        {
            get { return botId; }
            set { botId = value; }
        }

        /// <summary>
        /// Assigning a non-null item marks it deployed and copies its DeployId into BotId;
        /// assigning null leaves BotId unchanged.
        /// </summary>
        public BotItem Item
        {
            get { return botItem; }
            set
            {
                botItem = value;
                if (botItem != null)
                {
                    botItem.Deployed = true;
                    this.BotId = botItem.DeployId;
                }
            }
        }

        public Bot() { }

        public Bot(Vector3 inPos, Vector3 inFace, string command, VoxelTypeItem[] types, PrilerelNetworkGamer owner)
        {
            // The bot acts through its own BotGamer wrapped around the owner, and StringTag and
            // UniqueId read from it.
            Gamer = new BotGamer(owner);

            // Speed in units per second: 1 / 0.8 = 1.25, so a one-cell move or a quarter turn
            // takes 0.8 seconds.
            currentSpeed = 1 / botSpeed;

            voxelTypes = types;

            newPosition = Vector3.Zero;
            newFacing = Vector3.Zero;

            commands = command;
            // Components are truncated to whole numbers, e.g. (3.7, 2.2, -1.6) becomes (3, 2, -1).
            this.Position = new Vector3((int)inPos.X, (int)inPos.Y, (int)inPos.Z);

            // Snaps the given facing to one axis; the Z tests run last and win when both X and Z
            // pass 0.5, and if none passes, facing keeps its default zero value.
            if (inFace.X > 0.5) facing = Vector3.Right;
            if (inFace.X < -0.5) facing = Vector3.Left;
            if (inFace.Z > 0.5) facing = Vector3.Backward;
            if (inFace.Z < -0.5) facing = Vector3.Forward;
            this.setRotationFromFaceing();

            // parse commands
            BotAction action = null;
            // Character 0 is only a repeat flag ('1' loops the program), so parsing starts at
            // index 1 whatever it holds.
            if (commands[0] == '1')
                repeat = true;
            // The index is advanced only inside the branches and parseAction, which each consume
            // at least one character.
            for (int i = 1; i < commands.Length; )
            {

                action = new BotAction();

                // A conditional is 'c', an optional direction letter (f, d, u, z), then two
                // actions: the one used when the checked cell is empty, then the one used when it
                // is not. For example "0cfmfl" moves forward if the cell ahead is empty and
                // otherwise turns left.
                if (commands[i] == 'c') // conditional
                {
                    action.hasCondition = true;
                    i++;
                    if (commands[i] == 'f')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Forward;
                        i++;
                    }
                    else if (commands[i] == 'd')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Down;
                        i++;
                    }
                    else if (commands[i] == 'u')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Up;
                        i++;
                    }
                    else if (commands[i] == 'z')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Backward;
                        i++;
                    }
                    action.conditionTrueAction = parseAction(ref i);
                    action.conditionFalseAction = parseAction(ref i);
                }
                else
                {
                    action = parseAction(ref i);
                }
                // parseAction returns null for unknown characters, so they are skipped and do not
                // occupy a program slot.
                if (action != null)
                    botActions.Add(action);
            }

            // The move sound starts at once and is repositioned every frame by UpdateSound until
            // BotRemove stops it.
            soundCue = AudioManager.GetCue(SoundType.BOT_MOVE);
            soundCue.Apply3D(this.audioListener, this.audioEmitter);
            soundCue.Play();

            // Peers receive the starting cell and rotation so their copy of the bot matches this
            // one.
            NetworkMessage nwMsg = NetworkBot.PackPositionMessage(this.Position);
            nwMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            nwMsg.Broadcast = true;
            PrilerelNetworkHandler.NetworkHandler.SendMessageIO(nwMsg);

            NetworkMessage nwMsgRotate = NetworkBot.PackRotationMessage(this.rotation);
            nwMsgRotate.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            nwMsgRotate.Broadcast = true;
            PrilerelNetworkHandler.NetworkHandler.SendMessageIO(nwMsgRotate);
        }

        /// <summary>
        /// Personal store first, then each external container; callers that use Any stop at the
        /// first storage that accepts or holds the item, so this order is the priority order.
        /// </summary>
        private List<Storage> GetStorages()
        {
            var returnSet = new List<Storage>(20);
            returnSet.Add(Player.PlayerOne.PersonalStore);
            foreach (var containment in Player.PlayerOne.GetExternalStorage(true))
            {
                returnSet.Add(containment.Container);
            }
            return returnSet;
        }

        /// <summary>
        /// Called from Update on every frame while remove is true; remove is cleared only once done
        /// becomes true, so a failed attempt repeats on the next frame.
        /// </summary>
        private void BotRemove()
        {
            soundCue.Stop(AudioStopOptions.Immediate);

            // Short-circuit: when the bot came from an item no new item is created; otherwise a
            // fresh BotItem is put into the inventory and its success decides done.
            done = Item != null || Player.PlayerOne.AddToInventory(new BotItem());

            if (Item == null)
            {
                HudMessages.QueueMessage("Found unknown item");
                HudMessages.QueueMessage("Analyzing...");
            }
            else if (done)
            {
                HudMessages.QueueMessage("[Bot] Returned to Inventory");
                Item.Deployed = false;
                // Peers are sent position Vector3.Zero for this bot; this uses SendMessageR,
                // whereas the other messages in this class use SendMessageIO.
                NetworkMessage nwMsg = NetworkBot.PackPositionMessage(Vector3.Zero);
                nwMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                nwMsg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(nwMsg);
            }

            remove = !done;
        }

        /// <summary>
        /// Reads one action starting at commands[i] and leaves i just past it: a letter (b build, a
        /// dig, m move, l left, r right), then for b, a and m an optional direction letter, and for
        /// b an optional digit selecting voxelTypes. For example "bd3" builds voxelTypes[3] below
        /// the bot.
        /// </summary>
        private BotAction parseAction(ref int i)
        {
            BotAction action = new BotAction();

            if (commands[i] == 'b') // build
            {
                action.action = BotAction.BotActions.Build;
                i++;
                // A command letter at the very end of the string yields an action whose direction
                // is the enum default.
                if (i >= commands.Length)
                    return action;
                if (commands[i] == 'f')
                {
                    action.actionDirection = BotAction.BotDirections.Forward;
                    i++;
                }
                else if (commands[i] == 'd')
                {
                    action.actionDirection = BotAction.BotDirections.Down;
                    i++;
                }
                else if (commands[i] == 'u')
                {
                    action.actionDirection = BotAction.BotDirections.Up;
                    i++;
                }
                else if (commands[i] == 'z')
                {
                    action.actionDirection = BotAction.BotDirections.Backward;
                    i++;
                }
                if (i < commands.Length && Char.IsDigit(commands[i]))
                {
                    int voxelIndex = int.Parse(commands[i].ToString());
                    action.actionVoxel = voxelTypes[voxelIndex];
                    i++;
                }
            }
            else if (commands[i] == 'a') // destroy
            {
                action.action = BotAction.BotActions.Dig;
                i++;
                if (i >= commands.Length)
                    return action;
                if (commands[i] == 'f')
                {
                    action.actionDirection = BotAction.BotDirections.Forward;
                    i++;
                }
                else if (commands[i] == 'd')
                {
                    action.actionDirection = BotAction.BotDirections.Down;
                    i++;
                }
                else if (commands[i] == 'u')
                {
                    action.actionDirection = BotAction.BotDirections.Up;
                    i++;
                }
                else if (commands[i] == 'z')
                {
                    action.actionDirection = BotAction.BotDirections.Backward;
                    i++;
                }
            }
            else if (commands[i] == 'm') // move
            {
                action.action = BotAction.BotActions.Move;
                i++;
                if (i >= commands.Length)
                    return action;
                if (commands[i] == 'f')
                {
                    action.actionDirection = BotAction.BotDirections.Forward;
                    i++;
                }
                else if (commands[i] == 'd')
                {
                    action.actionDirection = BotAction.BotDirections.Down;
                    i++;
                }
                else if (commands[i] == 'u')
                {
                    action.actionDirection = BotAction.BotDirections.Up;
                    i++;
                }
                else if (commands[i] == 'z')
                {
                    action.actionDirection = BotAction.BotDirections.Backward;
                    i++;
                }
            }
            else if (commands[i] == 'l') // left
            {
                action.action = BotAction.BotActions.TurnLeft;
                i++;
            }
            else if (commands[i] == 'r') // right
            {
                action.action = BotAction.BotActions.TurnRight;
                i++;
            }
            else
            {
                // Unknown character: it is consumed and null is returned, so the caller drops it.
                action = null;
                i++;
            }
            return action;
        }

        /// <summary>
        /// Yaw of facing relative to Vector3.Forward: the angle comes from acos of the dot product
        /// and its sign from the cross product's Y. Right gives cross Y = 1 and so -π/2, Left gives
        /// +π/2; for Forward or Backward the cross product is zero, normalising yields NaN, and the
        /// unsigned angle 0 or π is used.
        /// </summary>
        private void setRotationFromFaceing()
        {
            float dotProd = Vector3.Dot(facing, Vector3.Forward);
            Vector3 crossProd = Vector3.Cross(facing, Vector3.Forward);
            crossProd.Normalize();
            if (float.IsNaN(crossProd.Y))
            {
                rotation = (float)Math.Acos(dotProd);
            }
            else
            {
                rotation = -crossProd.Y * (float)Math.Acos(dotProd);
            }
        }

        /// <summary>
        /// Same calculation as setRotationFromFaceing but applied to newFacing, so peers get the
        /// final rotation of a turn before the local animation finishes.
        /// </summary>
        private float getNewRotation()
        {
            float newRotation = 0;
            float dotProd = Vector3.Dot(newFacing, Vector3.Forward);
            Vector3 crossProd = Vector3.Cross(newFacing, Vector3.Forward);
            crossProd.Normalize();
            if (float.IsNaN(crossProd.Y))
            {
                newRotation = (float)Math.Acos(dotProd);
            }
            else
            {
                newRotation = -crossProd.Y * (float)Math.Acos(dotProd);
            } return newRotation;
        }

        /// <summary>
        /// Turns facing about the Y axis by π/2 × currentSpeed × elapsed seconds per frame, with
        /// the sign of the cross product's Y giving the direction. At 60 frames per second each
        /// step is about 0.033 rad, so a quarter turn takes about 48 frames.
        /// </summary>
        private void UpdateNewFacing(GameTime gameTime)
        {
            Vector3 crossAxis = Vector3.Cross(facing, newFacing);
            crossAxis.Normalize();
            float angle = (float)Math.Acos(Vector3.Dot(facing, newFacing));
            // Once the remaining angle is smaller than one frame's step, facing snaps to the
            // target and the turn state is cleared.
            if (Math.Abs(angle) < currentSpeed * gameTime.ElapsedGameTime.TotalSeconds * Math.PI / 2)
            {
                this.facing = newFacing;
                newFacing = Vector3.Zero;
                return;
            }
            Matrix rotation = Matrix.CreateRotationY(crossAxis.Y * (float)Math.PI / 2.0f * currentSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            this.facing = Vector3.Transform(facing, rotation);
        }

        public void UpdateSound()
        {
            var _GAMEWORLD = GameWorld.GAMEWORLD;
            if (_GAMEWORLD == null)
                return;

            // With sound disabled the listener is put at the origin instead of at the player.
            if (AudioManager.PlaySounds)
                this.audioListener.Position = Player.PlayerOne.PlayerController.Position;
            else
                this.audioListener.Position = Vector3.Zero;

            audioListener.Forward = Player.PlayerOne.PlayerController.Camera.LookVector;
            audioListener.Up = -Player.PlayerOne.PlayerController.PersonalDown;

            this.audioEmitter.Position = this.Position;
            this.soundCue.Apply3D(this.audioListener, this.audioEmitter);
        }

        /// <summary>
        /// Order matters: removal takes priority, then a pending dig, then movement, then turning,
        /// and only when all are idle is a new action started; each branch resets time so the next
        /// action waits a full botSpeed.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            UpdateSound();

            if (this.remove)
            {
                BotRemove();
                return;
            }

            // A bot standing in a CANT_BUILD cell freezes: time stops accumulating and no action
            // runs.
            if (SpaceMiner.GameWorld.GAMEWORLD.world.VoxelAt(this.Position) == (byte)ZalbeTo.VoxelType.CANT_BUILD)
                return;

            this.time += gameTime.ElapsedGameTime.TotalSeconds;
            // Dig delay is 0.8 × 2 / 3 ≈ 0.533 seconds after Remove chose a target.
            if (this.time > botSpeed * 2.0 / 3.0 && this.targetVoxel.HasValue)
            {
                ActuallyRemove(this.targetVoxel.Value);
                this.time = 0;
                return;
            }

            setRotationFromFaceing();

            if (this.newPosition != Vector3.Zero)
            {
                float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Snaps to the target when one frame's travel (1.25 × elapsed seconds) would reach
                // or pass it, otherwise steps along the normalised direction.
                if (currentSpeed * timeDelta >= Vector3.Distance(this.Position, newPosition))
                {
                    this.Position = newPosition;
                    this.time = 0;
                    this.newPosition = Vector3.Zero;
                }
                else
                {
                    Vector3 dir = newPosition - this.Position;
                    dir.Normalize();
                    this.Position += currentSpeed * timeDelta * dir;
                }
                this.time = 0;
            }
            else if (this.newFacing != Vector3.Zero)
            {
                this.time = 0;
                UpdateNewFacing(gameTime);
            }
            else if (this.time > botSpeed)
            {
                // Defaults to true so that a conditional whose chosen branch is null still
                // advances the cursor.
                bool doneAction = true;
                this.time = 0;
                if (botActionCursor < botActions.Count)
                {
                    if (botActions[botActionCursor].hasCondition)
                    {
                        BotAction condition = botActions[botActionCursor];
                        Vector3 direction = facing;

                        // Forward and any unlisted direction check the cell along facing.
                        switch (condition.conditionalDirection) 
                        {
                            case BotAction.BotDirections.Up:
                                direction = Vector3.Up;
                                break;
                            case BotAction.BotDirections.Down:
                                direction = Vector3.Down;
                                break;
                            case BotAction.BotDirections.Backward:
                                direction = -facing;
                                break;
                            case BotAction.BotDirections.Forward:
                            default:
                                break;
                        }

                        if (Check(direction))
                        {
                            if (condition.conditionTrueAction != null)
                            {
                                doneAction = DoAction(condition.conditionTrueAction);
                            }
                        }
                        else
                        {
                            if (condition.conditionFalseAction != null)
                            {
                                doneAction = DoAction(condition.conditionFalseAction);
                            }
                        }
                    }
                    else
                    {
                        doneAction = DoAction(botActions[botActionCursor]);
                    }

                    // A failed action leaves the cursor in place, so the same action is retried
                    // after the next botSpeed pause.
                    if (doneAction)
                        botActionCursor++;
                }
                else // botActions.Count == botActionCursor
                {
                    // With repeat the program restarts at its first action; otherwise the bot asks
                    // to be removed.
                    if (repeat)
                    {
                        botActionCursor = 0;
                    }
                    else
                    {
                        HudMessages.QueueMessage("[Bot] Finished");
                        remove = true;
                    }
                }
            }
            // For example time 0.267 gives about 0.5; during a move or turn time is held at 0, so
            // the value is 0.
            derexFraction = (float)this.time / (botSpeed * 2f / 3f);
        }

        /// <summary>
        /// Resolves the action's direction against facing and runs it, returning whether the cursor
        /// may advance. If actionDirection matches none of the cases, Move keeps facing while Dig
        /// and Build use Vector3.Zero.
        /// </summary>
        public bool DoAction(BotAction action)
        {
            bool ret = false;


            Vector3 direction;
            switch (action.action)
            {
                case BotAction.BotActions.Move:
                    direction = facing;
                    switch (action.actionDirection)
                    {
                        case BotAction.BotDirections.Forward:
                            direction = facing;
                            break;
                        case BotAction.BotDirections.Up:
                            direction = Vector3.Up;
                            break;
                        case BotAction.BotDirections.Down:
                            direction = Vector3.Down;
                            break;
                        case BotAction.BotDirections.Backward:
                            direction = -facing;
                            break;
                    }
                    ret = Move(direction);
                    break;
                case BotAction.BotActions.Dig:
                    direction = Vector3.Zero;
                    switch (action.actionDirection)
                    {
                        case BotAction.BotDirections.Forward:
                            direction = facing;
                            break;
                        case BotAction.BotDirections.Up:
                            direction = Vector3.Up;
                            break;
                        case BotAction.BotDirections.Down:
                            direction = Vector3.Down;
                            break;
                        case BotAction.BotDirections.Backward:
                            direction = -facing;
                            break;
                    }
                    ret = this.Remove(direction);
                    break;
                case BotAction.BotActions.Build:
                    direction = Vector3.Zero;
                    switch (action.actionDirection)
                    {
                        case BotAction.BotDirections.Forward:
                            direction = facing;
                            break;
                        case BotAction.BotDirections.Up:
                            direction = Vector3.Up;
                            break;
                        case BotAction.BotDirections.Down:
                            direction = Vector3.Down;
                            break;
                        case BotAction.BotDirections.Backward:
                            direction = -facing;
                            break;
                    }
                    // PlayerSystem.IntersectsWithAvatar is consulted with the bot itself passed
                    // in; when it reports true the build is refused and retried later.
                    if (!PlayerSystem.IntersectsWithAvatar(Position, direction, 1f, this, true))
                        ret = this.Add(direction, action.actionVoxel);
                    else
                        ret = false;
                    break;
                case BotAction.BotActions.TurnRight:
                    ret = TurnRight();
                    break;
                case BotAction.BotActions.TurnLeft:
                    ret = TurnLeft();
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Left of the current facing: (x, 0, z) becomes (z, 0, -x), so Forward (0, 0, -1) becomes
        /// Left (-1, 0, 0). It always succeeds, and the rotation happens over the next frames.
        /// </summary>
        public bool TurnLeft()
        {
            this.newFacing = new Vector3(facing.Z, 0, -facing.X);
            NetworkMessage nwMsg = NetworkBot.PackRotationMessage(getNewRotation());
            nwMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            nwMsg.Broadcast = true;
            PrilerelNetworkHandler.NetworkHandler.SendMessageIO(nwMsg);
            return true;
        }

        /// <summary>
        /// Right of the current facing: (x, 0, z) becomes (-z, 0, x), so Forward becomes Right (1,
        /// 0, 0).
        /// </summary>
        public bool TurnRight()
        {
            this.newFacing = new Vector3(-facing.Z, 0, facing.X);
            NetworkMessage nwMsg = NetworkBot.PackRotationMessage(getNewRotation());
            nwMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
            nwMsg.Broadcast = true;
            PrilerelNetworkHandler.NetworkHandler.SendMessageIO(nwMsg);
            return true;
        }

        /// <summary>
        /// Only EMPTY counts as clear, so water or any solid voxel makes the condition false.
        /// </summary>
        public bool Check(Vector3 direction)
        {
            byte voxelIn = SpaceMiner.GameWorld.GAMEWORLD.world.VoxelAt(this.Position + direction);
            if (voxelIn == (byte)ZalbeTo.VoxelType.EMPTY)
                return true;
            return false;
        }

        /// <summary>
        /// Moves only into an EMPTY cell; otherwise it returns false and the action is retried.
        /// </summary>
        public bool Move(Vector3 direction)
        {
            bool ret = false;
            Vector3 position = this.Position + direction;
            ZalbeTo.VoxelType voxelIn = (ZalbeTo.VoxelType)SpaceMiner.GameWorld.GAMEWORLD.world.VoxelAt(position);
            if (voxelIn == ZalbeTo.VoxelType.EMPTY)
            {
                // move it
                this.newPosition = this.Position + direction;
                ret = true;
                NetworkMessage nwMsg = NetworkBot.PackPositionMessage(newPosition);
                nwMsg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                nwMsg.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(nwMsg);
            }
            return ret;
        }

        /// <summary>
        /// Performs the dig that Remove scheduled. BLOCK voxels stop the program and send the bot
        /// home, CANT_BUILD leaves targetVoxel set so Update tries again after another delay, and
        /// anything else goes to WorldItems.RemoveVoxel.
        /// </summary>
        public bool ActuallyRemove(Vector3i target)
        {
            bool ret = false;
            ZalbeTo.VoxelType voxelType = (ZalbeTo.VoxelType)SpaceMiner.GameWorld.GAMEWORLD.world.VoxelAt(target);
            if (voxelType == ZalbeTo.VoxelType.BLOCK)
            {
                HudMessages.QueueMessage("[Bot] Can not dig Containments.  Returning to Owner.", 30);
                this.remove = true;
                return false;
            }
            else if (voxelType == ZalbeTo.VoxelType.CANT_BUILD)
            {
                ret = false;
            }
            else if (ret = SpaceMiner.GameWorld.GAMEWORLD.WorldItems.RemoveVoxel(target, this.Gamer))
            {
                this.targetVoxel = null;
                this.time = 0;
            }
            return ret;
        }

        /// <summary>
        /// Does not dig at once: a solid voxel (neither EMPTY nor WATER) becomes targetVoxel and
        /// returns true, so the cursor advances while Update performs the dig after the delay.
        /// </summary>
        public bool Remove(Vector3 direction)
        {
            SpaceMiner.GameWorld _GAMEWORLD = GameWorld.GAMEWORLD;
            Vector3 position = this.Position + direction;
            bool ret = true;
            ZalbeTo.VoxelType voxelIn = (ZalbeTo.VoxelType)_GAMEWORLD.world.VoxelAt(position);
            if (voxelIn == ZalbeTo.VoxelType.CANT_BUILD)
                ret = false;
            else if (voxelIn != ZalbeTo.VoxelType.EMPTY && voxelIn != ZalbeTo.VoxelType.WATER)
            {
                targetVoxel = new Vector3i(position);
                return true;
            }
            // Reached for empty, water or CANT_BUILD cells; 5.0 exceeds botSpeed, so the next
            // Update starts the following action (or retries a CANT_BUILD one) without the usual
            // pause.
            time = 5.0;
            return ret;
        }

        /// <summary>
        /// Places a copy of the given voxel item in the empty cell at Position + dir, provided some
        /// storage holds an item with that name, then reports the outcome through Add_ACK.
        /// </summary>
        public bool Add(Vector3 dir, VoxelTypeItem voxeltype)
        {
            SpaceMiner.GameWorld _GAMEWORLD = GameWorld.GAMEWORLD;

            if (_GAMEWORLD.world.VoxelAt(this.Position + dir) != (byte)ZalbeTo.VoxelType.EMPTY)
                return false;

            if (!CanDeplete(voxeltype))
                return false;

            VoxelTypeItem itemToAdd = (voxeltype.CloneItem() as VoxelTypeItem);
            if (itemToAdd == null)
                return false;

            itemToAdd.Position = new Vector3i(Position + dir);
            itemToAdd.RenderPosition = itemToAdd.Position.asVector3();
            // The face normal points back toward the bot, opposite to the build direction.
            itemToAdd.FaceNormal = -dir;

            DepleteItem(itemToAdd);

            bool ret = _GAMEWORLD.WorldItems.SetVoxel(itemToAdd, this.Gamer);

            Add_ACK(ret, itemToAdd);

            return ret;
        }

        /// <summary>
        /// On success the build is logged and any dig target is cleared; on failure the item goes
        /// into the first storage that accepts it or is dropped at the centre of the bot's cell. In
        /// both cases time is reset so the next action waits a full botSpeed.
        /// </summary>
        public void Add_ACK(bool success, BaseItem item) { 
            if (success)
            {
                Player.PlayerOne.Logger.BlocksBotAdded();
                this.targetVoxel = null;
            }
            else
            {
                var storages = GetStorages();
                if (!storages.Any(storage => storage.Add(item)))
                    SpaceMiner.GameWorld.GAMEWORLD.Drop(item, Position + new Vector3(0.5f, 0.5f, 0.5f), Vector3.Down);
            }
            time = 0;
        }

        private void DepleteItem(BaseItem baseItem)
        {
            var storages = GetStorages();
            foreach (var storage in storages)
            {
                if (storage.GetFirst(baseItem.Name) != null)
                    return;
            }
        }
        
        private bool CanDeplete(BaseItem baseItem)
        {
            if (baseItem == null)
                return false;
            // Matches by item name across every storage from GetStorages; a null item is refused.
            return GetStorages().Any(storage => storage.GetItem(baseItem.Name) != null);
        }

        /// <summary>
        /// Offers the item to the storages in priority order and drops it at the bot's cell centre
        /// only if none accepts it. Stack items are named through ItemFactory by voxel type, others
        /// by DrawName, and the removal is logged either way.
        /// </summary>
        public void AddToStorageOrDrop(BaseItem item)
        {
            if (!GetStorages().Any(storage => storage.Add(item)))
            {
                SpaceMiner.GameWorld.GAMEWORLD.Drop(item, Position + new Vector3(0.5f, 0.5f, 0.5f), Vector3.Down);
                if (item is VoxelStackItem)
                    HudMessages.QueueMessage("[Bot] Dug up and dropped " + ItemFactory.GetName(item.VoxType), 30);
                else
                    HudMessages.QueueMessage("[Bot] Dug up and dropped " + item.DrawName, 30);
            }
            else
                if (item is VoxelStackItem)
                    HudMessages.QueueMessage("[Bot] Dug up " + ItemFactory.GetName(item.VoxType), 30);
                else
                    HudMessages.QueueMessage("[Bot] Dug up " + item.DrawName, 30);

            Player.PlayerOne.Logger.BlocksBotRemoved();
        }

        /// <summary>
        /// Cell of the bot, built with Vector3i from the current, possibly mid-move, Position.
        /// </summary>
        public Vector3i iPosition { get { return new Vector3i(this.Position); } }

        /// <summary>
        /// Only an actual interaction on a bot that is not already leaving starts removal; a bot
        /// with an Item is marked undeployed first, and one without shows the bots tutorial.
        /// </summary>
        public void PlayerInteract(Player player, bool interact)
        {
            if (!interact)
                return;
            if (!this.remove && !this.done)
            {
                if (Item != null)
                {
                    Item.Deployed = false;
                    this.remove = true;
                    return;
                }
                else
                {
                    GameWorld.ShowTutorial(TutorialTypes.Bots);
                    this.remove = true;
                    return;
                }
            }
        }
        

        /// <summary>
        /// Responds only to XInteract.
        /// </summary>
        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }

        /// <summary>
        /// Ignores the amount and changes no state.
        /// </summary>
        public override bool DoDamage(float amount)
        {
            return true;
        }

        /// <summary>
        /// The tight box is one unit wide and centred on Position. The loose box rounds each edge
        /// outward by one cell: at Position (3.25, 2, 0) the fractional X is 0.25, Min.X =
        /// (int)(-0.25 + 0.5) - 1 = -1 and Max.X = (int)(0.75 + 0.5) + 1 = 2, so X spans 2 to 5 in
        /// world space.
        /// </summary>
        public override BoundingBox AvatarBounds(bool tight)
        {
            Vector3i floorPi = new Vector3i(this.Position);

            // Fractional offset of Position from the Vector3i cell; the box is built around it and
            // shifted back by intPart at the end.
            Vector3 decPart = new Vector3(
                (float)(this.Position.X - floorPi.X),
                (float)(this.Position.Y - floorPi.Y),
                (float)(this.Position.Z - floorPi.Z));

            Vector3 intPart = floorPi.asVector3();

            Vector3 Min = decPart - new Vector3(0.5f, 0.5f, 0.5f);
            Vector3 Max = decPart + new Vector3(0.5f, 0.5f, 0.5f);
            
            if (!tight)
            {
                Min.X = (int)(Min.X + 0.5f) - 1;
                Min.Y = (int)(Min.Y + 0.5f) - 1;
                Min.Z = (int)(Min.Z + 0.5f) - 1;

                Max.X = (int)(Max.X + 0.5f) + 1;
                Max.Y = (int)(Max.Y + 0.5f) + 1;
                Max.Z = (int)(Max.Z + 0.5f) + 1;
            }

            return new BoundingBox(Min + intPart, Max + intPart);
        }
    }
}
