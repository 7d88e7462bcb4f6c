/*
 * Flags naming which fields a logged message carries, with one bit per field from MessageId (0x01)
 * to CallingFileLineNumber (0x80), each serialized under its own name. Combined members group bits
 * for common uses. Test a single field with a bitwise AND against the mask.
 */
using System;
using System.Xml.Serialization;

namespace Pritarix.Standard.Models.Diagnostics
{
    /// <summary>
    /// Indicates the attributes of a class with these attributes
    /// </summary>
    [Serializable]
    [System.Flags]
    public enum LogMessageAttributes : long
    {
        /// <summary>
        /// Logged message has no attribute
        /// </summary>
        [XmlEnum(Name = "None")]
        None = 0x0000,

        /// <summary>
        /// Logged message has the "MessageId"
        /// </summary>
        [XmlEnum(Name = "MessageId")]
        MessageId = 0x0001,

        /// <summary>
        /// Logged message has the "MessageTime"
        /// </summary>
        [XmlEnum(Name = "MessageTime")]
        MessageTime = 0x0002,

        /// <summary>
        /// Logged message has the "BasicMessage"
        /// </summary>
        [XmlEnum(Name = "BasicMessage")]
        BasicMessage = 0x0004,

        /// <summary>
        /// Logged message has the "AdditionnalMessageInfo"
        /// </summary>
        [XmlEnum(Name = "AdditionnalMessageInfo")]
        AdditionnalMessageInfo = 0x0008,

        /// <summary>
        /// Logged message has the "LogMessageType"
        /// </summary>
        [XmlEnum(Name = "LogMessageType")]
        LogMessageType = 0x0010,

        /// <summary>
        /// Logged message has the "CallingFilePath"
        /// </summary>
        [XmlEnum(Name = "CallingFilePath")]
        CallingFilePath = 0x0020,

        /// <summary>
        /// Logged message has the "CallingMethod"
        /// </summary>
        [XmlEnum(Name = "CallingMethod")]
        CallingMethod = 0x0040,

        /// <summary>
        /// Logged message has the "CallingFileLineNumber"
        /// </summary>
        [XmlEnum(Name = "CallingFileLineNumber")]
        CallingFileLineNumber = 0x0080,

        /// <summary>
        /// Logged message data is shortened instead of written in full
        /// </summary>
        [XmlEnum(Name = "ShortDataInsteadOfFullData")]
        ShortDataInsteadOfFullData = 0x0100,

        /// <summary>
        /// 0x04 | 0x08 | 0x20 | 0x40 = 0x6C, which leaves out the id, time, type and line number.
        /// </summary>
        [XmlEnum(Name = "RequiredForDisplay")]
        RequiredForDisplay = BasicMessage | AdditionnalMessageInfo | CallingFilePath | CallingMethod,

        /// <summary>
        /// 0x02 | 0x04 | 0x08 = 0x0E, a subset of DiagnosticAttributes.
        /// </summary>
        [XmlEnum(Name = "UserAttributes")]
        UserAttributes = MessageTime | BasicMessage | AdditionnalMessageInfo,

        /// <summary>
        /// 0x01 | 0x02 | 0x04 | 0x08 = 0x0F.
        /// </summary>
        [XmlEnum(Name = "DiagnosticAttributes")]
        DiagnosticAttributes = MessageId | MessageTime | BasicMessage | AdditionnalMessageInfo,


        /// <summary>
        /// long.MaxValue sets every bit except the sign bit, so this mask holds every single field
        /// bit, including any added later below bit 63.
        /// </summary>
        [XmlEnum(Name = "All")]
        All = long.MaxValue,
    };
}
