/*
 * Signal repeater block that a player sets to a repeat count from 1 to 5 and that, once activated,
 * counts off queued repeats on a 333 ms timer. ActivateSwitch arms it and adds the set count to
 * the queue. Update advances at most one repeat per elapsed interval and resets every counter once
 * the queue is spent. PlayerInteract cycles the count. Outward signals go through
 * Switch.CentralDoSwitchWork, which calls back into ActivateSwitch.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.Audio;
using Prilerel.World;
using SpaceMiner.GameObjects.GridItems.Signals;
using SpaceMiner.GameObjects.Items;
using ZalbeTo;


namespace SpaceMiner.GameObjects.GridItems
{
    public class Repeater : VoxelTypeGear, IInteractive, ISwitchable
    {
        /// <summary>
        /// Milliseconds between repeats; because Update carries the overshoot forward, this spacing
        /// holds on average even when frames don't land exactly on it.
        /// </summary>
        protected const int REPEAT_TIME = 333;
        protected const int MAX_REPEATS = 5;
        protected float _activatedMS = 0;
        protected int _setRepeats;
        protected int _curRepeats;
        protected int _queuedRepeats;
        protected bool _isActivated;

        public Repeater() : base("Signal Repeater", VoxelType.SIGNAL_REPEAT)
        {
            
        }

        public override void Initialize()
        {
            this.Scale = .4f;
            this.CanStack = true;
            this.HotbarItem = true;
            this.StackableRendering = true;
        }

        protected override BaseItem Clone()
        {
            return new Repeater();
        }

        public override BaseModel Model
        {
            get { return null; }
        }

        public void ActivateSwitch(Vector3i v3i)
        {
            // Each call adds to the queue rather than replacing it, so activations that arrive
            // while repeats are pending lengthen the run. With _setRepeats still 0 nothing is
            // queued, and the next Update disarms the repeater at once.
            this._isActivated = true;
            this._queuedRepeats += this._setRepeats;
        }

        public void DoSwitchWork(Vector3i position)
        {
            Switch.CentralDoSwitchWork(position, this);
        }

        public void Update(GameTime gameTime)
        {
            if (this._isActivated)
            {
                this._activatedMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (_activatedMS >= REPEAT_TIME && this._curRepeats < this._queuedRepeats)
                {
                    this._curRepeats++;
                    // This re-enters ActivateSwitch, which adds _setRepeats to _queuedRepeats
                    // again.
                    this.ActivateSwitch(this.Position);
                    // Subtracting instead of zeroing keeps the overshoot: 350 ms elapsed leaves 17
                    // ms toward the next repeat.
                    this._activatedMS -= REPEAT_TIME;
                }

                if (this._curRepeats >= this._queuedRepeats)
                {
                    this._isActivated = false;
                    this._activatedMS = 0;
                    this._curRepeats = 0;
                    this._queuedRepeats = 0;
                }
            }
        }

        public void PlayerInteract(Player player, bool interact)
        {
            if (! interact) return;

            // Cycles through 1 to 5: a fresh repeater at 0 goes to 1 on the first press, and a
            // press at 5 wraps back to 1, never to 0.
            this._setRepeats++;

            if (this._setRepeats > MAX_REPEATS)
                this._setRepeats = 1;
        }

        public bool IsInteractType(InteractionType type)
        {
            return (type == InteractionType.XInteract);
        }
    }
}
