/*
 * Compact health readout that draws only the pulsing trace from VitalsMeter, with no icon or
 * number, and scales pulse speed and beep pitch for larger Values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner
{
    using Microsoft.Xna.Framework.Graphics;

    namespace Screens.Hud
    {
        public class MinimalHealthMeter : HealthMeter
        {
            public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
            {
                Color targetColor = GetColor(gameTime);
                targetColor = Color.Lerp(_oldColor, targetColor, .07f);
                _oldColor = targetColor;

                // Trace speed is 0.5*(3 - 2*(Value/600)^3) units per second, from 1.5 at Value 0
                // down to 0.5 at 600, so low health pulses faster.
                _tracePos += (float) ((gameTime.ElapsedGameTime.TotalSeconds*.5)*(3 - 2*Math.Pow(Value/600, 3)));
                // Each time the trace passes 3 one pulse fires and 1 is taken off, which keeps it
                // between 2 and 3 after the first cycle.
                if (_tracePos > 3)
                {
                    if (vibrateCount > 0)
                    {
                        vibrateCount--;
                        SpaceMiner.GameObjects.Player.PlayerOne.vibrate.Enqueue(MathHelper.Clamp(1 - (Value/30), 0, 1), 0.5f);
                    }
                    if (Value < 95)
                    {
                        // Beeps below 95 with pitch and volume of Value/6, so 60 gives 10.
                        Cue cue = AudioManager.PlayCue(SoundType.Beep, true);
                        cue.SetVariable("Pitch", Value/6);
                        cue.SetVariable("Volume", Value/6);
                    }
                    _tracePos -= 1;
                }
            
                var matrix = Matrix.Identity;
                var translation = new Vector3(this.Position.X - 6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - VitalsMeter._healthBar.Height - this.Position.Y, 0);
                matrix = Matrix.CreateScale(VitalsMeter._healthBar.Width + 20, VitalsMeter._healthBar.Height, 1)*Matrix.CreateTranslation(translation);

                HudEffectRenderer.Instance.DrawTrace(VitalsMeter._healthBar, matrix, _tracePos, targetColor, gameTime);
            }
        }
    }

}
