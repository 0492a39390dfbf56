/*
 * Compact variant of the vitals panel: it runs the full VitalsItem loading, then swaps in minimal
 * health, oxygen and battery meters and places them at its own offsets. Its size still comes from
 * the background the base loaded, so base.LoadContent must run first.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework;

namespace SpaceMiner.Screens.Hud
{
    public class MinimalVitalItem : VitalsItem
    {
        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            base.LoadContent(contentManager, font);

            _oxygenMeter = new MinimalOxygenMeter();
            _oxygenMeter.LoadContent(contentManager, font);
            _batteryMeter = new MinimalBatteryMeter();
            _batteryMeter.LoadContent(contentManager, font);
            _healthMeter = new MinimalHealthMeter();
            _healthMeter.LoadContent(contentManager, font);

            Width = _background.Width;
            Height = _background.Height;

            _healthMeter.Position = new Vector2(540f, 5f);
            _oxygenMeter.Position = new Vector2(430f, 35f);
            _batteryMeter.Position = new Vector2(770f, 35f);

        }

    }
}
