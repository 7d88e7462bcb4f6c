/*
 * Strips and checks XML-invalid characters and converts objects to XML text and back with
 * XmlSerializer. Serialization writes to a StringWriter through an XmlWriter. The
 * NoXmlDeclarationAndCheck pair shares static settings that drop the declaration and namespaces
 * and skip character checks, so text written by one is read back by the other. Every method
 * catches all exceptions and returns null, empty or default, so a caller cannot tell a failure
 * from empty input.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Pritarix.Standard.Models.Xml;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class XmlExtension
    {
        /// <summary>
        /// With CheckCharacters off, the writer does not throw on characters XML forbids, and
        /// Indent puts elements on separate lines.
        /// </summary>
        private static readonly XmlWriterSettings _xmlWriterSettingsWithNoXmlDeclarationAndCheck = new XmlWriterSettings()
        {
            OmitXmlDeclaration = true,
            CheckCharacters = false,
            Encoding = Encoding.ASCII,
            Indent = true
        };

        private static readonly XmlReaderSettings _xmlReaderSettingsWithNoCheck = new XmlReaderSettings()
        {
            CheckCharacters = false
        };

        /// <summary>
        /// One empty prefix mapped to an empty namespace stops XmlSerializer from adding its
        /// default xmlns:xsi and xmlns:xsd attributes to the root.
        /// </summary>
        private static readonly XmlSerializerNamespaces _noXmlNamespaces = new XmlSerializerNamespaces(new[]
        {
            new XmlQualifiedName("", "")
        });

        public static string RemoveInvalidXmlChars(this string text)
        {
            if (text == null)
                return text;
            if (text.Length == 0)
                return text;
            StringBuilder? builder = null;
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], c))
                {
                    builder?.Append(c).Append(text[i + 1]);
                    i++;
                    continue;
                }
                if (XmlConvert.IsXmlChar(c))
                {
                    builder?.Append(c);
                    continue;
                }
                if (builder is null)
                {
                    builder = new StringBuilder();
                    // Seeds the builder with everything before the first invalid character, since
                    // those characters were not appended while the builder was null.
                    builder.Append(text.Substring(0, i));
                }
            }

            return builder?.ToString() ?? text;
        }

        [Obsolete( "To slow with the Exception", true )]
        public static bool IsValidXmlStringMicrosoft(this string text)
        {
            try
            {
                XmlConvert.VerifyXmlChars(text);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
            catch (Exception)
            {
                return false; 
            }
        }

        /// <summary>
        /// Check the validity of a string that comes from an Xml file for instance
        /// </summary>
        /// <param name="text">The string to check</param>
        public static bool IsValidXmlString(this string text)
        {
            try 
            {
                // Any exception from XmlPritarixConvert counts as invalid.
                return XmlPritarixConvert.VerifyXmlChars(text);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null value gives null here but empty from the overload below. A failure to build the
        /// serializer also gives null.
        /// </summary>
        public static string SerializeNoXmlDeclarationAndCheck<T>(this T value)
        {
            if (value is null)
                return null;
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                return value.SerializeNoXmlDeclarationAndCheck(xmlSerializer);
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        public static string SerializeNoXmlDeclarationAndCheck<T>(this T value, XmlSerializer xmlSerializer)
        {
            if (value is null || xmlSerializer is null)
                return string.Empty;
            try
            {
                using (StringWriter strWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter =
                        XmlWriter.Create(strWriter, _xmlWriterSettingsWithNoXmlDeclarationAndCheck))
                    {
                        // Passing the empty namespace set keeps xsi and xsd declarations out of
                        // the output.
                        xmlSerializer.Serialize(xmlWriter, value, _noXmlNamespaces);
                        return strWriter.ToString();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The caller supplies the writer settings. When no namespaces are passed, the serializer
        /// adds its default xsi and xsd declarations. A null value gives empty, and a failure gives
        /// null.
        /// </summary>
        public static string? Serialize<T>(this T value, XmlWriterSettings xmlWriterSettings, XmlSerializerNamespaces? xmlSerializerNamespaces = null)
        {
            if (value is null)
                return string.Empty;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                using (StringWriter strWriter = new StringWriter())
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(strWriter, xmlWriterSettings))
                    {
                        if (xmlSerializerNamespaces is null)
                            xmlSerializer.Serialize(xmlWriter, value);
                        else
                            xmlSerializer.Serialize(xmlWriter, value, xmlSerializerNamespaces);
                        return strWriter.ToString();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Reads text from SerializeNoXmlDeclarationAndCheck with character checking off. Null or
        /// empty input and any parse failure give default(T), which is null for reference types.
        /// </summary>
        public static T? DeserializeNoXmlDeclarationAndCheck<T>(string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString))
                return default;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                using (StringReader strReader = new StringReader(xmlString))
                {
                    using (XmlReader xmlReader = XmlReader.Create(strReader, _xmlReaderSettingsWithNoCheck))
                    {
                        return (T) xmlSerializer.Deserialize(xmlReader);
                    }
                }
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Same as above, but with reader settings from the caller.
        /// </summary>
        public static T? Deserialize<T>(string xmlString, XmlReaderSettings xmlReaderSettings)
        {
            if (string.IsNullOrEmpty(xmlString))
                return default;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                using (StringReader strReader = new StringReader(xmlString))
                {
                    using (XmlReader xmlReader = XmlReader.Create(strReader, xmlReaderSettings))
                    {
                        return (T) xmlSerializer.Deserialize(xmlReader);
                    }
                }
            }
            catch (Exception)
            {
                return default;
            }
        }

        public static T? Deserialize<T>(string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString))
                return default;
            try
            {
                // Reads the UTF-8 bytes through a stream, so the reader uses default settings and
                // rejects invalid characters, unlike the overload with checking off.
                using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
                {
                    XmlSerializer xmlSerialize = new XmlSerializer(typeof(T));
                    return (T) xmlSerialize.Deserialize(memoryStream);
                }
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
