/*
 * A PowerSink item that opens a ScanScreen for its own position and Level when the player uses the
 * X interaction. The constructor keeps depth in Level so Clone can rebuild an equal copy, and
 * Initialize shrinks the shared core model to a fifth.
 */
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens;
using ZalbeTo;

namespace SpaceMiner.GameObjects
{
    public class GroundScan : PowerSink, IInteractive
    {
        public GroundScan(string name, int depth) : base(name, VoxelType.RefinedIron, 1000)
        {
            this.Level = depth;
        }

        public override void Initialize()
        {
            this.Scale = .2f;
        }

        protected override BaseItem Clone()
        {
            return new GroundScan(Name, Level);
        }

        public override BaseModel Model
        {
            get { return BaseModel.GetModel("CORE"); }
        }

        public GroundScan()
        {
            
        }

        #region IInteractive Members

        public void PlayerInteract(Player player, bool interact)
        {
            // A release or non-interact call does nothing; only a true interact adds the screen.
            if (interact == false)
                return;

            var screen = new ScanScreen(GameWorld, Position, Level);
            GameWorld.AddScreen(screen);

        }

        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }

        #endregion
    }
}
