/*
 * Stores each log message as an XML element: Format returns FormatToXml output, and both
 * constructors prepare the shared serializer before handing ProcessMessagesForLogFile to Create.
 */
namespace Pritarix.Standard.Models.Diagnostics
{
    public class XmlLogFileManager : LogFileManager
    {
        public XmlLogFileManager(string directory, string baseFileName) : base(directory,
           baseFileName)
        {
            // The static serializer is built only once for all instances and must exist before
            // Create starts consuming, since FormatToXml serializes with it.
            CreateLogMessageXmlSerializer();
            Create(ProcessMessagesForLogFile);
        }

        public XmlLogFileManager(string directory, string baseFileName, string extension = "xml",
            int maxNumberOfFilesToKeep = 40, LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All,
            int maxFileSizeInMb = int.MaxValue, string prefix = "", string suffix = "", string separator = "_") : base(directory, baseFileName, extension, maxNumberOfFilesToKeep, messageType, messageAttributes, maxFileSizeInMb, prefix, suffix, separator)
        {
            CreateLogMessageXmlSerializer();
            Create(ProcessMessagesForLogFile);
        }

        #region Logging functions

        public override string Format(LogMessage logMessage)
        {
            return FormatToXml(logMessage);
        }

        #endregion Logging functions
    }
}
