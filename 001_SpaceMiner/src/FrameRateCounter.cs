/*
 * Counts frames per second. Each call to the Draw overload that takes a SpriteBatch adds one to
 * frameCounter. Update adds up elapsed game time, and once more than a second has passed it moves
 * the count into frameRate and starts a new count.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace SpaceMiner
{
    /// <summary>
    /// A simple frame rate counter.
    /// </summary>
    public class FrameRateCounter : DrawableGameComponent
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;

        int frameRate = 0;
        int frameCounter = 0;

        Vector2 position;
        Vector2 position2;
        Color color;
        Color color2;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 Position2
        {
            get { return position2; }
            set { position2 = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Color Color2
        {
            get { return color2; }
            set { color2 = value; }
        }

        private TimeSpan elapsedTime = TimeSpan.Zero;

        public FrameRateCounter(Game game, Vector2 position, Color color, Color color2, SpriteFont font)
            : base(game) 
        {   
            content = new ContentManager(game.Services, game.Content.RootDirectory);
            this.Position = position;
            // Position2 is worked out once, one pixel right of and one pixel below the given
            // position; setting Position later does not move it.
            this.Position2 = new Vector2(Position.X + 1, Position.Y + 1);
            this.Color = color;
            this.Color2 = color2;
            spriteFont = font;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Replaces the font passed to the constructor with "menufont" from the counter's own
            // ContentManager, so the constructor's font is held only until content loads.
            spriteFont = content.Load<SpriteFont>("menufont");
            
        }

        /// <summary>
        /// Unloads the counter's own ContentManager, which holds only this font. The finalizer runs
        /// this too, so it must not reach the game's content.
        /// </summary>
        protected override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            // Strictly greater, so an elapsed time of exactly one second waits for the next
            // update.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second instead of zeroing keeps the overshoot: at 1.016 s the
                // next window starts at 0.016 s.
                elapsedTime -= TimeSpan.FromSeconds(1);

                // Got to one second, computed full 'FrameRate'
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // This overload is not DrawableGameComponent.Draw(GameTime), so the count rises only
            // when other code calls it.
            frameCounter++;
        }
    }
}
