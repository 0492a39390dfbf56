/*
 * Runs as a separate game that shows a failure. The constructor takes a location title and an
 * exception, LoadContent word-wraps the message and stack trace and places them below the title,
 * Draw prints the three texts with shadows on a green background, and Update exits when Back or
 * Escape is pressed. It passes no audio directory and networking off to the base constructor. Its
 * LoadContent does not call the base one, so PrilerelGame's fonts, particle system and network
 * setup are never loaded here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Screens;

namespace Prilerel
{
    public class ErrorReporter : PrilerelGame
    {
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        SpriteFont spriteFontSM;
        string titleReport = "Press Back to Exit.  An Error occured in {0}, the error is as follows";
        string primaryErrorMessage = "No Error Found";
        string stackTraceErrorMessage = string.Empty;
        Vector2 primaryErrorLoc, stackTraceErrorLoc;
        Vector2 titleReportLoc = new Vector2(100, 100);

        public ErrorReporter(string title, Exception e) : base(string.Empty, null, false)
        {
            // MonoGame DesktopGL deletes a disposed game's GL context in the next game's loop, after
            // SDL has been restarted, which crashes; the failed game's context is let go instead.
            ((System.Collections.IList)typeof(GraphicsDevice).GetField("_disposeContexts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            titleReport = string.Format(titleReport, title);
            // With a null exception the screen keeps "No Error Found" and an empty stack trace.
            if (e != null)
            {
                this.primaryErrorMessage = e.Message;
                this.stackTraceErrorMessage = e.StackTrace;
            }
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = Content.Load<SpriteFont>(@"Fonts\gamefont-md");
            spriteFontSM = Content.Load<SpriteFont>(@"Fonts\gamefont-tn");
            var temp = spriteFont.MeasureString(titleReport);
            primaryErrorMessage = WordWrapper.WrapText(spriteFont, primaryErrorMessage, 1100);
            primaryErrorLoc = titleReportLoc + new Vector2(0, temp.Y + 10);
            // StackTrace is null for an exception that was never thrown; the trace is then neither
            // wrapped, placed nor drawn.
            if (stackTraceErrorMessage != null)
            {
                stackTraceErrorMessage = WordWrapper.WrapText(spriteFontSM, stackTraceErrorMessage, 1100);
                // The trace sits under the wrapped message by the message's height in the larger
                // font plus a 10-pixel gap, the same rule that places the message under the title.
                var temp2 = spriteFont.MeasureString(primaryErrorMessage);
                stackTraceErrorLoc = primaryErrorLoc + new Vector2(0, temp2.Y + 10);
            }
            return;
        }

        protected override void Update(GameTime gameTime)
        {
            // With no controlling player set, GetValueOrDefault yields PlayerIndex.One, the enum's
            // zero value.
            PlayerIndex PI = GlobalHelpers.ControllingPlayer.GetValueOrDefault();
            if (GamePad.GetState(PI).IsButtonDown(Buttons.Back) || Keyboard.GetState(PI).IsKeyDown(Keys.Escape))
            {
                this.Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.ForestGreen);
            spriteBatch.Begin();
            spriteBatch.DrawShadowString(spriteFont, titleReport, titleReportLoc, Color.White);
            spriteBatch.DrawShadowString(spriteFont, primaryErrorMessage, primaryErrorLoc, Color.White);
            if (stackTraceErrorMessage != null)
                spriteBatch.DrawShadowString(spriteFontSM, stackTraceErrorMessage, stackTraceErrorLoc, Color.White);
            spriteBatch.End();

        }

        protected override void CleanupResources()
        {
            return;
        }
    }
}
