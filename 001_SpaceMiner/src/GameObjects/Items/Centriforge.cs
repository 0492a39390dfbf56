/*
 * A placeable powered item drawn at half scale with the CENTRIFORGE model. When a player uses its
 * X interaction, it opens a crafting screen. That screen is given the processing power the game
 * world reports at the item's horizontal position.
 */
using Prilerel.Primitive;
using Microsoft.Xna.Framework;
using Prilerel.Screens;
using SpaceMiner.Screens;

namespace SpaceMiner.GameObjects.Items
{
    public class Centriforge : PowerSink, IInteractive
    {
        
        public Centriforge()
            : base("Centriforge 4D Fabricator", ZalbeTo.VoxelType._PowerContainer, 2000)
        {
            Scale = .5f;            
            
        }

        protected override BaseItem Clone()
        {
            return new Centriforge();
        }
        public override Prilerel.Primitive.BaseModel Model
        {
            get { return BaseModel.GetModel("CENTRIFORGE"); }
        }

        public void PlayerInteract(Player player, bool interact)
        {
            
            // Only a call with interact true opens the screen; any false call returns with nothing
            // done.
            if (!interact) { return; }
            
            // The item's X and Z coordinates become the Vector2 used to look up processing power,
            // so height plays no part in it.
            SpaceMiner.GameWorld.AddScreen(new CraftingScreen(player, this.GameWorld.GetProcessingPower(new Vector2(Position.X, Position.Z)),false));          
        }

        public bool IsInteractType(InteractionType type)
        {
            switch (type)
            {
                case InteractionType.XInteract:
                    return true;
                default:
                    return false;
            }
        }
    }
}
