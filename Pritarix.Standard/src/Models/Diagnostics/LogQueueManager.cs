using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Xml.XPath;
using Pritarix.Standard.ExtensionsUtils;
using System.Runtime.CompilerServices;

namespace Pritarix.Standard.Models.Diagnostics
{
    public abstract class LogQueueManager
    {
        private static XmlSerializer _xmlSerializer = null;

        #region Construtors

        public LogQueueManager()
        {
        }

        public LogQueueManager(LogMessageType messageType)
        {
            MessageType = messageType;
        }

        public LogQueueManager(LogMessageType messageType, LogMessageAttributes messageAttributes)
        {
            MessageType = messageType;
            MessageAttributes = messageAttributes;
        }

        #endregion Construtors

        private void CreateMessageQueue()
        {
            try
            {
                MessageQueue = new BlockingCollection<LogMessage>();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void CreateDequeuingCancellationTokenSource()
        {
            if (this.DequeuingCancellationTokenSource == null)
            {
                try
                {
                    this.DequeuingCancellationTokenSource = new CancellationTokenSource();
                }
                catch (Exception)
                {
                }
            }
        }

        private void CreateDequeueTask()
        {
            try
            {
                if (DequeueTask != null)
                    return;

                //
                // Create a new CancellationTokenSource that will be used to cancel the
                // infinite task
                //
                CreateDequeuingCancellationTokenSource();

                //
                // Start the task that will wait for the new log items to arrive in the queue
                //
                Task t1 = Task.Factory.StartNew(DequeingDelegate, TaskCreationOptions.LongRunning);
                this.DequeueTask = t1;
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected void Create(Action dequeingDelegate)
        {
            //
            // Save the method dequeingDelegate
            //
            this.DequeingDelegate = dequeingDelegate;

            CreateMessageQueue();
            CreateDequeueTask();
        }

        public virtual void DisposeMessageQueue()
        {
            try
            {
                //
                // Terminate the message queue
                //
                MessageQueue?.Dispose();
            }
            catch (Exception)
            {
            }
            finally
            {
                MessageQueue = null;
            }
        }

        public virtual void CancelDequeueTask()
        {
            //
            // Terminate the dequeue task
            //
            try
            {
                this.DequeuingCancellationTokenSource?.Cancel(false);
            }
            catch (Exception)
            {
            }
        }

        public void Write(string basicMessage, string additionnalMessageInfo = "", LogMessageType messageType = LogMessageType.Verbose, LogMessageEncoding additionnalMessageInfoEncoding = LogMessageEncoding.ASCII, [CallerMemberName] string callingMethod = null, [CallerFilePath] string callingFilePath = null, [CallerLineNumber] int callingFileLineNumber = 0)
        {
            //
            // Test if the logMessageType passed is authorized to be logged by
            // this log file; in any is not authorized don't try to log it
            //
            if ((messageType & this.MessageType) == 0 )
                return;

            LogMessage logMessage = new LogMessage(messageType, basicMessage, additionnalMessageInfo, DateTime.Now,
        additionnalMessageInfoEncoding, callingFilePath, callingMethod, callingFileLineNumber);

            Write(logMessage);
        }


        public void Write(LogMessage logMessage)
        {
            //
            // Test if the logMessageType passed is authorized to be logged by
            // this log file; in any is not authorized don't try to log it
            //
            if (logMessage == null || (logMessage.LogMessageType & this.MessageType) == 0)
                return;
            //
            // Add the logMessage to the queue
            //
            try
            {
                MessageQueue?.Add(logMessage);
            }
            catch (Exception)
            {
                //
                // Nothing to do
                //
            }
        }

        public LogMessage Read()
        {
            //
            // Blocking call as it will wait until a new logMessage is added to the queue
            // But the wait can be interupt by calling the canceltoken
            //
            return MessageQueue.Take(DequeuingCancellationTokenSource.Token);
        }

        public static string FormatToText(LogMessage logMessage, LogMessageAttributes messageAttributesFilter)
        {
            if (logMessage == null)
                return null;

            LogMessageType logMessageType = logMessage.LogMessageType;
            bool formatedMessageOk = false;

            try
            {
                StringBuilder formattedMessageText = new StringBuilder();
                if (logMessageType == LogMessageType.NoLabel)
                {
                    if ((messageAttributesFilter & LogMessageAttributes.BasicMessage) != 0)
                    {
                        if (!String.IsNullOrEmpty(logMessage?.BasicMessage))
                        {
                            formattedMessageText.Append(logMessage.BasicMessage).Append(Environment.NewLine);
                            formatedMessageOk = true;
                        }
                    }
                }
                else
                {
                    switch (logMessageType)
                    {
                        case LogMessageType.Critical:
                            {
                                formattedMessageText.Append("<Critical> ");
                                break;
                            }
                        case LogMessageType.Error:
                            {
                                formattedMessageText.Append("<Error> ");
                                break;
                            }
                        case LogMessageType.Warning:
                            {
                                formattedMessageText.Append("<Warning> ");
                                break;
                            }
                        case LogMessageType.Information:
                            {
                                formattedMessageText.Append("<Info> ");
                                break;
                            }
                        case LogMessageType.Verbose:
                            {
                                formattedMessageText.Append("<Verbose> ");
                                break;
                            }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.MessageTime) != 0)
                    {
                        if (!String.IsNullOrEmpty(logMessage?.MessageTime))
                        {
                            formattedMessageText.Append(logMessage.MessageTime).Append(": ");
                        }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.BasicMessage) != 0)
                    {
                        if (!String.IsNullOrEmpty(logMessage?.BasicMessage))
                        {
                            formatedMessageOk = true;
                            formattedMessageText.Append(logMessage.BasicMessage).Append(Environment.NewLine);
                        }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.CallingFilePath) != 0)
                    {
                        if (!String.IsNullOrEmpty(logMessage?.CallingFilePath))
                        {
                            //
                            // Add a tabulation if already something has been append
                            //
                            if (formatedMessageOk)
                                formattedMessageText.Append("\t");

                            formatedMessageOk = true;
                            formattedMessageText.Append("File: ").Append(logMessage.CallingFilePath).Append(Environment.NewLine);
                        }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.CallingMethod) != 0)
                    {
                        if (!String.IsNullOrEmpty(logMessage?.CallingMethod))
                        {
                            //
                            // Add a tabulation if already something has been append
                            //
                            if (formatedMessageOk)
                                formattedMessageText.Append("\t");

                            formatedMessageOk = true;
                            formattedMessageText.Append("Method: ").Append(logMessage.CallingMethod);
                            if ((messageAttributesFilter & LogMessageAttributes.CallingFileLineNumber) != 0)
                            {
                                if (logMessage?.CallingFileLineNumber != 0)
                                    formattedMessageText.Append(" Line: ").Append(logMessage.CallingFileLineNumber);
                            }
                        }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.AdditionnalMessageInfo) != 0)
                    {
                        if (!String.IsNullOrEmpty(logMessage?.AdditionnalMessageInfo))
                        {
                            //
                            // Add a tabulation if already something has been appended
                            //
                            if (formatedMessageOk)
                                formattedMessageText.Append("\t");

                            formatedMessageOk = true;
                            formattedMessageText.Append(logMessage.AdditionnalMessageInfo).Append(Environment.NewLine);
                        }
                    }
                }

                if (formatedMessageOk)
                    return formattedMessageText.ToString().TrimEnd('\r', '\n');

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void CreateLogMessageXmlSerializer()
        {
            //
            // No need to lock as it will just override the value,
            // the main logger first serialization could be done by a couple of
            // Log File Generator
            //
            if (XmlSerializer == null)
            {
                try
                {
                    XmlSerializer = new XmlSerializer(typeof(LogMessage), typeof(LogMessage).GetNestedTypes());
                }
                catch (Exception)
                {
                    //
                    // Throw to the main logger object so it take the decision 
                    // on a later stage to still use the log files or stop log
                    // this log message
                    //
                    throw;
                }
            }
        }

        public static string FormatToXml(LogMessage logMessage, LogMessageAttributes messageAttributesFilter)
        {
            //
            // Filter not used yet as all the attributes of the LogMessage are chosen to be stored by default
            // in the stored protocol between the Client and Main Loggers
            //
            if (logMessage == null)
                return null;

            try
            {
                var xmlString = XmlExtension.SerializeNoXmlDeclarationAndCheck(logMessage, XmlSerializer);
                if (xmlString != null)
                {
                    //
                    // Initiate the navigator document and convert the xml in navigator format
                    //
                    using (TextReader reader = new StringReader(xmlString))
                    {
                        // Load the text into a document
                        XPathDocument doc = new XPathDocument(reader);
                        // Create a navigator to traverse the document with
                        XPathNavigator navigator = doc.CreateNavigator();

                        return navigator.InnerXml;
                    }
                }
                else
                    return null;


            }
            catch (Exception)
            {
                return null;
            }
        }

        public LogMessageType MessageType { get; set; } = LogMessageType.All;

        public LogMessageAttributes MessageAttributes { get; set; } = LogMessageAttributes.All;

        public CancellationTokenSource DequeuingCancellationTokenSource { get; set; }

        public BlockingCollection<LogMessage> MessageQueue { get; private set; }

        public int MessageCount => MessageQueue?.Count ?? 0;

        public Task DequeueTask { get; private set; }

        public Action DequeingDelegate { get; private set; }

        public static XmlSerializer XmlSerializer { get => _xmlSerializer; set => _xmlSerializer = value; }

        public virtual string FormatToText(LogMessage logMessage)
         {
            return FormatToText(logMessage, this.MessageAttributes);
        }

        public virtual string FormatToXml(LogMessage logMessage)
        {
            return FormatToXml(logMessage, this.MessageAttributes);
        }

        public virtual string Format(LogMessage logMessage)
        {
            return null;
        }
    }

}
