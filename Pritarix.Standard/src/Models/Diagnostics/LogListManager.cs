/*
 * Moves log messages from the LogQueueManager queue into a list of LogMessage, in batches. The
 * constructor picks or creates the target list, copies the range-event setting and hands
 * ProcessMessagesForLogList to Create. That loop reads messages, numbers them and gathers them in
 * a temporary list. Whenever the batch is full or the queue has drained, it adds the whole batch
 * to LogMessages through Invoker.Invoke. It stops on application close, cancellation or disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Models.Diagnostics {

    public class LogListManager : LogQueueManager {
        /// <summary>
        /// Shared by all instances and reset to false for each message taken.
        /// </summary>
        protected static bool isLastMessageReplace = false;
        private readonly bool useCollectionChangedEventsRange;
        #region Constructor(s)
        public LogListManager(IList<LogMessage> logMessages, bool supportCollectionChangedEventsRange = false, int listMaxMessages = int.MaxValue, LogMessageType messageType = LogMessageType.All) : base(messageType) {
            if (logMessages == null) {
                LogMessages = new ObservableRangeCollection<LogMessage>();
            }
            else {
                LogMessages = logMessages;
            }
            ListMaxMessages = listMaxMessages;
            SupportCollectionChangedEventsRange = supportCollectionChangedEventsRange;
            // Copied into a readonly field, so this loop keeps the setting it was created with
            // even if the static property changes later.
            useCollectionChangedEventsRange = supportCollectionChangedEventsRange;
            Create(ProcessMessagesForLogList);
        }
        #endregion Constructor(s)

        #region Properties
        public static bool SupportCollectionChangedEventsRange {
            get;
            set;
        }

        public IList<LogMessage> LogMessages {
            get;
            set;
        }

        public int ListMaxMessages {
            get;
            set;
        }
        #endregion Properties

        #region Methods
        protected virtual void ProcessMessagesForLogList() {
            int msgAreWaitingThreshold = 1000;
            // The capacity covers a full batch of 1000, which triggers a flush, so the list never
            // has to grow.
            List<LogMessage> logMessageTmpList = new List<LogMessage>(msgAreWaitingThreshold + 1);
            var errors = 0;
            var interrupt = false;
            var msgId = 0;
            var messagesAreLost = false;
            int warningCount = 500;
            while (true) {
                try {
                    interrupt = false;
                    var logMessage = Read();
                    errors = 0;

                    // Checked after Read returns, so the loop ends on the first message taken once
                    // the application is closing, and that message is not added.
                    if (MainAppViewModel.ApplicationClosing) {
                        break;
                    }
                    if (MessageCount > warningCount) {
                        //Check if it is the first lost
                        if (messagesAreLost == false) {
                            messagesAreLost = true;
                        }
                    }
                    else {
                        messagesAreLost = false;
                    }

                    try {
                        // NoLabel messages get no id, so the numbering counts only labelled
                        // messages.
                        if (logMessage.LogMessageType != LogMessageType.NoLabel) {
                            logMessage.MessageId = ++msgId;
                        }
                        isLastMessageReplace = false;
                        logMessageTmpList.Add(logMessage);
                    }
                    catch (Exception) {
                        // If adding fails while nothing is batched, the message is skipped.
                        // Otherwise interrupt forces the pending batch out now.
                        if (logMessageTmpList.Count <= 0) continue;
                        interrupt = true;
                    }

                    // A flush happens when 1000 messages are batched, when nothing more is waiting
                    // in the queue, or after a failed add. For example, 3 batched messages with
                    // MessageCount at 0 are flushed immediately, so a quiet stream still shows up
                    // promptly.
                    var logMessageTmpListCount = logMessageTmpList.Count;
                    // We empty the Queue once a while in order to avoid flooding it with too many messages and out of memory errors.
                    if (logMessageTmpListCount >= msgAreWaitingThreshold || (MessageCount <= 0 && logMessageTmpListCount > 0) || interrupt) {
                        //We use Invoke insted of BeginInvoke in order to respect the order of messages.
                        Invoker.Invoke(() => {
                            try {
                                // With range events, the list must be an
                                // ObservableRangeCollection, and the whole batch arrives in one
                                // AddRange notification. Otherwise each message is added singly.
                                // The batch is cleared in both branches and on failure, so a
                                // failed add discards it rather than retrying.
                                if (useCollectionChangedEventsRange) {
                                    ((ObservableRangeCollection<LogMessage>)LogMessages)?.AddRange(logMessageTmpList, NotifyCollectionChangedAction.Add);
                                }
                                else {
                                    foreach (var message in logMessageTmpList) {
                                        if (message is null) {
                                            continue;
                                        }
                                        LogMessages?.Add(message);
                                    }
                                }
                                logMessageTmpList.Clear();
                            }
                            catch (Exception) {
                                logMessageTmpList.Clear();
                            }
                            return;
                        }, true);
                    }
                }
                catch (OperationCanceledException) {
                    break;
                }
                catch (ObjectDisposedException) {
                    break;
                }
                catch (InvalidOperationException) {
                    errors++;
                }
                catch (Exception) {
                    errors++;
                }
                if (errors != 0) {
                    // Every tenth consecutive failure pauses the loop for one second.
                    if (errors % 10 == 0) {
                        Task.Delay(1000).Wait();
                    }
                }
            }
        }
        #endregion Methods
    }
}
