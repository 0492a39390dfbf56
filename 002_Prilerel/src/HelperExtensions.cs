/*
 * String helpers that check a name list for a case-insensitive duplicate and reduce input text to
 * file-safe, alphanumeric or bounded numeric values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Helpers;

namespace Prilerel
{
	public static class HelperExtensions
	{
        #region String Extensions

        /// <summary>
        /// Compares with the current culture and ignores case; an empty set gives false.
        /// </summary>
        public static Boolean HasDuplicate(this IEnumerable<string> set, string name)
        {
            foreach(string setName in set)
            {
                if(setName.Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

		public static string GetValidPathName(this string text, SpriteFont font, Int32 maxLength)
		{
			//escapes any illegal chars
			String illegalChars = new string(System.IO.Path.GetInvalidFileNameChars());
			// The character class matches any single invalid file-name character, and every match
			// is removed before the font check.
			var regex = new Regex(string.Format("[{0}]", Regex.Escape(illegalChars)));
			//we escape illegal chars then have the StringCleaner check for illegal/unsupported font chars
			text = StringCleaner.GetCleanString(regex.Replace(text, ""),font);
			// Truncation comes after cleaning, so the result never exceeds maxLength whatever
			// StringCleaner returns.
			if (text.Length > maxLength)
				text = text.Substring(0, maxLength);
			return text;
		}

		public static string AlphaNumeric(this string text, int maxLength)
		{
			return AlphaNumeric(text, maxLength, false);
		}

		public static string AlphaNumeric(this string text, int maxLength, bool includeSpaces)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			var sb = new StringBuilder(maxLength);
			var index = 0;
			while (index < text.Length)
			{
				// Stops once maxLength characters are kept, and the final Trim can make the result
				// shorter: " ab" with spaces allowed and maxLength 2 keeps " a" and returns "a".
				if (sb.Length >= maxLength)
					break;
				var c = text[index++];
				// char.IsLetterOrDigit also accepts non-ASCII letters and digits.
				if (char.IsLetterOrDigit(c) || (includeSpaces && c == ' '))
				{
					sb.Append(c);
				}
			}
			return sb.ToString().Trim();
		}

		public static int Numeric(this string text, int maxValue)
		{
		    int i;
		    // Returns -1 for unparsable text or values outside 1 to maxValue - 1; with maxValue
		    // 10, "9" gives 9 and "10" gives -1.
		    return int.TryParse(text, out i) && i < maxValue && i > 0 ? i : -1;
		}

        #endregion
    }
}
