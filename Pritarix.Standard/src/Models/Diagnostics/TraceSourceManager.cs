/*
 * Sends queued log messages to a System.Diagnostics TraceSource instead of writing files directly.
 * Constructors either take an existing source, which is flagged as coming from configuration and
 * left as configured, or build one by name and attach a text file listener through
 * ConfigureTraceSourceDebugging. Each then passes ProcessMessagesForTraceSource to Create. That
 * loop reads messages one at a time and numbers them, and TraceMessage formats each as text, maps
 * its type to a TraceEventType, adjusts the listener's output options and emits it. Cancelling the
 * token or disposing the queue ends the loop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Pritarix.Standard.Models.Diagnostics
{
    public class TraceSourceManager : LogFileManager
    {
        public TraceSourceManager(TraceSource traceSource) : base(LogMessageType.All, LogMessageAttributes.All)
        {
            // Marking the source as configured makes ConfigureTraceSourceDebugging and the
            // per-message option changes leave its switch and listeners alone.
            this.IsTraceSourceFromConfigFile = true;
            this.TraceSource = traceSource;
            // TraceSource is assigned before Create because the consumer started by Create returns
            // at once when TraceSource is null.
            Create(ProcessMessagesForTraceSource);
        }

        public TraceSourceManager(TraceSource traceSource,
                LogMessageType messageType = LogMessageType.All,
                LogMessageAttributes messageAttributes = LogMessageAttributes.All) : base(messageType, messageAttributes)
        {
            this.IsTraceSourceFromConfigFile = true;
            this.TraceSource = traceSource;
            Create(ProcessMessagesForTraceSource);
        }

        public TraceSourceManager(string traceSourceName, string directory, string baseFileName) : base(
            directory, baseFileName)
        {
            this.IsTraceSourceFromConfigFile = false;
            this.TraceSourceName = traceSourceName;
            // Sources built here get their switch and listener from ConfigureTraceSourceDebugging
            // instead of from a configuration file.
            this.TraceSource = new TraceSource(traceSourceName);
            // Must run after TraceSource is set, since it only configures a non-null source, and
            // before Create, so the listener exists when the first message is traced.
            ConfigureTraceSourceDebugging();
            Create(ProcessMessagesForTraceSource);
        }

        /// <summary>
        /// All optional values are forwarded to the base; here the defaults keep 40 files and
        /// accept every message type and attribute.
        /// </summary>
        public TraceSourceManager(string traceSourceName, string directory, string baseFileName, string extension = "log",
            int maxNumberOfFilesToKeep = 40, LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All,
            int maxFileSizeInMb = int.MaxValue, string prefix = "", string suffix = "", string separator = "_") : base(
            directory, baseFileName, extension, maxNumberOfFilesToKeep, messageType, messageAttributes, maxFileSizeInMb, prefix, suffix, separator)
        {
            this.IsTraceSourceFromConfigFile = false;
            this.TraceSourceName = traceSourceName;
            this.TraceSource = new TraceSource(traceSourceName);
            ConfigureTraceSourceDebugging();
            Create(ProcessMessagesForTraceSource);
        }

        public string TraceSourceName { get; set; }

        public TraceSource TraceSource { get; set; }

        public bool IsTraceSourceFromConfigFile { get; set; }

        /// <summary>
        /// Attaches a file listener only when the source was built here, a source exists and
        /// FileFullPathName is not empty; otherwise nothing changes, and messages reach only the
        /// listeners the source already has.
        /// </summary>
        public virtual void ConfigureTraceSourceDebugging()
        {
            try
            {
                //
                // Leave if the trace source is from the config file and configured by the configuration file
                //
                if (this.IsTraceSourceFromConfigFile)
                    return;

                //
                // Configure the SourceSwitch.
                //
                if (TraceSource != null && !string.IsNullOrEmpty(FileFullPathName))
                {
                    //
                    // Configre the TraceSource
                    //
                    SourceSwitch sourceSwitch = new SourceSwitch("SourceSwitch", "All");

                    // A switch at level All lets every event type pass ShouldTrace in
                    // TraceMessage.
                    TraceSource.Switch = sourceSwitch;

                    // FileMode.Create truncates an existing file, so each instance configured here
                    // starts its trace file empty.
                    FileStream fs1 = new FileStream(FileFullPathName, FileMode.Create);

                    // The name given here is the key TraceMessage uses to find this listener
                    // again.
                    TextWriterTraceListener myTextListener1 =
                        new TextWriterTraceListener(fs1, "TxtWriterListener")
                        {
                            // Turn off the shared attributes for the text log file
                            TraceOutputOptions = TraceOptions.None
                        };

                    int iIndex1 = TraceSource.Listeners.Add(myTextListener1);
                }
            }
            catch (Exception)
            {
                // Rethrowing lets a failure, for example an unwritable path, escape the
                // constructor, so the object is not built.
                throw;
            }
        }

        #region Logging functions

        /// <summary>
        /// Trace output is text, so FormatToText with this instance's MessageAttributes decides
        /// which parts appear.
        /// </summary>
        public override string Format(LogMessage logMessage)
        {
            return FormatToText(logMessage);
        }

        #endregion Logging functions

        protected virtual void TraceMessage(LogMessage logMessage)
        {
            if (TraceSource == null)
                return;

            try
            {
                var formatedMessage = Format(logMessage);
                // Null means nothing was selected to print, e.g. a NoLabel message with an empty
                // basic message, so the message is skipped.
                if (formatedMessage == null)
                    return;

                LogMessageType logMessageType = logMessage.LogMessageType;

                TraceEventType traceEventType = ConvertLogMessageTypeToTraceEventType(logMessageType);
                // The listener named below exists only when ConfigureTraceSourceDebugging added
                // it, which happens only for sources not taken from configuration.
                if (!this.IsTraceSourceFromConfigFile)
                {
                    // Verbose, Error and Critical events carry call stack, date, process, thread
                    // and timestamp details; the other types get the bare line.
                    switch (logMessageType)
                    {
                        case LogMessageType.NoLabel:
                        case LogMessageType.Information:
                            {
                                TraceSource.Listeners["TxtWriterListener"].TraceOutputOptions =
                                TraceOptions.None;
                                break;
                            }
                        case LogMessageType.Verbose:
                            {
                                TraceSource.Listeners["TxtWriterListener"].TraceOutputOptions =
            TraceOptions.Callstack | TraceOptions.DateTime | TraceOptions.ProcessId |
            TraceOptions.ThreadId | TraceOptions.Timestamp;

                                break;
                            }
                        case LogMessageType.Warning:
                            {
                                TraceSource.Listeners["TxtWriterListener"].TraceOutputOptions =
                                TraceOptions.None;
                                break;
                            }
                        case LogMessageType.Error:
                            {
                                TraceSource.Listeners["TxtWriterListener"].TraceOutputOptions =
            TraceOptions.Callstack | TraceOptions.DateTime | TraceOptions.ProcessId |
            TraceOptions.ThreadId | TraceOptions.Timestamp;
                                break;
                            }
                        case LogMessageType.Critical:
                            {
                                TraceSource.Listeners["TxtWriterListener"].TraceOutputOptions =
            TraceOptions.Callstack | TraceOptions.DateTime | TraceOptions.ProcessId |
            TraceOptions.ThreadId | TraceOptions.Timestamp;
                                break;

                            }
                        default:
                            {
                                TraceSource.Listeners["TxtWriterListener"].TraceOutputOptions =
                                TraceOptions.None;
                                break;
                            }
                    }
                }


                // The switch filters on the mapped event type; a configured source may have a
                // stricter switch that drops some types.
                if (TraceSource.Switch.ShouldTrace(traceEventType))
                {
                    // NoLabel goes through TraceInformation, which raises an Information event,
                    // while labelled messages use TraceEvent with the mapped type and event id 1.
                    if (logMessageType == LogMessageType.NoLabel)
                    {
                        //
                        // Trace it as information
                        //
                        TraceSource.TraceInformation(formatedMessage);
                    }
                    else
                    {
                        //
                        // It is an event Trace it as event
                        //
                        TraceSource.TraceEvent(traceEventType, 1, formatedMessage);
                    }
                    //
                    // Make sure to flush the trace
                    //
                    TraceSource.Flush();
                }
            }
            catch (Exception)
            {
                //
                // Nothing to do
                //
                return;
            }
        }

        /// <summary>
        /// Maps one message type to a trace level; NoLabel and any value not listed, such as a
        /// combination of flags, become Information.
        /// </summary>
        protected virtual TraceEventType ConvertLogMessageTypeToTraceEventType(LogMessageType messageType)
        {
            switch (messageType)
            {
                case LogMessageType.NoLabel:
                case LogMessageType.Information:
                    {
                        return TraceEventType.Information;
                    }
                case LogMessageType.Verbose:
                    {
                        return TraceEventType.Verbose;
                    }
                case LogMessageType.Warning:
                    {
                        return TraceEventType.Warning;
                    }
                case LogMessageType.Error:
                    {
                        return TraceEventType.Error;
                    }
                case LogMessageType.Critical:
                    {
                        return TraceEventType.Critical;
                    }
                default:
                    {
                        return TraceEventType.Information;
                    }
            }
        }

        protected virtual void ProcessMessagesForTraceSource()
        {
            if (TraceSource == null)
                return;

            // Counts the messages taken by this loop; the first one gets id 1 and each next one is
            // one higher.
            int iMessageId = 0;
            int errCount = 0;

            //
            // The cancel in this infinite  is made by a cancellationTokenSource passed to the Take
            // blocking method therefer we need to catch the OperationCanceledException error
            //
            while (true)
            {
                try
                {
                    //
                    // Wait for the logMessage to arrive; blocks until a message is added
                    // or a token cancellation is done by the owner
                    //
                    LogMessage logMessage = Read();
                    // A successful read resets the error streak, so only consecutive failures lead
                    // to the pauses below.
                    errCount = 0;


                    //
                    // Update the message ID numbering of this log file, the oldest one is always the number one
                    //
                    logMessage.MessageId = ++iMessageId;
 
                    // TraceMessage catches its own failures, so exceptions that reach the handlers
                    // below come from reading or numbering.
                    TraceMessage(logMessage);
                }
                catch (OperationCanceledException)
                {
                    //
                    // Nothing to do
                    // The application or the class is asking to stop this infinite loop
                    //
                    break;
                }
                catch (ObjectDisposedException)
                {
                    //
                    // Nothing not to
                    // The application or the class is asking to stop this infinite loop since it disposed
                    // the queue notifier
                    //
                    break;
                }
                catch (InvalidOperationException)
                {
                    // Take throws this when the queue is marked complete and empty. After 10, 20,
                    // 30 consecutive failures the loop pauses one second, and it retries at full
                    // speed in between.
                    errCount++;
                    //
                    // Every 10 consecutive errors, wait for 1 second before retrying the BlockingCollection.Take function
                    //
                    if (errCount % 10 == 0)
                    {
                        Thread.Sleep(1000);
                    }

                    continue;
                }
                catch (Exception)
                {
                    // Any other error, such as reading before a queue exists, follows the same
                    // retry rule.
                    errCount++;
                    //
                    // Every 10 consecutive errors, wait for 1 second before retrying the BlockingCollection.Take function
                    //
                    if (errCount % 10 == 0)
                    {
                        Thread.Sleep(1000);
                    }

                    continue;
                }
            } // end while
        }
    }
}
