/*
 * HUD panel made of health, oxygen and battery meters: LoadContent loads the shared meter
 * resources and the background, creates the three meters and sets their offsets, and Update and
 * Draw forward to each meter. Health, Oxygen and Battery read and write the meters directly, so
 * they need LoadContent to have run first. Subclasses reach the meters and background through
 * protected fields to replace or reposition them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner
{
    public class VitalsItem : HudItem
    {
        protected Texture2D _background;
        /// <summary>
        /// Protected so a subclass can swap in other meter types after base loading, as
        /// MinimalVitalItem does.
        /// </summary>
        protected VitalsMeter _healthMeter;
        protected VitalsMeter _oxygenMeter;
        protected VitalsMeter _batteryMeter;

        private Texture2D _flashlightActive, _flashlightInactive;
        private Texture2D _oxygenText;

        public VitalsItem()
        {
            OffWhenFocusLost = true;
        }

        public float Health
        {
            get { return _healthMeter.Value; }
            set { _healthMeter.Value = value; }
        }

        public float Oxygen
        {
            get { return _oxygenMeter.Value; }
            set { _oxygenMeter.Value = value; }
        }

        public float Battery
        {
            get { return _batteryMeter.Value; }
            set { _batteryMeter.Value = value; }
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _background = contentManager.Load("Health_Battery_O2_Window");
            // The static load runs before any meter instance loads its own content.
            VitalsMeter.Load(contentManager, font);
            _healthMeter = new HealthMeter();
            _healthMeter.LoadContent(contentManager, font);
            _oxygenMeter = new OxygenMeter();
            _oxygenMeter.LoadContent(contentManager, font);
            _batteryMeter = new BatteryMeter();
            _batteryMeter.LoadContent(contentManager, font);
            _flashlightActive = contentManager.Load("Flashlight_active");
            _flashlightInactive = contentManager.Load("Flashlight_inactive");
            _oxygenText = contentManager.Load("Oxygen_Text");

            // The panel's size is taken from the background texture.
            Width = _background.Width;
            Height = _background.Height;

            _healthMeter.Position = new Vector2(540f, 50f);
            _oxygenMeter.Position = new Vector2(177f, 30f);
            _batteryMeter.Position = new Vector2(800f, 30f);
        }

        public override void Update(GameTime gameTime)
        {
            _healthMeter.Update(gameTime);
            _batteryMeter.Update(gameTime);
            _oxygenMeter.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // ParentPosition is refreshed every frame so each meter is drawn against the panel's
            // current Position.
            _healthMeter.ParentPosition = Position;
            _healthMeter.Draw(spriteBatch, gameTime);
            _oxygenMeter.ParentPosition = Position;
            _oxygenMeter.Draw(spriteBatch, gameTime);
            _batteryMeter.ParentPosition = Position;
            _batteryMeter.Draw(spriteBatch, gameTime);
        }
    }
}
