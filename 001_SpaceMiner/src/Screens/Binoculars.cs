/*
 * Full-screen binocular overlay that draws scan lines, a frame, and two animated line meters. A
 * timer raises a flag every 50 delay units, and UpdateScreen consumes the flag to step the meter
 * sprite sheet one frame. Draw renders the meters only when updates are not ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class Binoculars : CoverScreen
    {        
        Texture2D background;
        Texture2D textureFrame;
        Texture2D animTexture;        
        Rectangle destinationRect;
        int currentAnimImage;
        bool animate;
        Rectangle rightMeterDestination;
        Rectangle leftMeterDestination;
        readonly Timer timer;
        Texture2D exitImage;
        Vector2 exitPosition;

        /// <summary>
        /// LoadContent builds every overlay asset path from Folder, so a derived screen must set
        /// Folder and AnimationImages before content loads.
        /// </summary>
        protected string Folder { get; set; }
        protected int AnimationImages { get; set; }

        public Binoculars()
        {
            Folder = "Binoculars/Standard";
            AnimationImages = 80;
            timer = new Timer
            {
                Delay = 50,
                OnTime = () => { animate = true; }
            };            
        }

        public override void LoadContent()
        {
            background = Content.Load<Texture2D>(string.Format("{0}/Binoculars_Scan_Lines", Folder));
            textureFrame = Content.Load<Texture2D>(string.Format("{0}/Binoculars_Frame", Folder));            
            animTexture = Content.Load<Texture2D>(string.Format("{0}/Binoc_Line_Meter_SpriteSheet", Folder));           
            // The meter positions are fixed on a 1280-wide layout, left and right of the view.
            leftMeterDestination = new Rectangle(117, 212, 30, 210);
            rightMeterDestination = new Rectangle(1134, 212, 30, 210);

            exitImage = Content.Load<Texture2D>("ButtonTextures/b-exit");
            // The exit button is centered horizontally on the 1280-pixel layout.
            var x = (1280 - exitImage.Width)/ 2;
            exitPosition = new Vector2(x, 640);

            base.LoadContent();
        }
        protected override void UpdateScreen(GameTime gameTime)
        {                              
            timer.Update(gameTime);
            if (animate)
            {
                animate = false;
                // Frames wrap to 0 after the last one. Each frame is a 30×210 cell along the
                // sheet, so frame 3 starts at x 90.
                if (++currentAnimImage == AnimationImages)
                    currentAnimImage = 0;
                destinationRect = new Rectangle(30 * currentAnimImage, 0, 30, 210);
            }            
        }

        public override void Draw(GameTime gameTime)
        {
            var tintColor = Color.White * TransitionAlpha;
            SpriteBatch.Begin();            
            SpriteBatch.Draw(background, Vector2.Zero, Scale, tintColor);
            SpriteBatch.Draw(textureFrame, Vector2.Zero, Scale, tintColor);



            // Both meters share one source rectangle, so they always show the same frame.
            if (!IgnoreUpdate)
            {
                SpriteBatch.Draw(animTexture, leftMeterDestination, destinationRect, Scale, tintColor);
                SpriteBatch.Draw(animTexture, rightMeterDestination, destinationRect, Scale, tintColor);
            }
            SpriteBatch.End();
        }
    }
}
