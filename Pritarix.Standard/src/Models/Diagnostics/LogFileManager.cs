/*
 * Writes log messages taken from the LogQueueManager queue into a single file. The
 * directory-taking constructors build a LogFileCreator with the naming and pruning settings and
 * prepare it at once. They throw when no directory or file name can be produced, so an instance
 * built with a directory always has FileFullPathName set. The constructor taking only message
 * filters leaves LogFileCreator null. ProcessMessagesForLogFile drains the queue into the file
 * until Read throws a cancellation or disposal exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Pritarix.Standard.Models.Diagnostics {

    public abstract class LogFileManager : LogQueueManager {
        #region Constructor(s)
        public LogFileManager(LogMessageType messageType = LogMessageType.All, LogMessageAttributes messageAttributes = LogMessageAttributes.All) :
            base(messageType, messageAttributes) {
        }

        public LogFileManager(string directory, string baseFileName) {
            LogFileCreator = new LogFileCreator(directory, baseFileName);
            if (LogFileCreator.PrepareLogFileCreation() == false) {
                throw new Exception("Could not create the directory or the file name for the Log file");
            }
        }

        public LogFileManager(string directory, string baseFileName, string extension = "log", int maxNumberOfFilesToKeep = 1000, int maxFileSizeInMb = int.MaxValue,
            string prefix = "", string suffix = "", string separator = "_") {
            LogFileCreator = new LogFileCreator(directory, baseFileName) {
                Extension = extension,
                MaxNumberOfFilesToKeep = maxNumberOfFilesToKeep,
                MaxFileSizeInMb = maxFileSizeInMb,
                Prefix = prefix,
                Suffix = suffix,
                Separator = separator
            };
            if (LogFileCreator.PrepareLogFileCreation() == false) {
                throw new Exception("Could not create the directory or the file name for the Log file");
            }
        }

        public LogFileManager(string directory, string baseFileName, string extension = "log", int maxNumberOfFilesToKeep = 1000, LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All, int maxFileSizeInMb = int.MaxValue,
            string prefix = "", string suffix = "", string separator = "_") : base(messageType, messageAttributes) {
            LogFileCreator = new LogFileCreator(directory, baseFileName) {
                Extension = extension,
                MaxNumberOfFilesToKeep = maxNumberOfFilesToKeep,
                MaxFileSizeInMb = maxFileSizeInMb,
                Prefix = prefix,
                Suffix = suffix,
                Separator = separator
            };
            if (LogFileCreator.PrepareLogFileCreation() == false) {
                throw new Exception("Could not create the directory or the file name for the Log file");
            }
        }
        #endregion Constructor(s)

        #region Properties
        public LogFileCreator LogFileCreator {
            get;
            set;
        }

        /// <summary>
        /// Null while LogFileCreator is null or has not yet prepared a path.
        /// </summary>
        public string FileFullPathName {
            get {
                return LogFileCreator?.FileFullPathName;
            }
        }
        #endregion Properties

        #region Methods
        protected virtual void ProcessMessagesForLogFile() {
            // Without a usable path the loop never starts. The same four-character minimum as in
            // LogFileCreator applies.
            if (FileFullPathName is null || FileFullPathName.Length < 4) {
                return;
            }

            int messageId = 0;
            var errors = 0;
            int warningCount = 500;
            var messagesAreLost = false;
            // AppendText opens or creates the file for appending, and the using block closes it
            // whenever the loop returns.
            using (StreamWriter sw = File.AppendText(FileFullPathName)) {
                while (true) {
                    try {
                        var logMessage = Read();
                        // A successful read resets the consecutive error count used for back-off.
                        errors = 0;

                        // messagesAreLost is set while more than 500 messages are waiting and
                        // cleared once the backlog falls to 500 or fewer.
                        if (MessageCount > warningCount) {
                            //Check if it is the first lost
                            if (messagesAreLost == false) {
                                messagesAreLost = true;
                            }
                        }
                        else {
                            messagesAreLost = false;
                        }

                        // Ids count the messages handled by this loop, starting at 1.
                        logMessage.MessageId = ++messageId;
                        var formattedMessage = Format(logMessage);
                        if (formattedMessage is object) {
                            try {
                                sw.WriteLine(formattedMessage);
                                // Flushing after each line keeps the file current. Write errors
                                // are swallowed and do not count toward the back-off.
                                sw.Flush();
                            }
                            catch (Exception) {
                            }
                        }
                    }
                    catch (OperationCanceledException) {
                        // These two exceptions are the only exits from the loop.
                        return;
                    }
                    catch (ObjectDisposedException) {
                        return;
                    }
                    catch (InvalidOperationException) {
                        errors++;
                    }
                    catch (Exception ) {
                        errors++;
                    }
                    if (errors != 0) {
                        // After every tenth consecutive failure the loop sleeps one second (at the
                        // 10th, the 20th and so on), so a failing Read does not spin at full
                        // speed.
                        if (errors % 10 == 0) {
                            Task.Delay(1000).Wait();
                        }
                    }
                }
            }
        }
        #endregion Methods
    }
}
