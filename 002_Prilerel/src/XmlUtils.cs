/*
 * Loads XML from a stream and reads typed attribute values from XElement nodes through extension
 * methods. Load rewinds the stream and parses it with DTD processing ignored and no resolver,
 * returning null for a null stream; GetRoot returns the root element or null. Each TryGet method
 * starts from zero or false, fetches the attribute text with GetAttribute and parses it, using
 * NumberStyles.Any and the invariant culture for numbers. The Get methods wrap these and return a
 * default, zero or false unless one is given, when the attribute is missing or does not parse.
 * GetFloatAttribute parses as double and narrows the result to float.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Prilerel
{
    /// <summary>
    /// Helper functions
    /// </summary>
    public static class XmlUtils
    {
        /// <summary>
        /// Loads an XML document from the start of a stream
        /// </summary>
        public static XDocument Load(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            // Rewinds to the start, so the stream must support seeking and any earlier read
            // position is discarded.
            stream.Position = 0;
            // Ignoring DTDs and passing no resolver keeps the reader from processing document type
            // declarations or fetching external resources.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // Disposing the reader leaves the stream open, since XmlReaderSettings defaults
            // CloseInput to false.
            using (var reader = XmlReader.Create(stream, settings))
            {
                return XDocument.Load(reader);
            }
        }

        public static XElement GetRoot(Stream stream)
        {
            var xml = Load(stream);
            if (xml == null)
            {
                return null;
            }
            return xml.Root;
        }

        #region "TryGet"
        public static bool TryGetBool(this XElement element, string attribute, out bool value)
        {
            value = false;

            string attr = element.GetAttribute(attribute);
            // attr is null when the attribute is missing, so the parse is skipped and false is
            // returned with value still false.
            if (attr != null)
            {
                // bool.TryParse ignores case and surrounding whitespace, so " TRUE " parses, while
                // "1" fails and leaves value false.
                if (bool.TryParse(attr, out value)) { return true; }
            }

            return false;
        }

        public static bool TryGetLong(this XElement element, string attribute, out long value)
        {
            value = 0;

            string attr = element.GetAttribute(attribute);
            if (attr != null)
            {
                // NumberStyles.Any admits signs, thousands separators, a decimal point and an
                // exponent, so "1,000" gives 1000, while "1.5" fails because an integer type
                // cannot hold the fraction.
                if (long.TryParse(attr, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) { return true; }
            }

            return false;
        }

        public static bool TryGetInt(this XElement element, string attribute, out int value)
        {
            value = 0;

            string attr = element.GetAttribute(attribute);
            if (attr != null)
            {
                // A value outside the int range fails the parse and leaves value 0.
                if (int.TryParse(attr, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) { return true; }
            }

            return false;
        }

        public static bool TryGetDouble(this XElement element, string attribute, out double value)
        {
            value = 0;

            string attr = element.GetAttribute(attribute);
            if (attr != null)
            {
                // The invariant culture makes a period the decimal separator whatever the
                // machine's locale, so "2.5" gives 2.5.
                if (double.TryParse(attr, NumberStyles.Any, CultureInfo.InvariantCulture, out value)) { return true; }
            }

            return false;
        }
        #endregion

        #region "Get"
        /// <summary>
        /// Gets the attribute of an element as a string. Returns null if element doesn't exist.
        /// </summary>
        public static string GetAttribute(this XElement element, string attribute)
        {
            // Passes null as the default, so a missing attribute yields null.
            return element.GetAttribute(attribute, null);
        }

        /// <summary>
        /// Gets the attribute of an element as a string. If attribute doesn't exist, returns default value.
        /// </summary>
        public static string GetAttribute(this XElement element, string attribute, string defaultValue)
        {
            XAttribute a = element.Attribute(attribute);
            // An attribute that is present but empty returns an empty string, not defaultValue.
            return a != null ? a.Value : defaultValue;
        }


        public static bool GetBoolAttribute(this XElement element, string attribute)
        {
            return element.GetBoolAttribute(attribute, false);
        }

        public static bool GetBoolAttribute(this XElement element, string attribute, bool defaultValue)
        {
            bool value;
            // Missing and unparsable attributes both fall back to defaultValue; the caller cannot
            // tell the two cases apart.
            if (!element.TryGetBool(attribute, out value))
            {
                return defaultValue;
            }
            return value;
        }


        public static int GetIntAttribute(this XElement element, string attribute)
        {
            return element.GetIntAttribute(attribute, 0);
        }

        public static int GetIntAttribute(this XElement element, string attribute, int defaultValue)
        {
            int value;
            // For example, uniqueID="12" gives 12, while uniqueID="abc" or no attribute gives
            // defaultValue.
            if (!element.TryGetInt(attribute, out value))
            {
                return defaultValue;
            }
            return value;
        }


        public static long GetLongAttribute(this XElement element, string attribute)
        {
            return element.GetLongAttribute(attribute, 0);
        }

        public static long GetLongAttribute(this XElement element, string attribute, long defaultValue)
        {
            long value;
            if (!element.TryGetLong(attribute, out value))
            {
                return defaultValue;
            }
            return value;
        }


        public static double GetDoubleAttribute(this XElement element, string attribute)
        {
            return element.GetDoubleAttribute(attribute, 0);
        }

        public static double GetDoubleAttribute(this XElement element, string attribute, double defaultValue)
        {
            double value;
            if (!element.TryGetDouble(attribute, out value))
            {
                return defaultValue;
            }
            return value;
        }

        public static float GetFloatAttribute(this XElement element, string attribute)
        {
            return element.GetFloatAttribute(attribute, 0f);
        }

        public static float GetFloatAttribute(this XElement element, string attribute, float defaultValue)
        {
            double value;
            if (!element.TryGetDouble(attribute, out value))
            {
                return defaultValue;
            }
            // Narrowing can lose precision and turns magnitudes beyond float's range into
            // infinity, so 1e40 becomes positive infinity.
            return (float)value;
        }

        #endregion
    }
}
