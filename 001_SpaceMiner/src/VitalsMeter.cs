/*
 * Base for the HUD vital meters. Static Load fills textures shared by all meters and must run
 * before any LoadContent, which reads the shared frame width. Update eases _currentValue toward
 * Value. GetColor treats Value below _currentValue as a drop and sets red, screen noise and
 * controller pulses. Draw then advances a pulsing trace, sends pending vibrations and low-value
 * beeps, and draws the icon, number and trace in a color smoothed through _oldColor.
 */
#region

using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;

#endregion

namespace SpaceMiner
{
	public abstract class VitalsMeter : HudItem
	{
	    /// <summary>
	    /// Each Update covers elapsed milliseconds divided by 300 of the remaining gap between
	    /// _currentValue and Value.
	    /// </summary>
	    private const int MillisecondsToTakeChange = 300;

        private static Texture2D _oldHealthTexture;
        private static Texture2D _healthTextureLeft;
        private static Texture2D _healthTextureMiddle;
        private static Texture2D _healthTextureRight;
        private static Texture2D _healthTextureGlow;

        protected static Texture2D _meterBar;
        protected static Texture2D _meterGlow;

        protected static Texture2D _healthBar;
        protected static Texture2D _oxyText;
        protected static Texture2D _batText;
        protected static Texture2D _squareTex;

        private SpriteFont _font;
        private static float baseSize;

        private static int innerOffset;
        private static int buffer;

        private readonly string _iconPath;
        protected Texture2D _icon;
        protected float _currentValue;
        /// <summary>
        /// _oldColor carries the smoothed color between frames, _tracePos is the trace phase, and
        /// vibrateCount counts the pulses still to send after a drop.
        /// </summary>
        protected Color _oldColor;
	    protected float _tracePos;
	    protected int vibrateCount;

		protected StringBuilder Text = new StringBuilder();
        
		protected VitalsMeter(string icon)
		{
			_iconPath = icon;
			Value = 100;
			// Starts white, so the first frames fade from white to the real color.
			_oldColor = Color.White;
			OffWhenFocusLost = true;
		}

		public static void Load(ContentManager contentManager, SpriteFont font)
		{
            _oldHealthTexture = contentManager.Load("HealthBarColor");

			_healthTextureLeft = contentManager.Load( "vitals-meter-level-left");
			_healthTextureMiddle = contentManager.Load("vitals-meter-level-middle");
			_healthTextureRight = contentManager.Load("vitals-meter-level-right");
			_healthTextureGlow = contentManager.Load("vitals-meter-level-glow");

			_meterBar = contentManager.Load("Individual_Meter_Frame");
			_meterGlow = contentManager.Load("Individual_Meter_Fill");

			_healthBar = contentManager.Load("ekg");
			_oxyText = contentManager.Load("Oxygen_Text");
			_batText = contentManager.Load("Battery_Text");
			_squareTex = contentManager.Load("square");
            
			// innerOffset centers the level pieces vertically in the old frame, and buffer is the
			// frame width left after both end pieces and an inner offset on each side. A 40-tall
			// frame with 30-tall pieces, for instance, gives innerOffset 5.
			innerOffset = (_oldHealthTexture.Height - _healthTextureLeft.Height) / 2;
			buffer = _oldHealthTexture.Width - _healthTextureLeft.Width - _healthTextureRight.Width - innerOffset * 2;

			baseSize = font.MeasureString("100%").X;
		}

		public override void LoadContent(ContentManager contentManager, SpriteFont font)
		{
			_icon = contentManager.Load(_iconPath);
			_font = font;
			// Needs Load to have run first, since _oldHealthTexture is static and set only there.
			Width = _oldHealthTexture.Width;
			Height = _icon.Height;
		}

	    public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
	    {
	        var targetColor = GetColor(gameTime);
	        targetColor = Color.Lerp(_oldColor, targetColor, .07f);
            _oldColor = targetColor;

	        // Trace speed is 0.5*(3 - 2*(Value/100)^3) per second, from 1.5 at Value 0 to 0.5 at
	        // 100.
	        _tracePos += (float) ((gameTime.ElapsedGameTime.TotalSeconds * .5) * (3 - 2 * Math.Pow(Value/100, 3)));
            if (_tracePos > 3)
            {
                if (vibrateCount > 0)
                {
                    vibrateCount--;
                    // One pending pulse goes out per trace cycle, stronger at low Value: clamp(1 -
                    // Value/30, 0, 1) is 1 at 0 and 0 at 30 or more.
                    SpaceMiner.GameObjects.Player.PlayerOne.vibrate.Enqueue(MathHelper.Clamp(1 - (Value / 30), 0, 1), 0.5f);
                }
                if (Value < 35)
                {
                    Cue cue = AudioManager.PlayCue(SoundType.Beep, true);
                    cue.SetVariable("Pitch", Value);
                    cue.SetVariable("Volume", Value);
                }
                // Subtracting 1 keeps the trace phase between 2 and 3 after its first pass.
                _tracePos -= 1;
            }

            spriteBatch.Draw(_icon, Position + new Vector2(-3, -26), Color.Black);
            spriteBatch.Draw(_icon, Position + new Vector2(-4, -27), targetColor);

            // The builder is cleared and refilled with the integer part of Value each frame. It is
            // then drawn twice, with a black copy one pixel down and right as a shadow.
            Text.Length = 0;
            Text.AppendNumber((int)Value);
	        spriteBatch.DrawString(GameFonts.MediumFont, Text, Position + new Vector2(21, -32), Color.Black);
            spriteBatch.DrawString(GameFonts.MediumFont, Text, Position + new Vector2(20, -33), targetColor);

	        var matrix = Matrix.Identity;
            var translation = new Vector3(this.Position.X - 6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _healthBar.Height - this.Position.Y, 0);
	        matrix = Matrix.CreateScale(_healthBar.Width+20, _healthBar.Height, 1)*Matrix.CreateTranslation(translation);

            HudEffectRenderer.Instance.DrawTrace(_healthBar, matrix, _tracePos, targetColor, gameTime);
	    }

	    protected virtual Color GetColor(GameTime gameTime)
	    {
	        // _currentValue lags behind Value, so a lower Value means the value just fell. Casting
	        // a null DecreaseColor throws, so any subclass whose value can drop must set it.
	        if (Value < _currentValue)
	        {
	            GameWorld.GAMEWORLD.doNoisePostProcess = true;
	            // A strong pulse is queued, and 5 follow-ups are granted, only once the previous
	            // batch is used up.
	            if (vibrateCount <= 0)
	            {
	                SpaceMiner.GameObjects.Player.PlayerOne.vibrate.Enqueue(1, 0.5f);
	                vibrateCount = 5;
	            }
                return (Color)DecreaseColor;
	        }
	        else
	        {
	            GameWorld.GAMEWORLD.doNoisePostProcess = false;
	            // Above 40 the color blends yellow to blue by (Value-60)/60, so 60 is yellow.
	            // Otherwise it blends red to yellow by (Value-20)/60, so 20 is red.
	            if (Value > 40)
	                return Color.Lerp(GlobalHelpers.HudYellowColor, GlobalHelpers.HudBlueColor, (Value - 60)/60);
	            else
	                return Color.Lerp(GlobalHelpers.HudRedColor, GlobalHelpers.HudYellowColor, (Value - 20)/60);
            }
	    }
        
	    public override void Update(GameTime gameTime)
        {
            if (Math.Abs(_currentValue - Value) < 0.0001) // value doesn't need to be changed
                return;

            // Going from 50 toward 80 in a 16 ms frame adds 30*16/300 = 1.6. The result is then
            // capped at 100 and snaps to Value once it is within 0.1.
            _currentValue += (Value - _currentValue)*gameTime.ElapsedGameTime.Milliseconds/MillisecondsToTakeChange;
            _currentValue = Math.Min(_currentValue, 100);

            if(Math.Abs(_currentValue - Value) < .1)
                _currentValue = Value;
        }

		public Vector2 ParentPosition { get; set; }

		/// <summary>
		/// Returns a vector 2 as an int.
		/// </summary>
		protected Vector2 IntPosition(Vector2 vector)
		{
			// The casts truncate toward zero, so 3.7 becomes 3 and -2.5 becomes -2.
			vector.X = (int) vector.X;
			vector.Y = (int) vector.Y;
			return vector;
		}

		protected Color? DecreaseColor { get; set; }
	}

	public class HealthMeter : VitalsMeter
    {
        public HealthMeter()
            : base("vitals-lifeicon")
        {
            // Supplies the red DecreaseColor that GetColor returns while health is falling.
            DecreaseColor = GlobalHelpers.HudRedColor;
        }

    }
}
