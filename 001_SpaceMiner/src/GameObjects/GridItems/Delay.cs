/*
 * A placeable signal-delay block. Once switched on, its Update adds up elapsed milliseconds and
 * calls ActivateSwitch again when the total reaches the set delay. Interacting with the X interact
 * type steps that delay through five settings of 333 ms each.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.GridItems.Signals;
using Prilerel.Audio;
using Prilerel.Primitive;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.GameObjects.GridItems
{
	public class Delay : VoxelTypeGear, IInteractive, ISwitchable
	{
        protected const int DELAY = 333; // 333 milliseconds, 333 * 3 = 1 second
        protected const int MAX_DELAYS = 5;
        protected float _activatedMS = 0;
        /// <summary>
        /// Zero until the first interaction, so until then Update fires on the first frame after
        /// activation.
        /// </summary>
        protected float _setDelay;
        protected bool _isActivated = false;
        protected int _numDelays = 1;

		public Delay() : base("Signal Delay", VoxelType.Delay) { }

        public void ActivateSwitch(Vector3i v3i)
        {
            this._isActivated = true;
        }

        public void DoSwitchWork(Vector3i position)
        {
            Switch.CentralDoSwitchWork(position, this);
        }

        public override void Initialize()
		{
            Scale = 0.4f;
			CanStack = true;
            HotbarItem = true;
            StackableRendering = true;
		}

		protected override SpaceMiner.GameObjects.BaseItem Clone()
		{
			return new Delay();
		}

        public override BaseModel Model
        {
            get { return null; }
        }

        public void Update(GameTime gameTime)
        {
            if(this._isActivated)
            {
                this._activatedMS += (float)(gameTime.ElapsedGameTime.TotalMilliseconds);
                // The timer is cleared before re-triggering, so the next cycle counts from zero.
                if(this._activatedMS >= this._setDelay)
                {
                    this._isActivated = false;
                    this._activatedMS = 0;
                    this.ActivateSwitch(this.Position);
                }
            }
        }

        public void PlayerInteract(Player player, bool interact)
        {
            if (!interact)
                return;

            // Cycles 1 to 5 and wraps. Starting from 1, the first press gives 2 and 666 ms, the
            // fourth gives 5 and 1665 ms, and the fifth wraps to 1 and 333 ms.
            this._numDelays++;
            if(this._numDelays > Delay.MAX_DELAYS)
            {
                this._numDelays = 1;
            }
            this._setDelay = Delay.DELAY * this._numDelays;
        }

        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }
	}
}
