/*
 * Breaks text into lines that fit a width, using SpriteFont measurements. The string WrapText
 * overloads split the text on newlines and then on spaces, and start a new line before any word
 * that would pass the width. The StringBuilder overloads wrap a copy and write the result back
 * through Set. The overloads that take a scale divide the width by it before measuring. WrapChars
 * breaks between any two characters. WrapWord appends the original into a target one character at
 * a time, and when the target grows wider than the bounds it moves the break back to the start of
 * the current word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens
{
    public static class WordWrapper
    {
        public static void WrapText(SpriteFont font, StringBuilder text, float maxLineWidth, float scale)
        {
            // A width of 300 at scale 1.5 becomes 200 unscaled units, matching measurements taken
            // at scale 1.
            var scaled = maxLineWidth / scale;
            WrapText(font, text, scaled);
        }

        public static void WrapText(SpriteFont spriteFont, StringBuilder text, float maxLineWidth)
        {
            text.Set(WrapText(spriteFont, text.ToString(), maxLineWidth));
        }

        /// <summary>
        /// A single shared buffer, reused by Measure so that no new string is made for each
        /// character.
        /// </summary>
        static StringBuilder _singleChar = new StringBuilder(" ");

        static Vector2 Measure(this SpriteFont spriteFont, char c)
        {
            _singleChar[0] = c;
            return spriteFont.MeasureString(_singleChar);
        }


        public static string WrapText(SpriteFont spriteFont, string text, float maxLineWidth, float scale)
        {
            var scaled = maxLineWidth/scale;
            return WrapText(spriteFont, text, scaled);
        }

        /// <summary>
        /// Each input line is wrapped on its own and ends with '\n', and each word keeps a trailing
        /// space, so the result always ends with a newline.
        /// </summary>
        public static string WrapText(SpriteFont spriteFont, string text, float maxLineWidth)
        {
            var strBuilder = new StringBuilder();

            var lines = text.Split('\n');

            foreach (var subString in lines)
            {
                var subStrings = subString.Split(' ');
                var spaceWidth = spriteFont.MeasureString(" ").X;

                var totalWidth = 0F;
                foreach (var word in subStrings)
                {
                    var wordWidth = spriteFont.MeasureString(word + " ");

                    // The test is strict, and the running width grows by the word-plus-space width
                    // and then one more space. A word measuring 40 with a space of 10 adds 60 to
                    // totalWidth.
                    if (totalWidth + wordWidth.X < maxLineWidth)
                    {
                        strBuilder.Append(word + " ");
                        totalWidth += wordWidth.X + spaceWidth;
                    }
                    else
                    {
                        // The overflowing word begins the new line, so totalWidth restarts from
                        // that word's width alone. A word too wide on an empty line still gets a
                        // break before it.
                        strBuilder.Append("\n" + word + " ");
                        totalWidth = wordWidth.X + spaceWidth;
                    }
                }
                strBuilder.Append("\n");
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Adds a break before any character that would push the line past width, with no regard
        /// for words. With characters 8 wide and a width of 20, the third character would reach 24,
        /// so lines hold two characters.
        /// </summary>
        public static string WrapChars(SpriteFont font, string startString, float width)
        {
            var sBuilder = new StringBuilder();
            float totalWidth = 0.0f;

            foreach (var ch in startString)
            {
                if (totalWidth + Measure(font, ch).X > width)
                {
                    sBuilder.Append('\n');
                    totalWidth = 0.0f;
                }

                totalWidth += Measure(font, ch).X;
                sBuilder.Append(ch);
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// WrapWord inserts this pair as its line break, and its length of 2 is used to find the
        /// character after an inserted break.
        /// </summary>
        public static char[] NewLine = new[] { '\r', '\n' };

        /// <summary>
        /// Appends to target without clearing it. The line width is measured again from the whole
        /// target on every character at scale 1, and only bounds.Width is used.
        /// </summary>
        public static void WrapWord(StringBuilder original, StringBuilder target, SpriteFont font, Rectangle bounds, float scale)
        {
            var beginWordPos = -1;
            var lineWidth = 0.0f;
            var totalWidth = 0.0f;

            float wordWidth;

            // characters per line....
            for ( var i = 0; i < original.Length; i++ )
            {
                var ch = original[i];
                // Each character counts its scaled width plus 4. totalWidth therefore adds up the
                // width since the last whitespace or break.
                wordWidth = Measure(font, ch).X * scale + 4.0f;
                lineWidth = font.MeasureString(target).X;
                totalWidth += wordWidth;

                // Line breaks already in the original are copied through and reset the word
                // tracking.
                if ( ch == '\r' || ch == '\n' )
                {
                    totalWidth = 0.0f;
                    lineWidth = 0.0f;
                    beginWordPos = -1;
                }
                else
                {
                    // Once the target is wider than the bounds, a whitespace character becomes the
                    // break itself and is dropped, because of the continue.
                    if ( lineWidth > bounds.Width )
                    {
                        if ( char.IsWhiteSpace(ch) )
                        {
                            target.Append(NewLine);
                            beginWordPos = -1;
                            lineWidth = 0.0f;
                            totalWidth = 0.0f;
                            continue;
                        }
                        else
                        {
                            // The break goes at the start of the current word, and the next
                            // character, the whitespace that ended the previous word, is removed.
                            // With no whitespace since the last break, it goes before this character.
                            if ( beginWordPos < 0 )
                                target.Append(NewLine);
                            else
                            {
                                // For target "hello world", beginWordPos is 5, the index of the
                                // space. The insert gives "hello\r\n world", and removing index 7
                                // drops the space, giving "hello\r\nworld".
                                target.Insert(beginWordPos, NewLine);
                                target.Remove(beginWordPos + NewLine.Length, 1);
                            }
                            beginWordPos = -1;
                            lineWidth = totalWidth;
                            totalWidth = 0.0f;
                        }
                    }
                    else
                    {
                        if ( char.IsWhiteSpace(ch) )
                        {
                            // Records the index where this whitespace is about to be appended,
                            // which is where a later break would go.
                            beginWordPos = target.Length;
                            totalWidth = 0.0f;
                        }
                    }
                }

                target.Append(ch);
            }
        }
    }
}
