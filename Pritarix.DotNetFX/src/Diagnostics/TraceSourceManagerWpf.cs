/*
 * Writes LogMessage objects as XML to a System.Diagnostics TraceSource. TraceMessage hands each
 * message to RealTraceEvent. That method serializes the message with LogQueueManager.XmlSerializer
 * into an XPathNavigator and maps its LogMessageType to a TraceEventType. Unless the source came
 * from a config file, it also adjusts the output options of the listener named
 * "XmlWriterTraceListener"; it then traces and flushes when the switch allows. For sources not
 * taken from a config file, ConfigureTraceSourceDebugging creates that switch, serializer and
 * listener; it must run before messages are written, or the options lookup fails and the message
 * is dropped. Tracing errors are swallowed, while setup errors propagate.
 */
#region Using Directives

using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;

#endregion


namespace Pritarix.DotNetFX.Diagnostics
{

    public class TraceSourceManagerWpf : TraceSourceManager {

        #region Constructor

        /// <summary>
        /// Wraps an existing TraceSource. A one-argument call binds here rather than to the next
        /// overload, because C# prefers the candidate that needs no default arguments.
        /// </summary>
        public TraceSourceManagerWpf(TraceSource traceSource) : base(traceSource) { }

        public TraceSourceManagerWpf(TraceSource traceSource, LogMessageType messageType = LogMessageType.All, LogMessageAttributes messageAttributes = LogMessageAttributes.All) : base(traceSource, messageType, messageAttributes) { }

        public TraceSourceManagerWpf(string traceSourceName, string directory, string baseFileName,
                                  string extension = "svclog",
                                  int maxNumberOfFilesToKeep = 40,
                                  LogMessageType messageType = LogMessageType.All,
                                  LogMessageAttributes messageAttributes = LogMessageAttributes.All,
                                  int maxFileSizeInMb = int.MaxValue, // by default the file can grow infinitely (not recommended)
                                  string prefix = "", string suffix = "", string separator = "_"
        ) :
            base(traceSourceName, directory, baseFileName, extension, maxNumberOfFilesToKeep, messageType, messageAttributes
                 , maxFileSizeInMb,                     prefix, suffix, separator) { }

        #endregion


        #region Methods

        /// <summary>
        /// Chooses how much context the XML listener adds to each record. Verbose gets date,
        /// timestamp, process, thread and call stack; Information gets the same without the call
        /// stack. Warning, Error and any other type get only the date, and NoLabel gets nothing. If
        /// no listener has that name, the indexer returns null and the assignment throws.
        /// </summary>
        protected void SetDefaultTraceOutputOptions(LogMessageType messageType)
        {
            switch (messageType)
            {
                case LogMessageType.Verbose:
                    TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions =
                        TraceOptions.DateTime | TraceOptions.Timestamp | TraceOptions.ProcessId
                        | TraceOptions.ThreadId | TraceOptions.Callstack;
                    break;
                case LogMessageType.Warning:
                    TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime;
                    break;
                case LogMessageType.Error:
                    TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime;
                    break;
                case LogMessageType.Information:
                    TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions =
                        TraceOptions.DateTime | TraceOptions.Timestamp | TraceOptions.ProcessId | TraceOptions.ThreadId;
                    break;
                case LogMessageType.NoLabel:
                    SetNoTraceOutputOptions();
                    break;
                default:
                    TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime;
                    break;
            }
        }

        protected void SetNoTraceOutputOptions()
        {
            // TraceOptions.None leaves only the traced data itself in each record.
            TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.None;
        }


        protected void RealTraceEvent(LogMessage logMessage)
        {
            // Without a TraceSource there is nowhere to write, so the message is dropped.
            if (TraceSource == null)
                return;

            // The catch at the end discards any exception, so a logging failure never reaches the
            // caller; the message is lost instead.
            try {
                XPathNavigator navigator = FormatToXPathNavigator(logMessage);

                // A message that cannot be serialized yields null and is dropped without a trace
                // entry.
                if (navigator == null) {
                    return;
                }

                LogMessageType logMessageType = logMessage.LogMessageType;
                TraceEventType traceEventType = ConvertLogMessageTypeToTraceEventType(logMessageType);

                // Output options are only changed for sources built in code; a config-file source
                // keeps the options it was configured with.
                if (!IsTraceSourceFromConfigFile) {
                    SetDefaultTraceOutputOptions(logMessageType);
                }

                // The switch filter runs before TraceData, so suppressed levels are never written.
                // Each written record is flushed at once, so it is in the file before this method
                // returns.
                if (TraceSource.Switch.ShouldTrace(traceEventType)) {
                    if (logMessageType == LogMessageType.NoLabel) {
                        TraceSource.TraceData(traceEventType, 1, navigator);
                    } else {
                        TraceSource.TraceData(traceEventType, 1, navigator);
                    }

                    TraceSource.Flush();
                }

            }
            catch (Exception) { }
        }



        /// <summary>
        /// Writes a message both as an XML data record and as a formatted text event. NoLabel
        /// messages go out as plain information text with all options off. Other messages get a
        /// time prefix and a serialized record traced at Verbose, followed by a text line with
        /// file, method and line number at a level chosen from the message type.
        /// </summary>
        protected void ExperimentalTraceEvent(LogMessage logMessage) {
            if (TraceSource == null) {
                return;
            }

            try {
                StringBuilder sb = new StringBuilder();

                LogMessageType logMessageType = logMessage.LogMessageType;
                TraceEventType traceEventType = (TraceEventType)0;
                TraceEventType traceEventType2 = TraceEventType.Verbose;

                if (logMessageType == LogMessageType.NoLabel) {
                    // NoLabel records carry only the basic message text, with every listener
                    // option turned off.
                    TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.None;
                    sb.Append(logMessage.BasicMessage);
                    TraceSource.TraceInformation(sb.ToString());

                } else {
                    // The message time, when present, prefixes the text line as "time: ".
                    if (!string.IsNullOrEmpty(logMessage?.MessageTime))
                        sb.Append(logMessage.MessageTime).Append(": ");

                    string xmlData = XmlConvert.EncodeName(logMessage.AdditionnalMessageInfo ?? "");

                    try {
                        // The serialized record is traced at Verbose whatever the message type. A
                        // serialization or parse failure skips only this record, and the text
                        // event still follows.
                        var s = logMessage.SerializeNoXmlDeclarationAndCheck(LogQueueManager.XmlSerializer);
                        if (s != null) {
                            using (TextReader stream = new StringReader(s)) {
                                XPathDocument doc = new XPathDocument(stream);
                                var navigator = doc.CreateNavigator();
                                TraceSource.TraceData(traceEventType2, 1, navigator);
                            }
                        }
                    } catch(Exception) { }

                    TraceSource?.Flush();

                        // Level mapping here: Error to Error, Warning to Warning, Information to
                        // Verbose, Verbose to Critical. Any other type goes to Verbose, with only
                        // the basic message in the text.
                        switch (logMessageType) {
                            case LogMessageType.Error:
                                sb.Append(logMessage.BasicMessage).Append(": ").Append(Environment.NewLine);
                                sb.Append("\t(File: ").Append(logMessage.CallingFilePath).Append(" Method: ").Append(logMessage.CallingMethod).Append(" Line: ")
                                           .Append(logMessage.CallingFileLineNumber).Append(")");
                                traceEventType = TraceEventType.Error;
                                TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime;
                                break;

                            case LogMessageType.Warning:
                                sb.Append(logMessage.BasicMessage).Append(": ").Append(Environment.NewLine);
                                sb.Append("\t(File: ").Append(logMessage.CallingFilePath).Append(" Method: ").Append(logMessage.CallingMethod).Append(" Line: ").Append(logMessage.CallingFileLineNumber).Append(")");
                                traceEventType = TraceEventType.Warning;
                                TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime;
                                break;

                            case LogMessageType.Information:
                                sb.Append(logMessage.BasicMessage).Append(": ").Append(Environment.NewLine);
                                sb.Append("\t(File: ").Append(logMessage.CallingFilePath).Append(" Method: ").Append(logMessage.CallingMethod).Append(" Line: ")
                                           .Append(logMessage.CallingFileLineNumber).Append(")");
                                traceEventType = TraceEventType.Verbose;
                                TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime | TraceOptions.Timestamp | TraceOptions.ProcessId | TraceOptions.ThreadId;
                                break;

                            case LogMessageType.Verbose:
                                sb.Append(logMessage.BasicMessage).Append(": ").Append(Environment.NewLine);
                                sb.Append("\t(File: ").Append(logMessage.CallingFilePath).Append(" Method: ")
                                           .Append(logMessage.CallingMethod).Append(" Line: ").Append(logMessage.CallingFileLineNumber).Append(")");
                                traceEventType = TraceEventType.Critical;
                                TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime | TraceOptions.Timestamp | TraceOptions.ProcessId | TraceOptions.ThreadId | TraceOptions.Callstack;
                                break;

                            default:
                                traceEventType = TraceEventType.Verbose;
                                sb.Append(logMessage.BasicMessage);
                                TraceSource.Listeners["XmlWriterTraceListener"].TraceOutputOptions = TraceOptions.DateTime;
                                break;
                        }

                        // The text event is written only when the switch passes the chosen level.
                        // With extra info it uses id 2 and the format "{0}\t{1}", placing the info
                        // after a tab; without it, it uses id 1 and the text alone.
                        if (TraceSource.Switch.ShouldTrace(traceEventType)) {
                            if (!string.IsNullOrEmpty(logMessage.AdditionnalMessageInfo)) {
                                sb.Append(":").Append(Environment.NewLine);
                                TraceSource.TraceEvent(traceEventType, 2, "{0}\t{1}", sb.ToString(), logMessage.AdditionnalMessageInfo);
                            } else {
                                TraceSource.TraceEvent(traceEventType, 1, sb.ToString());
                            }
                        }
                }

                // Flushes again so the text event reaches the file before the method returns.
                TraceSource?.Flush();
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Routes every message to RealTraceEvent, so output follows that method's XML format and
        /// filtering.
        /// </summary>
        protected override void TraceMessage(LogMessage logMessage) {
            RealTraceEvent(logMessage);
        }


        public override void ConfigureTraceSourceDebugging()
        {
            try
            {
                // A config-file source already has its switch and listeners, so nothing is
                // changed.
                if (IsTraceSourceFromConfigFile)
                    return;

                // Needs both a TraceSource and a target file path; otherwise setup is skipped
                // without any error.
                if ((TraceSource != null) && !string.IsNullOrEmpty(FileFullPathName)) {

                    // The switch value "All" lets every event level through, and the listener's
                    // EventTypeFilter is also set to All.
                    SourceSwitch sourceSwitch = new SourceSwitch("SourceSwitch", "All");

                    //First clear the default trace listeners in the Listeners collection
                    TraceSource.Listeners.Remove("Default");

                    TraceSource.Switch = sourceSwitch;

                    // Preinitialize the XmlSerializer to reduce the overhead cost of synchronous GUI thread implementation
                    LogQueueManager.CreateLogMessageXmlSerializer();

                    // FileMode.Create truncates any existing file at this path. The listener is
                    // named "XmlWriterTraceListener", the name that every options lookup in this
                    // class uses.
                    XmlWriterTraceListener xmlTracer = new XmlWriterTraceListener(
                        new FileStream(FileFullPathName, FileMode.Create), "XmlWriterTraceListener")
                    {
                        TraceOutputOptions = TraceOptions.DateTime,
                        Filter = new EventTypeFilter(SourceLevels.All)
                    };

                    TraceSource.Listeners.Add(xmlTracer);
                }

            } catch(Exception e)
            {
                // Setup errors, such as a path that cannot be opened, are rethrown to the caller
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// Returns null for a null message, a null serializer result or any exception, so callers
        /// only need a null check.
        /// </summary>
        public XPathNavigator FormatToXPathNavigator(LogMessage logMessage)
        {
            if (logMessage == null) {
                return null;
            }

            try {
                var s = logMessage.SerializeNoXmlDeclarationAndCheck(LogQueueManager.XmlSerializer);
                if (s != null)
                {
                    // XPathDocument reads the whole string into memory, so the navigator stays
                    // usable after the reader is disposed.
                    using (TextReader stream = new StringReader(s))
                    {
                        XPathDocument doc = new XPathDocument(stream);
                        return doc.CreateNavigator();
                    }
                }
                
                return null;
            }
            catch (Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Defers entirely to the base class.
        /// </summary>
        public override void CancelDequeueTask()
        {
            base.CancelDequeueTask();
        }

        #endregion

    }

}
