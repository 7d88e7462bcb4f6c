/*
 * Character checks for text that goes into or comes from an XML document.
 */
using System.Xml;

namespace Pritarix.Standard.Models.Xml
{
    public static class XmlPritarixConvert
    {
        /// <summary>
        /// True when every character of the text is allowed in XML 1.0 (surrogate pairs
        /// included); a null text is valid.
        /// </summary>
        public static bool VerifyXmlChars(string text)
        {
            if (text == null) return true;
            for (var i = 0; i < text.Length; i++)
            {
                if (XmlConvert.IsXmlChar(text[i])) continue;
                if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                {
                    i++;
                    continue;
                }
                return false;
            }
            return true;
        }
    }
}
