/*
 * Writes log messages as plain text: each constructor hands ProcessMessagesForLogFile to Create as
 * the consumer, and Format sends every message through FormatToText with this instance's
 * MessageAttributes.
 */
namespace Pritarix.Standard.Models.Diagnostics
{
    public class TextLogFileManager : LogFileManager
    {
        public TextLogFileManager(string directory, string baseFileName) : base(directory,
            baseFileName)
        {
            Create(ProcessMessagesForLogFile);
        }

        /// <summary>
        /// Unlike the XML and trace variants, the defaults keep 1000 files and log only UserInfo
        /// messages with UserAttributes.
        /// </summary>
        public TextLogFileManager(string directory, string baseFileName, string extension = "log",
            int maxNumberOfFilesToKeep = 1000, LogMessageType messageType = LogMessageType.UserInfo,
            LogMessageAttributes messageAttributes = LogMessageAttributes.UserAttributes,
            int maxFileSizeInMb = int.MaxValue, string prefix = "", string suffix = "", string separator = "_") : base(directory, baseFileName, extension, maxNumberOfFilesToKeep, messageType, messageAttributes, maxFileSizeInMb, prefix, suffix, separator)
        {
            Create(ProcessMessagesForLogFile);
        }

        #region Logging functions

        public override string Format(LogMessage logMessage)
        {
            return FormatToText(logMessage);
        }

        #endregion Logging functions
    }
}
