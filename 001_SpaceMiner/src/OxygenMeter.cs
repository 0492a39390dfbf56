/*
 * Draws the full oxygen HUD block: the oxygen label, one glow meter for Value, and a smaller glow
 * meter for each tank other than the player's active one. Layout and color smoothing match
 * BatteryMeter, with blue in place of green and tank Amount in place of battery charge.
 */
#region

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;

#endregion

namespace SpaceMiner
{
    public class OxygenMeter : VitalsMeter
    {
        public OxygenMeter() : base("vitals-o2icon")
        {
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var targetColor = GetColor(gameTime, Value);
            // Color moves 9% of the way toward the target each frame through _oldColor, so changes
            // fade in.
            targetColor = Color.Lerp(_oldColor, targetColor, .09f);
            _oldColor = targetColor;

            // draw text
            spriteBatch.Draw(_oxyText, Position, null, GlobalHelpers.HudBlueColor, 0, new Vector2(0, 3), 1, SpriteEffects.None, 1);

            var tanks = SpaceMiner.GameObjects.Player.PlayerOne.GetTanks();
            
            // main meter
            var matrix = Matrix.Identity;
            var translation = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - this.Position.Y, 0);
            // The main meter goes 100 pixels right of Position, and its Y comes from the viewport
            // height less the bar height and Position.Y.
            translation += new Vector3(100, 0, 0);
            matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1)*Matrix.CreateTranslation(translation);

            HudEffectRenderer.Instance.DrawTexturedGlow(_meterBar, _meterGlow, Value, targetColor, matrix);
            
            {
                var i = 1;
                foreach (var tank in tanks)
                {
                    if (tank != SpaceMiner.GameObjects.Player.PlayerOne.Tank)
                    {
                        i++;
                        matrix = Matrix.Identity;
                        translation = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - this.Position.Y, 0);
                        // i is 2 for the first spare tank, giving x 200 on the main row. Then 3, 4
                        // and 5 fill x 0, 100 and 200 one row over at y -20, and further rows of
                        // three follow.
                        translation += new Vector3(100*(i%3), -20*(i/3), 0);
                        matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1)*Matrix.CreateTranslation(translation);

                        var color = GetColor(gameTime, tank.Amount);
                        HudEffectRenderer.Instance.DrawTexturedGlow(_meterBar, _meterGlow, tank.Amount, color, matrix);
                    }
                }
            }

        }

        protected Color GetColor(GameTime gameTime, float ammount)
        {
            // Above 20 the meter is steady blue. At or below 20 it is red, with alpha cycling
            // through the game clock's milliseconds mod 255.
            if (ammount > 20f)
            {
                return GlobalHelpers.HudBlueColor;
            }
            else
            {
                var c = Color.Red;
                c.A = (byte)(gameTime.TotalGameTime.Milliseconds % 255);
                return c * (float)c.A;
            }
        }
    }
}
