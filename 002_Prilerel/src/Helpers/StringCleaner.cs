/*
 * Extension method that returns a string of the same length, with every character the SpriteFont
 * cannot draw replaced by a space.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Prilerel.Helpers
{
    public static class StringCleaner
    {
        /// <summary>
        /// Replaces characters not found in the font with a space ' '
        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public static string GetCleanString(this string inputString, SpriteFont spriteFont)
        {
            char[] c = inputString.ToCharArray();
            char[] newC = new char[c.Length];
            for (int i = 0; i < c.Length; i++)
            {
                // Newlines are always kept, even if the font has no glyph for them.
                if (!spriteFont.Characters.Contains(c[i]) && c[i] != '\n')
                    newC[i] = ' ';
                else
                    newC[i] = c[i];
            }
            return new string(newC);
        }
    }
}
