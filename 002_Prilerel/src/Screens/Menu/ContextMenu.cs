/*
 * Shows a pop-up list of text choices at a given screen position, stacked vertically inside a
 * white box with a black outline. The box grows in over TimeMs milliseconds, and the entries are
 * drawn only once that time has passed. Choosing an entry passes its text to the parent screen's
 * SelectContext and closes the menu. Moving the mouse out of the box plus a margin also closes it,
 * and disposing the menu clears the parent's HasContext flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.Screens.Menu.MenuItems;
using WinLogger = Prilerel.Logger;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu
{
    public class ContextMenu : BaseDialog
    {
        private MenuScreen _parentScreen;
        private Vector2 inputPos;
        private Rectangle contextSize;
        private Rectangle mouseSize;
        private int totalTime;
        protected int TimeMs { get; set; }

        public ContextMenu(MenuScreen screen, Vector2 position) : base(string.Empty)
        {
            _parentScreen = screen;
            inputPos = position;
            this.TimeMs = 250;
            this.ShowClose = false;
        }

        protected override BaseBackground GetBackground()
        {
            return new BlankBackground();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // With no entries the layout is skipped, so contextSize and mouseSize stay empty
            // rectangles; Contains is then false for every point and the first mouse handling
            // closes the menu.
            if (!MenuEntries.Any())
            {
                return;
            }
            var padding = 4 * GameScreen.Scale;
            // Width is the widest entry in unscaled units plus 40; a widest entry of 100 at Scale
            // 1 gives 140.
            SetWidth(MenuEntries.Max(entry => entry.Width) / GameScreen.Scale + 40);
            float entryStep = MenuEntries[0].Height + padding;
            float x = inputPos.X;
            float y = inputPos.Y;
            foreach (var entry in MenuEntries.OfType<ContextEntry>())
            {
                entry.SetWidth(Width);
                entry.Position = new Vector2(x, y);
                y += entryStep;
            }
            // At Scale 1 with three entries 20 high, the step is 24, the stack is 72 and the
            // height is 72 - 4 = 68.
            this.SetHeight((int) ((y - inputPos.Y)/GameScreen.Scale) - padding);
            contextSize = new Rectangle((int)inputPos.X, (int)inputPos.Y, this.Width, this.Height);
            mouseSize = contextSize;
            int margin = (int) ((float) 10f * GameScreen.Scale);
            // The mouse area is the box grown by 10 * Scale on every side, so the pointer can
            // drift slightly outside before HandleMouseMenu closes the menu.
            mouseSize.Inflate(margin, margin);
        }

        /// <summary>
        /// Entries must be added before LoadContent runs, since only LoadContent positions them and
        /// sizes the box.
        /// </summary>
        public void AddText(IEnumerable<string> text)
        {
            foreach (string str in text)
            {
                var contextEntry = new ContextEntry(this.Font, str);
                contextEntry.OnSelected += (sender, e) =>
                {
                    _parentScreen.SelectContext(contextEntry.Text);
                    ExitScreen();
                };
                MenuEntries.Add(contextEntry);
            }
        }

        protected bool ShowMenu { get; set; }

        protected override void DrawScreen(GameTime gameTime)
        {
            float slope = 1f;
            // Milliseconds is only the millisecond part of the elapsed time, added as an int. At
            // 125 of 250 ms the slope is 0.5; from 250 ms on it stays 1 and ShowMenu turns on.
            totalTime += gameTime.ElapsedGameTime.Milliseconds;
            if (totalTime < TimeMs)
            {
                slope = ((float)totalTime) / TimeMs;
            }
            else
            {
                ShowMenu = true;
            }
            SpriteBatch.FillRect(PrilerelResources.Blank, contextSize, slope, Color.White * this.TransitionAlpha);
            SpriteBatch.DrawRect(contextSize, 1, slope, Color.Black * this.TransitionAlpha);
        }

        protected override void DrawMenu(GameTime gameTime)
        {
            if (!this.ShowMenu)
            {
                return;
            }
            base.DrawMenu(gameTime);
        }

        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            if (!this.mouseSize.Contains((int)MousePos.X, (int)MousePos.Y))
            {
                ExitScreen();
                return false;
            }
            return base.HandleMouseMenu(gameTime, clicked);
        }

        protected override void Dispose()
        {
            base.Dispose();
            _parentScreen.HasContext = false;
            _parentScreen = null;
        }
    }
}
