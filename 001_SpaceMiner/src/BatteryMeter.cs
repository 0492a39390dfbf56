/*
 * Draws the battery HUD block: a label texture, one glow meter for Value, and a smaller glow meter
 * for each of the player's other batteries. The meter color eases toward the target from GetColor
 * through _oldColor, the smoothing state inherited from VitalsMeter.
 */
#region

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;

#endregion

namespace SpaceMiner
{
    public class BatteryMeter : VitalsMeter
    {
        public BatteryMeter() : base("vitals-batteryicon")
        {
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var targetColor = GetColor(gameTime, Value);
            // Each frame closes 9% of the gap between last frame's color and the target, so a
            // switch to the flashing low-charge red fades in over several frames.
            targetColor = Color.Lerp(_oldColor, targetColor, .09f);
            _oldColor = targetColor;

            // draw text
            spriteBatch.Draw(_batText, Position, null, GlobalHelpers.HudGreenColor, 0, new Vector2(0, 3), 1, SpriteEffects.None, 1);
            
            var batteries = SpaceMiner.GameObjects.Player.PlayerOne.GetBatteries();
            var count = batteries.Count();
            
            // main meter
            var matrix = Matrix.Identity;
            // The vertical placement comes from the viewport height less the bar height and
            // Position.Y, and the main bar sits 100 pixels right of Position.
            var translation = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - this.Position.Y, 0);
            translation += new Vector3(100, 0, 0);
            matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1)*Matrix.CreateTranslation(translation);

            HudEffectRenderer.Instance.DrawTexturedGlow(_meterBar, _meterGlow, Value, targetColor, matrix);

            {
                var i = 1;
                foreach (var battery in batteries)
                {
                    // The active battery is skipped, so only the others get small meters.
                    if (battery != SpaceMiner.GameObjects.Player.PlayerOne.Battery)
                    {
                        i++;
                        matrix = Matrix.Identity;
                        translation = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - this.Position.Y, 0);
                        // i starts at 1 and is bumped before use, so the first extra battery gets
                        // i=2, which is x offset 200 on row 0. Then i=3 gives x 0 and y -20, and
                        // i=4 gives x 100 and y -20, so rows of three sit 20 pixels apart.
                        translation += new Vector3(100*(i%3), -20*(i/3), 0);
                        matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1)*Matrix.CreateTranslation(translation);

                        var color = GetColor(gameTime, battery.PercentPower);
                        HudEffectRenderer.Instance.DrawTexturedGlow(_meterBar, _meterGlow, battery.PercentPower, color, matrix);
                    }
                }
            }
            
        }

        protected Color GetColor(GameTime gameTime, float ammount)
        {
            // At or below 20 the color is red, with an alpha from the game clock's millisecond
            // part mod 255. For example 600 ms gives 90, so the alpha cycles several times a
            // second.
            if (ammount > 20f)
            {
                return GlobalHelpers.HudGreenColor;
            }
            var c = Color.Red;
            c.A = (byte) (gameTime.TotalGameTime.Milliseconds%255);
            return c*c.A;
        }
    }

}
