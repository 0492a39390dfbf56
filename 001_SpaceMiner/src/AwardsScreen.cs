/*
 * Shows a scrollable list of every award, sorted by title, and draws the selected award's title
 * and description beside it. LoadContent fills the list and then caches the title and description
 * for the selected entry. MoveUp and MoveDown refresh that cache only when the selection really
 * moved, and DrawScreen just paints the cached strings. AwardEntry draws each row in a color that
 * shows whether the award has been earned.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Prilerel;
using Prilerel.AwardSystem;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using System.Linq;

namespace SpaceMiner
{
    public class AwardsScreen : ScrollDialog
    {
        private String _description;
        private String _title;

        public AwardsScreen()
            : base("AWARDS")
        {
            YPosition = -1;
            MaxEntries = 15;
            SelectionScroll = true;
        }

        protected override BaseBackground GetBackground()
        {
            return new AwardsBackground();
        }

        public override void LoadContent()
        {
            base.AddDisplayButton("B", "b-back");

            // Entries are sorted by AwardTitle and must all be added before base.LoadContent runs,
            // because that call selects the first one.
            foreach (var a in GameWorld.GAMEWORLD.AwardManager.AwardLookup.Values.OrderBy(x => x.AwardTitle))
            {
                MenuEntries.Add(new AwardEntry(Font, a));
            }

            base.LoadContent();

            // Called after base.LoadContent selects the first entry, so its description shows
            // before the first move.
            UpdateDescription();
        }

        protected override bool MoveDown()
        {
            var result = base.MoveDown();

            // A false result means no move happened, so the cached text still matches the
            // selection.
            if (result)
                UpdateDescription();

            return result;
        }

        protected override bool MoveUp()
        {
            var result = base.MoveUp();
            if (result)
                UpdateDescription();

            return result;
        }

        private void UpdateDescription()
        {
            var entry = CurrentEntry as AwardEntry;

            if (entry != null)
            {
                var a = entry.Awards;
                _title = a.AwardTitle;
                // An award with AwardValue 3 that is not yet earned shows "???" in place of its
                // text. Any other award has its description wrapped to 300 units times the screen
                // scale.
                _description = a.AwardValue == 3 && !a.Awarded ? "???" : WordWrapper.WrapText(Font, a.AwardDescription, 300f * GameScreen.Scale, GameScreen.Scale);
            }
            else
            {
                // When no AwardEntry is selected, both strings become null, which makes DrawScreen
                // skip the text.
                _title = _description = null;
            }
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);

            if (_title == null)
                return;

            // Positions are given in unscaled units and multiplied by GameScreen.Scale, the same
            // as the wrap width.
            SpriteBatch.DrawShadowString(Font, _title, new Vector2(670, 200) * GameScreen.Scale, GameScreen.Scale, LookAndFeel.Normal, TransitionAlpha);
            SpriteBatch.DrawShadowString(Font, _description, new Vector2(670, 300) * GameScreen.Scale, GameScreen.Scale, Color.LightGray, TransitionAlpha);
        }
    }

    public class AwardEntry : Text
    {
        #region Properties

        public Awards Awards { get; set; }

        #endregion Properties

        #region Constructors

        public AwardEntry(SpriteFont font, Awards award)
            : base(font, award.AwardTitle)
        {
            Awards = award;
        }

        #endregion Constructors

        #region Methods

        public override void Draw(MenuScreen screen, GameTime gameTime)
        {
            // Earned awards use the Hud color and unearned ones use Normal. Focus overrides both
            // with Highlight.
            var color = Awards.Awarded ? LookAndFeel.Hud : LookAndFeel.Normal;

            if (HasFocus)
                color = LookAndFeel.Highlight;

            var spriteBatch = screen.SpriteBatch;
            
            spriteBatch.DrawShadowString(Font, Text, Position, Scale, color, screen.TransitionAlpha);
        }

        #endregion Methods
    }
}
