/*
 * Describes the costs shown for a craft action and draws them as rows. CostData holds one cost
 * with its amount available. CostLine.Draw lays these out as stacked rows and returns the height
 * it used, so callers can place what follows underneath.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class CostData
    {
        public int CostValue { get; set; }

        public string Cost { get; set; }

        public int AvailableValue { get; set; }

        public string Available { get; set; }

        /// <summary>
        /// True when the cost does not exceed what is available, so a cost of 0 always counts as
        /// enough.
        /// </summary>
        public bool Enough { get { return CostValue <= AvailableValue; } }

        public string Text { get; set; }
    }

    public static class CostLine
    {
        /// <summary>
        /// For each entry it draws a cost box, then an available box if AvailableValue is zero or
        /// more, then the text, and returns the total height. For example, with a box height of 20
        /// and a scale of 1, two entries give 2 × (20 + 2) = 44.
        /// </summary>
        public static float Draw(SpriteBatch spriteBatch, IEnumerable<CostData> costData, Vector2 position, bool focus, float scale, float transitionAlpha)
        {
            // The box size is taken at the base 0.75 size, and each offset multiplies it by scale.
            var box = NumberBox.GetSize(0.75f);

            var yStart = position.Y;
            var xStart = position.X;

            var faded = focus ? Color.White : Color.Gray;
            foreach (var cost in costData)
            {
                position = new Vector2(xStart, position.Y);
                NumberBox.Draw(spriteBatch, position, cost.Cost, faded, 0.75f * scale, transitionAlpha);

                // A negative AvailableValue hides the available box, and the text then moves up
                // one box to the left.
                if (cost.AvailableValue >= 0)
                {
                    position.X += (box.X + 6) * scale;
                    NumberBox.Draw(spriteBatch, position, cost.Available, cost.CostValue <= cost.AvailableValue ? Color.Green : Color.Red, 0.75f * scale, transitionAlpha);
                }
                position.X += (box.X + 6) * scale;
                spriteBatch.DrawShadowString(GameFonts.SmallFont, cost.Text, position, 0.75f * scale, GlobalHelpers.HudBlueColor, transitionAlpha);

                position.Y += (box.Y + 2) * scale;
            }
            return position.Y - yStart;
        }
    }
}
