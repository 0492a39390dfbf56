/*
 * Holds two color tables, each mapping the six coral colors to a ColorTrait that pairs an XNA
 * color with a number. Each instance builds its own public dictionaries, so a change made through
 * one instance doesn't reach another.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Prilerel.GameObjects.Organics.Attributes.Traits
{
    public class ColorTraitCodex
    {
        public Dictionary<CoralColor, ColorTrait> CoralPrimaryLookup = new Dictionary<CoralColor, ColorTrait>()
        {
            {CoralColor.BLUE,   new ColorTrait(Microsoft.Xna.Framework.Color.Blue, 0)},
            {CoralColor.RED,    new ColorTrait(Microsoft.Xna.Framework.Color.Red, 1)},
            {CoralColor.GREEN,  new ColorTrait(Microsoft.Xna.Framework.Color.Green, 2)},
            {CoralColor.ORANGE, new ColorTrait(Microsoft.Xna.Framework.Color.DarkOrange, 3)},
            {CoralColor.PINK,   new ColorTrait(Microsoft.Xna.Framework.Color.Pink, 4)},
            {CoralColor.PURPLE, new ColorTrait(Microsoft.Xna.Framework.Color.Purple, 5)}
        };

        /// <summary>
        /// Same six colors and XNA values as the primary table, but with the numbers reversed: BLUE
        /// pairs with 5 here and 0 there, and PURPLE with 0 here and 5 there. ORANGE uses
        /// DarkOrange in both tables.
        /// </summary>
        public Dictionary<CoralColor, ColorTrait> CoralSecondaryLookup = new Dictionary<CoralColor, ColorTrait>()
        {
            {CoralColor.BLUE,   new ColorTrait(Microsoft.Xna.Framework.Color.Blue, 5)},
            {CoralColor.RED,    new ColorTrait(Microsoft.Xna.Framework.Color.Red, 4)},
            {CoralColor.GREEN,  new ColorTrait(Microsoft.Xna.Framework.Color.Green, 3)},
            {CoralColor.ORANGE, new ColorTrait(Microsoft.Xna.Framework.Color.DarkOrange, 2)},
            {CoralColor.PINK,   new ColorTrait(Microsoft.Xna.Framework.Color.Pink, 1)},
            {CoralColor.PURPLE, new ColorTrait(Microsoft.Xna.Framework.Color.Purple, 0)}
        };
    }
}
