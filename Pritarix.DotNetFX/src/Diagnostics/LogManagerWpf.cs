/*
 * Supplies the WPF-side LogManager. A static call installs one instance as LogManagerInstance.
 * CreateTraceSourceManagerInstance then builds a TraceSourceManagerWpf from file-naming and
 * filtering settings and adds that manager's DequeueTask to the task list.
 */
#region Using Directives

using System;

using Pritarix.Standard.Models.Diagnostics;

#endregion


namespace Pritarix.DotNetFX.Diagnostics
{
    public class LogManagerWpf : LogManager {

        #region Methods

        public static void CreateLogManagerInstance() {
            // Only the first call creates an instance; later calls keep the existing one.
            if (LogManagerInstance == null) {
                LogManagerInstance = new LogManagerWpf();
            }
        }

        public override void CreateTraceSourceManagerInstance(string traceSourceName, string directory,
                                               string baseFileName, string extension = "svclog",
                                               int maxNumberOfFilesToKeep = 40, LogMessageType messageType = LogMessageType.All,
                                               LogMessageAttributes messageAttributes = LogMessageAttributes.All,
                                               int maxFileSizeInMb = int.MaxValue,
                                               string prefix = "", string suffix = "", string separator = "_") {
            // Runs only while the inherited TraceSource is null. Every argument is passed
            // unchanged to the TraceSourceManagerWpf constructor.
            if (TraceSource == null) {
                try {
                    TraceSourceManager = new TraceSourceManagerWpf(traceSourceName, directory, baseFileName, extension,
                                                                   maxNumberOfFilesToKeep, messageType, messageAttributes,
                                                                   maxFileSizeInMb, prefix, suffix, separator);
                    AddToTaskList(TraceSourceManager.DequeueTask);
                } catch (Exception e) {
                    // Any failure in construction or task registration surfaces as this Exception
                    // with a fixed message.
                    throw new Exception("Could not create the TraceSource Manager");
                }
            }
        }

        #endregion

    }
}
