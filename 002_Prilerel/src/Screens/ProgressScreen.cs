/*
 * Loading screen that starts a ProgressMonitor when content loads. It shows the monitor's
 * DisplayText at the viewport centre, followed by either a percentage or a cycling ellipsis. When
 * the monitor reports completion, it clears every screen, adds the monitor's Screens and disposes
 * the monitor. Updates do nothing until a Draw has found this screen Active while the manager
 * still holds screens.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens
{
    public class ProgressScreen : GameScreen
    {
        /// <summary>
        /// Milliseconds between ellipsis steps.
        /// </summary>
        private const int cursorBlinkRate = 500;

        private readonly Texture2D background = PrilerelResources.Background;
        private readonly Texture2D titleARROW = PrilerelResources.TitleCopyright;
        private readonly StringBuilder progressBuilder = new StringBuilder(15);
        /// <summary>
        /// Starting at the full rate makes the first ellipsis step fire on the first update with
        /// any elapsed time.
        /// </summary>
        private int cursorBlinkElapsed = cursorBlinkRate;
        private int ellipsesCount;
        private Vector2 textOffset;

        private bool isShown;

        public ProgressScreen(ProgressMonitor monitor)
        {
            this.Monitor = monitor;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.ProgressColor = new Color(12, 144, 246);
            this.Font = GameFonts.SmallFont;
        }

        public ProgressMonitor Monitor { get; private set; }

        public Color ProgressColor { get; set; }

        protected Vector2 Position { get; set; }
 
        public override void LoadContent()
        {
            this.CalculateTextOffset();
            base.LoadContent();
            this.Monitor.Start();
        }

        private void CalculateTextOffset()
        {
            // Measured against the widest text ("100%" or "...") so the centring offset stays
            // fixed while the text changes; the offset is half the scaled size.
            var progress = string.Format(this.Monitor.HasPercent ? "{0} 100%" : "{0}...", this.Monitor.DisplayText);
            textOffset = Font.MeasureString(progress) / 2 * Scale;
            Position = new Vector2(Viewport.Width, Viewport.Height) / 2;
        }
 
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Holds off monitor polling until Draw has seen this screen active.
            if (!isShown) return;
            UpdateScreen(gameTime);
        }

        protected virtual void UpdateScreen(GameTime gameTime)
        {
            if (this.Monitor.IsComplete)
            {
                // Clearing also removes this screen. The return stops the rest of the method from
                // touching the monitor after Dispose.
                this.ScreenManager.ClearScreens(true);
                foreach (GameScreen screen in this.Monitor.Screens)
                    this.AddScreen(screen, false);
                this.Monitor.Dispose();
                return;
            }

            if (this.Monitor.HasPercent)
            {
                progressBuilder.Set(this.Monitor.DisplayText);
                progressBuilder.Append(" ");
                progressBuilder.Append(this.Monitor.Percent);
                progressBuilder.Append("%");
            }
            else
            {
                // Every 500 ms the text is rebuilt with ellipsesCount dots and the count then
                // increases. After 4 dots the count passes 4 and resets, so the cycle is 0, 1, 2,
                // 3, 4 dots.
                this.cursorBlinkElapsed += gameTime.ElapsedGameTime.Milliseconds;
                if (this.cursorBlinkElapsed <= cursorBlinkRate) return;
                progressBuilder.Set(this.Monitor.DisplayText);
                this.cursorBlinkElapsed -= cursorBlinkRate;
                progressBuilder.Append('.', this.ellipsesCount++);
                if (this.ellipsesCount <= 4) return;
                this.ellipsesCount = 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (this.ScreenState == ScreenState.Active && this.ScreenManager.HasScreens())
                this.isShown = true;

            // Layout uses a fixed 1280x720 frame multiplied by Scale; the title is centred
            // horizontally at y 550 on its own centre point.
            var backgroundBounds = new Rectangle(0, 0, 1280, 720);

            SpriteBatch.Begin();
            SpriteBatch.Draw(background, backgroundBounds, Scale, Color.White);
            SpriteBatch.Draw(titleARROW, new Vector2(backgroundBounds.Width / 2f, 550) * Scale, null, Color.White, 0, new Vector2(titleARROW.Width / 2, titleARROW.Height / 2), Scale, SpriteEffects.None, 0);
            this.DrawProgressMarker(SpriteBatch, gameTime, backgroundBounds);
            SpriteBatch.DrawShadowString(Font, progressBuilder, Position - textOffset, Scale, Color.White, TransitionAlpha);
            SpriteBatch.End();
        }

        /// <summary>
        /// Empty hook that subclasses override to draw a progress indicator inside the layout
        /// bounds.
        /// </summary>
        protected virtual void DrawProgressMarker(SpriteBatch spriteBatch, GameTime gameTime, Rectangle bounds)
        {
        }
    }
}
