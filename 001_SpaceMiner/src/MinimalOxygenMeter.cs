/*
 * Compact oxygen readout: a shadowed blue icon, a glow bar for Value, a row of squares for the
 * player's spare tanks, and a vent fan icon tinted by the air pressure at the player's position.
 * It reuses OxygenMeter's GetColor and the color smoothing shared through _oldColor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner
{
    namespace Screens.Hud
    {
        public class MinimalOxygenMeter : OxygenMeter
        {
            public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
            {
                var targetColor = GetColor(gameTime, Value);
                targetColor = Color.Lerp(_oldColor, targetColor, .09f);
                _oldColor = targetColor;

                // draw icon
                spriteBatch.Draw(_icon, Position + new Vector2(68, -30), Color.Black);
                spriteBatch.Draw(_icon, Position + new Vector2(67, -29), GlobalHelpers.HudBlueColor);

                var tanks = SpaceMiner.GameObjects.Player.PlayerOne.GetTanks();

                // main meter
                var matrix = Matrix.Identity;
                var translation = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - ((VitalsMeter._meterBar.Height)*2) - this.Position.Y, 0);
                translation += new Vector3(0, 20, 0);
                matrix = Matrix.CreateScale(VitalsMeter._meterBar.Width, VitalsMeter._meterBar.Height, 1)*Matrix.CreateTranslation(translation);

                HudEffectRenderer.Instance.DrawTexturedGlow(VitalsMeter._meterBar, VitalsMeter._meterGlow, Value, targetColor, matrix);
                

                {
                    var i = 1;

                    
                    // Tank squares start at the bar width minus 40, 20 pixels above Position, and
                    // step 10 pixels left, so they grow leftward as the mirror of the battery row.
                    var offset = new Vector2(VitalsMeter._meterBar.Width - 40, -20);
                    foreach (var tank in tanks)
                    {
                        if (tank != SpaceMiner.GameObjects.Player.PlayerOne.Tank)
                        {
                            i++;
                            // Color blends red to blue by fill: Amount 0 is red and 100 is blue.
                            var color = Color.Lerp(GlobalHelpers.HudRedColor, GlobalHelpers.HudBlueColor, tank.Amount/100f);
                            spriteBatch.Draw(VitalsMeter._squareTex, Position + offset, color);
                            offset += new Vector2(-10, 0);
                        }
                    }

                    
                }

                // atmo density
                {
                    var density = GameWorld.GAMEWORLD.world.AirPressureAt(SpaceMiner.GameObjects.Player.PlayerOne.Position);
                    // No fan is drawn at zero or negative pressure.
                    if (density > 0)
                    {
                        // Above 10 the fan is plain green.
                        if (density > 10)
                        {
                            PrilerelResources.VentFan.Render(spriteBatch, Position + new Vector2(-30, -6), Color.Green, 0.5f, 3);
                        }
                        else if (density >= 5)
                        {
                            // From 5 to 10 it fades from yellow to green, so 7.5 gives (7.5-5)/5 =
                            // 0.5.
                            PrilerelResources.VentFan.Render(spriteBatch, Position + new Vector2(-30, -6), Color.Lerp(Color.Yellow, Color.Green, (density - 5)/5f), 0.5f, 3);
                        }
                        else
                        {
                            // Below 5 it fades from red to yellow by (density+1)/5, so 2 gives
                            // 0.6.
                            PrilerelResources.VentFan.Render(spriteBatch, Position + new Vector2(-30, -6), Color.Lerp(Color.Red, Color.Yellow, (density + 1)/5f), 0.5f, 3);
                        }
                    }
                }
            }
        }
    }

}
