/*
 * Shows a picker of voxel types over the bot screen, marks the type passed in, and hands the
 * chosen type back to that screen before closing. Keyboard, gamepad and mouse input all drive one
 * InventoryBlock, whose ScanIndex is the hovered box and whose SetSelection is the committed one.
 * LoadContent must run before any drawing or input, because it creates the block and the
 * background bounds that the other methods use. Fading follows the owning bot screen's transition
 * alpha, not this screen's own.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using Prilerel;
using Prilerel.Screens.Menu;
using Prilerel.Screens;

using SpaceMiner.GameObjects;
using SpaceMiner.InventoryDisplay;

namespace SpaceMiner.Screens
{
    public class VoxelSelectionScreen : MenuScreen
    {
        private bool _visible;

        private Texture2D _inventoryImageBG;
        private Rectangle _imageDrawBounds;

        private readonly BotScreen _botScreen;
        private InventoryItems _inventory;

        private InventoryBlock _inventoryBlock;

        private BaseItem _previousSelection;

        SpriteFont _font = XenoMinerFonts.SmallDigitalFont;

        public bool Visible { get { return _visible; }  set { _visible = value; } }

        /// <summary>
        /// The selection is only stored here and is applied to the block in LoadContent, once the
        /// block exists.
        /// </summary>
        public VoxelSelectionScreen(BotScreen screen, VoxelTypeItem selection)
        {
            _botScreen = screen;
            _previousSelection = selection;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            _inventoryImageBG = Content.Load<Texture2D>("BotScreen/VoxelSelectionItem");
            // Centres the background on a 1280 by 720 layout, so a 400-wide image starts at X 440.
            _imageDrawBounds = new Rectangle((1280 - _inventoryImageBG.Width) / 2, (720 - _inventoryImageBG.Height) / 2,
                 _inventoryImageBG.Width, _inventoryImageBG.Height);

            _inventory = new InventoryItems(_font);

            Rectangle bounds = new Rectangle(395, 305, 488, 126);
            _inventoryBlock = VoxelTypeInventory.CreateInventory(bounds, _inventory);
            _inventoryBlock.Reset();
            _inventoryBlock.Set(_previousSelection);

            BotCloseButton.Load(this, Content, new Vector2((_imageDrawBounds.Right - 40),
                _imageDrawBounds.Top + 10));
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            SpriteBatch.Draw(_inventoryImageBG, _imageDrawBounds, GlobalHelpers.GameScale,
                    Color.White * _botScreen.TransitionAlpha);

            _inventoryBlock.Draw(SpriteBatch, _font, _botScreen.TransitionAlpha, gameTime);
            _inventoryBlock.DrawSelected(SpriteBatch, _font, _botScreen.TransitionAlpha, gameTime);
            // The committed choice gets its own marker only when the hovered box is elsewhere, so
            // the two highlights never overlap.
            if (_inventoryBlock.ScanIndex != _inventoryBlock.SetSelection)
            {
                _inventoryBlock.DrawCurrent(SpriteBatch, _inventoryBlock.SetSelection, _botScreen.TransitionAlpha);
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            base.HandleMouse(gameTime, input);

            PlayerIndex playerIndex;

            // Each branch returns after acting, so at most one of cancel, move, scroll or select
            // is handled per frame, in this priority.
            if (input.IsMenuCancel(base.ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
                return;
            }

            if (input.IsMenuRight(base.ControllingPlayer))
            {
                Move(Direction.Right);
                // Only the directional moves set the base screen's IgnoreMouse flag; scrolling and
                // selecting leave it unchanged.
                base.IgnoreMouse = true;
                return;
            }
            if (input.IsMenuLeft(base.ControllingPlayer))
            {
                Move(Direction.Left);
                base.IgnoreMouse = true;
                return;
            }
            if (input.IsMenuDown(base.ControllingPlayer))
            {
                Move(Direction.Down);
                base.IgnoreMouse = true;
                return;
            }
            if (input.IsMenuUp(base.ControllingPlayer))
            {
                Move(Direction.Up);
                base.IgnoreMouse = true;
                return;
            }

            if (input.IsScrollUp(base.ControllingPlayer))
            {
                Scroll(Direction.Up);
                return;
            }
            if (input.IsScrollDown(base.ControllingPlayer))
            {
                Scroll(Direction.Down);
                return;
            }

            if (input.IsMenuSelect(base.ControllingPlayer, out playerIndex))
            {
                Select();
            }
        }

        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            Rectangle bounds = _inventoryBlock.Bounds.Scale(GameScreen.Scale, false);

            // Converts the mouse into the block's unscaled local space so it matches Boxes. With a
            // scaled left edge of 790 and Scale 2, a mouse X of 830 gives 20.
            Point point = new Point((int)((base.MousePos.X - bounds.X) / GameScreen.Scale),
                (int)((base.MousePos.Y - bounds.Y) / GameScreen.Scale));

            int scanIndex = -1;

            for (int i = 0; i < _inventoryBlock.Boxes.Length; i++)
            {
                if (_inventoryBlock.Boxes[i].Contains(point)) { scanIndex = i; break; }
            }

            _inventoryBlock.ScanIndex = scanIndex;

            // When the cursor is outside every box, the event falls through to the base menu
            // entries.
            if (scanIndex == -1) { return base.HandleMouseEntries(gameTime, clicked); }

            // An empty box clears the hover and still reports the mouse as handled, so an empty
            // slot cannot be selected.
            if (_inventoryBlock.CurrentScan == null)
            {
                _inventoryBlock.ScanIndex = -1;
                return true;
            }

           
            if (clicked) { Select(); }
            else { base.HandleMouseEntries(gameTime, clicked); }

            return true;
        }

        private void Move(Direction direction)
        {
            // When nothing is highlighted, the first directional press only lands on box 0.
            if (_inventoryBlock.ScanIndex == -1)
            {
                _inventoryBlock.ScanIndex = 0; 
                return;
            }

            Rectangle rectangle;
            // When the block cannot move further, the coordinate of the returned rectangle on that
            // axis is set to the opposite edge of the background and passed to Reset with the
            // direction. For example, Up places it at the bottom, and Right falls to the default
            // case.
            if (_inventoryBlock.Move(direction, out rectangle) == false)
            {
                switch (direction)
                {
                    default: rectangle.X = _imageDrawBounds.Left; break;
                    case Direction.Up: rectangle.Y = _imageDrawBounds.Bottom; break;
                    case Direction.Down: rectangle.Y = _imageDrawBounds.Top; break;
                    case Direction.Left: rectangle.X = _imageDrawBounds.Right; break;
                }
                _inventoryBlock.Reset(rectangle, null, direction);
            }
        }

        public void Scroll(Direction direction)
        {
            _inventoryBlock.Scroll(direction);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            base.OnCancel(playerIndex);
        }

        private void Select()
        {
            // Empty slots are ignored. The cast uses as, which gives null for any item that is not
            // a VoxelTypeItem, and the screen exits after the sound plays.
            BaseItem item = _inventoryBlock.CurrentScan;

            if (item != null)
            {
                base.PlaySelectedSound();
                _botScreen.SetVoxelType(item as VoxelTypeItem);
                base.ExitScreen();
            }
        }
    }
}
