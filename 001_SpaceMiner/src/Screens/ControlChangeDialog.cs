/*
 * Lets the player rebind keyboard actions. LoadContent lays out category headings and, in two
 * columns, one single-character KeyTextbox per action. Each box is filled with the key ActionMap
 * currently holds for the action its label maps to through GameActionsCodex. Pressing Save writes
 * every box's key back into ActionMap through the same label lookup, saves the map and closes the
 * dialog. The labels are therefore the only link between boxes and actions.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class ControlChangeDialog : BaseDialog
    {
        private float gap;

        protected float Gap
        {
            get
            {
                return gap;
            }

            set
            {
                gap = value;
            }
        }

        #region names
        private const string save = "Save";
        private const string inventory = "Inventory";

        private const string flash = "Flashlight";

        private const string forward = "Move Forward";
        private const string backward = "Move Backward";
        private const string strafeLeft = "Strafe Left";
        private const string strafeRight = "Strafe Right";

        private const string jetpack = "Jetpack";

        private const string shiftUp = "Shift Up";
        private const string shiftDown = "Shift Down";
        private const string shiftLeft = "Shift Left";
        private const string shiftRight = "Shift Right";

        private const string bNoculars = "Binoculars";
        private const string dropItem = "Drop Item";

        private const string jump = "Jump";

        #endregion

        /// <summary>
        /// Every label passed to OpenTextbox must be a key here, and its action must be in
        /// ActionMap.Map, or building the box throws.
        /// </summary>
        private readonly Dictionary<string, GameActions> GameActionsCodex =
            new Dictionary<string, GameActions>
                {
                    {inventory,GameActions.OpenInventory},{flash,GameActions.toggleNightVision},
                    {forward,GameActions.MoveForward},{backward,GameActions.MoveBackward},
                    {strafeLeft,GameActions.MoveLeft},{strafeRight,GameActions.MoveRight},

                    {jetpack,GameActions.toggleGravityBoots},
                    {shiftUp,GameActions.Up}, {shiftDown,GameActions.Down}, {shiftLeft,GameActions.ShiftLeft},{shiftRight,GameActions.ShiftRight},
                    
                    {dropItem,GameActions.RemoveFromInventory},

                    {jump,GameActions.Jump},
                };

        public ControlChangeDialog()
            : base("Controls")
        {
            SetWidth(600);
            SetHeight(540);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Gap must be set before the first layout call, since AddCategory and OpenTextbox read
            // it; at scale 1 it is 10.
            Gap = 10 * GameScreen.Scale;

            // Anchor for the left column, 180 scaled units from the inner left edge. Headings are
            // centered on it and boxes start at it. The right column's 420 is cast to int, but
            // this value is not.
            float left = InnerBounds.X + (180 * GameScreen.Scale);
            float top = InnerBounds.Y + Gap;

            AddCategory(ref left, ref top, "Movement");
            OpenTextbox(left, ref top, forward);
            OpenTextbox(left, ref top, backward);
            OpenTextbox(left, ref top, strafeLeft);
            OpenTextbox(left, ref top, strafeRight);

            // Two extra gaps separate Movement from Gravity Boots.
            top += Gap*2;
            AddCategory(ref left, ref top, "Gravity Boots");
            OpenTextbox(left, ref top, shiftUp);
            OpenTextbox(left, ref top, shiftDown);
            OpenTextbox(left, ref top, shiftLeft);
            OpenTextbox(left, ref top, shiftRight);

            left = InnerBounds.X + (int)(420 * GameScreen.Scale);
            // The right column starts again at the top.
            top = InnerBounds.Y + Gap;

            AddCategory(ref left, ref top, "Miscellaneous");
            OpenTextbox(left, ref top, inventory);
            OpenTextbox(left, ref top, flash);
            OpenTextbox(left, ref top, jetpack);
            OpenTextbox(left, ref top, dropItem);
            OpenTextbox(left, ref top, jump);
            

            Button saveButton = new Button(Font, save);
            // The Save button sits one gap in from the bottom-right corner.
            saveButton.Position = new Vector2(InnerBounds.Right - saveButton.Width - Gap,
                InnerBounds.Bottom - saveButton.Height - Gap);
            AddButton(saveButton);
        }

        public override void HandleClick(Button button)
        {
            // Only the Save button is handled, and it is matched by its text.
            if(button.Text == save)
            {
                Save();
                ExitScreen();
            }
        }

        private Textbox OpenTextbox(float left, ref float yLoc, string description)
        {
            KeyTextbox textbox = new KeyTextbox(Font)
            {
                TextFilter = Textbox.Filter.AlphaNumeric,
                TextLeft = description,
                Position = new Vector2(left, yLoc),
                Key = ActionMap.Map[GameActionsCodex[description]],
                MaxLength = 1
            };
            // The row step is truncated to whole pixels: a box 30.6 high with a gap of 10 moves
            // the next row down 40.
            yLoc += (int)(textbox.Height + Gap);
            MenuEntries.Add(textbox);
            return textbox;
        }

        private void AddCategory(ref float left, ref float top, string description)
        {
            Text text;
            MenuEntries.Add(text = new Text(Font, description) { IsEnabled = false });
            // The heading is centered on left by subtracting half its scaled width; left itself is
            // not changed, even though it is passed by ref.
            text.Position = new Vector2(left - (text.Width/2)*GameScreen.Scale, top);
            // Advances by the scaled heading height, truncated, plus one gap.
            top += (int)(text.Height * GameScreen.Scale) + Gap;
        }

        private void Save()
        {
            //assign new map to ActionMap
            foreach(var me in MenuEntries)
            {
                KeyTextbox tb = me as KeyTextbox;
                if(tb != null)
                    ActionMap.Map[GameActionsCodex[tb.TextLeft]] = tb.Key;
            }

            // Runs after every box has been copied, so the saved map holds all the new bindings.
            ActionMap.Save();
        }
    } 
}
