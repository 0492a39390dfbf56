/*
 * Compact battery readout: a shadowed icon, one glow bar for Value, and a row of small squares for
 * the player's other batteries. It reuses BatteryMeter's GetColor and the shared color smoothing,
 * and draws no label texture.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner
{
    namespace Screens.Hud
    {
        public class MinimalBatteryMeter : BatteryMeter
        {

            public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
            {
                var targetColor = GetColor(gameTime, Value);
                targetColor = Color.Lerp(_oldColor, targetColor, .09f);
                _oldColor = targetColor;

                // draw icon
                spriteBatch.Draw(_icon, Position + new Vector2(-10, -30), Color.Black);
                // The black copy drawn just before, one pixel up and left, shows as a shadow under
                // this green icon.
                spriteBatch.Draw(_icon, Position + new Vector2(-9, -29), GlobalHelpers.HudGreenColor);


                var batteries = SpaceMiner.GameObjects.Player.PlayerOne.GetBatteries();
                var count = batteries.Count();

                // main meter
                var matrix = Matrix.Identity;
                // Unlike the full meter, the bar is shifted by twice the bar height and then by
                // 20, with no 100-pixel horizontal offset.
                var translation = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - ((MinimalBatteryMeter._meterBar.Height)*2) - this.Position.Y, 0);
                translation += new Vector3(0, 20, 0);
                matrix = Matrix.CreateScale(MinimalBatteryMeter._meterBar.Width, MinimalBatteryMeter._meterBar.Height, 1)*Matrix.CreateTranslation(translation);

                HudEffectRenderer.Instance.DrawTexturedGlow(MinimalBatteryMeter._meterBar, MinimalBatteryMeter._meterGlow, Value, targetColor, matrix);

                {
                    var i = 1;

                    // Squares start at the bar's width minus 70, 20 pixels above Position, and
                    // step 10 pixels right for each extra battery, so the row grows rightward.
                    var offset = new Vector2(VitalsMeter._meterBar.Width - 70, -20);
                    foreach (var battery in batteries)
                    {
                        if (battery != SpaceMiner.GameObjects.Player.PlayerOne.Battery)
                        {
                            i++;
                            // Square color blends red to green by charge: 0% is red, 50% is
                            // halfway and 100% is green.
                            var color = Color.Lerp(GlobalHelpers.HudRedColor, GlobalHelpers.HudGreenColor, battery.PercentPower/100f);
                            spriteBatch.Draw(MinimalBatteryMeter._squareTex, Position + offset, color);
                            offset += new Vector2(10, 0);
                        }
                    }
                            
                }

            }
        }
    }

}
