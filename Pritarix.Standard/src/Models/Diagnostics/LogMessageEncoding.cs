using System;
using System.Xml.Serialization;

namespace Pritarix.Standard.Models.Diagnostics
{
    /// <summary>
    /// Encoding of the logged message
    /// </summary>
    [Serializable]
    [System.Flags]
    public enum LogMessageEncoding
    {
        /// <summary>
        /// ASCII encoding
        /// </summary>
        [XmlEnum(Name = "ASCII")]
        ASCII = 0x0000,

        /// <summary>
        /// Use bytes to hex string encoding
        /// </summary>
        [XmlEnum(Name = "BytesToHexString")]
        BytesToHexString = 0x0001,

    };
}
