/*
 * Offers XML helpers in two layers. The first loads a document or its root from a stream and reads
 * raw attributes. The second reads typed attributes, either as Try methods that report success
 * through a bool, or as Get methods that fall back to a default. Each Get method calls its Try
 * counterpart, which calls GetAttribute and then a culture-invariant parse, so a missing attribute
 * and an unparseable one end the same way.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace SpaceMiner
{
    public static class XmlUtils
    {
        /// <summary>
        /// A null stream gives null, and GetRoot passes that on. Otherwise the position is reset,
        /// which throws NotSupportedException on a stream that cannot seek.
        /// </summary>
        public static XDocument Load(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            // reset to start of stream if it has been read from before
            stream.Position = 0;
            return XDocument.Load(stream);
        }

        public static XElement GetRoot(Stream stream)
        {
            XDocument xdoc = XmlUtils.Load(stream);
            if (xdoc == null)
            {
                return null;
            }
            return xdoc.Root;
        }

        public static bool TryGetBool(this XElement element, string attribute, out bool value)
        {
            // Boolean.TryParse accepts "true" or "False" in any letter case, with surrounding
            // whitespace allowed, but "1" and "yes" fail and leave value false.
            value = false;
            string attr = element.GetAttribute(attribute);
            if (attr != null && Boolean.TryParse(attr, out value))
            {
                return true;
            }
            return false;
        }

        public static bool TryGetLong(this XElement element, string attribute, out long value)
        {
            value = 0;
            string attr = element.GetAttribute(attribute);

            // NumberStyles.Any allows signs, thousands separators, currency symbols, parentheses
            // and whitespace, so "1,000" parses to 1000 under the invariant culture.
            NumberStyles styles = NumberStyles.Any;
            IFormatProvider provider = CultureInfo.InvariantCulture;

            if (attr != null && long.TryParse(attr, styles, provider, out value))
            {
                return true;
            }
            return false;
        }

        public static bool TryGetInt(this XElement element, string attribute, out int value)
        {
            value = 0;
            string attr = element.GetAttribute(attribute);

            NumberStyles styles = NumberStyles.Any;
            IFormatProvider provider = CultureInfo.InvariantCulture;

            // A value outside the Int32 range, such as "3000000000", makes TryParse fail, so the
            // result is false and value is 0.
            if (attr != null && Int32.TryParse(attr, styles, provider, out value))
            {
                return true;
            }
            return false;
        }

        public static bool TryGetDouble(this XElement element, string attribute, out double value)
        {
            value = 0;
            string attr = element.GetAttribute(attribute);

            NumberStyles styles = NumberStyles.Any;
            // The invariant culture always reads '.' as the decimal point, so "1.5" means one and
            // a half on any machine locale.
            IFormatProvider provider = CultureInfo.InvariantCulture;

            if (attr != null && Double.TryParse(attr, styles, provider, out value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passing a null default is what lets the Try methods tell a missing attribute apart from
        /// an empty one.
        /// </summary>
        public static string GetAttribute(this XElement element, string attribute)
        {
            return element.GetAttribute(attribute, null);
        }

        public static string GetAttribute(this XElement element, string attribute, string defaultValue)
        {
            XAttribute attr = element.Attribute(attribute);
            if (attr == null)
            {
                return defaultValue;
            }
            return attr.Value;
        }

        public static bool GetBoolAttribute(this XElement element, string attribute)
        {
            return element.GetBoolAttribute(attribute, false);
        }

        /// <summary>
        /// Returns the default both when the attribute is missing and when its text does not parse.
        /// </summary>
        public static bool GetBoolAttribute(this XElement element, string attribute, bool defaultValue)
        {
            bool result;
            if (!element.TryGetBool(attribute, out result))
            {
                return defaultValue;
            }
            return result;
        }
        public static int GetIntAttribute(this XElement element, string attribute)
        {
            return element.GetIntAttribute(attribute, 0);
        }


        public static int GetIntAttribute(this XElement element, string attribute, int defaultValue)
        {
            int result;
            if (!element.TryGetInt(attribute, out result))
            {
                return defaultValue;
            }
            return result;
        }

        public static long GetLongAttribute(this XElement element, string attribute)
        {
            return element.GetLongAttribute(attribute, 0);
        }

        public static long GetLongAttribute(this XElement element, string attribute, long defaultValue)
        {
            long result;
            if (!element.TryGetLong(attribute, out result))
            {
                return defaultValue;
            }
            return result;
        }

        public static double GetDoubleAttribute(this XElement element, string attribute)
        {
            return element.GetDoubleAttribute(attribute, 0);
        }

        public static double GetDoubleAttribute(this XElement element, string attribute, double defaultValue)
        {
            double result;
            if (!element.TryGetDouble(attribute, out result))
            {
                return defaultValue;
            }
            return result;
        }

        public static float GetFloatAttribute(this XElement element, string attribute)
        {
            return element.GetFloatAttribute(attribute, 0);
        }

        public static float GetFloatAttribute(this XElement element, string attribute, float defaultValue)
        {
            // Parses as double and then narrows to float, so precision beyond float is lost and
            // values beyond float's range become infinity.
            double result;
            if (!element.TryGetDouble(attribute, out result))
            {
                return defaultValue;
            }
            return (float)result;
        }
    }
}
