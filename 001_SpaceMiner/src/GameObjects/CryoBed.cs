/*
 * A grid item that can go on the hotbar and renders with the "CRYOBED" model. When a player
 * interacts with it, it opens an OK message box asking about sleep. It answers only to the
 * XInteract interaction type.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.GameObjects
{
    public class CryoBed : GridItem, IInteractive
    {
        public CryoBed()
        {
            this.Name = "Cryobed";
            this.Scale = 1;
            this.HotbarItem = true;
        }

        protected override BaseItem Clone()
        {
            return new CryoBed();
        }

        public override BaseModel Model
        {
            get { return BaseModel.GetModel("CRYOBED"); }
        }

        #region IInteractive Members

        public void PlayerInteract(Player player, bool interact)
        {
            // Calls with interact false do nothing, and no handler is attached to the box, so
            // closing it has no further effect.
            if (!interact)
                return;

            GameWorld.AddScreen(MessageBox.CreateOk("Sleep", "Wanna sleep?", -1));
        }

        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }

        #endregion
    }
}
