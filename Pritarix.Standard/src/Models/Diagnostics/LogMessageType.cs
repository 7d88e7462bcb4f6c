/*
 * Flags for a message's kind, with one bit each from Critical (0x01) to NoLabel (0x20); lower bits
 * mark more severe kinds. Combined members let one mask select several kinds, for example (type &
 * AllErrors) != 0.
 */
using System;
using System.Xml.Serialization;

namespace Pritarix.Standard.Models.Diagnostics
{
    /// <summary>
    /// Type of logged message indicates its Type and priority
    /// </summary>
    [Serializable]
    [System.Flags]
    public enum LogMessageType : long
    {
        /// <summary>
        /// No message type
        /// </summary>
        [XmlEnum(Name = "None")]
        None = 0x0000,

        /// <summary>
        /// Logged message is a Critical error report
        /// </summary>
        [XmlEnum(Name = "Critical")]
        Critical = 0x0001,

        /// <summary>
        /// Logged message is an error report
        /// </summary>
        [XmlEnum(Name = "Error")]
        Error = 0x0002,

        /// <summary>
        /// Logged message is a warning
        /// </summary>
        [XmlEnum(Name = "Warning")]
        Warning = 0x0004,

        /// <summary>
        /// Logged message is an information
        /// </summary>
        [XmlEnum(Name = "Information")]
        Information = 0x0008,

        /// <summary>
        /// Logged message is an information
        /// </summary>
        [XmlEnum(Name = "Verbose")]
        Verbose = 0x0010,

        /// <summary>
        /// Logged message is an information
        /// </summary>
        [XmlEnum(Name = "NoLabel")]
        NoLabel = 0x0020,

        /// <summary>
        /// Logged message is user offscrean
        /// </summary>
        [XmlEnum(Name = "UserInfo")]
        UserInfo = Information | NoLabel,

        /// <summary>
        /// 0x08 | 0x10 | 0x20 = 0x38, which contains UserInfo (0x28).
        /// </summary>
        [XmlEnum(Name = "AllInfos")]
        AllInfos = Information | Verbose | NoLabel,

        /// <summary>
        /// 0x01 | 0x02 | 0x04 = 0x07, the three lowest bits.
        /// </summary>
        [XmlEnum(Name = "AllErrors")]
        AllErrors = Critical | Error | Warning,

        /// <summary>
        /// Every bit except the sign bit, so masking any type with it keeps that type unchanged.
        /// </summary>
        [XmlEnum(Name = "All")]
        All = long.MaxValue,
    };
}
