/*
 * Collects the program's logging in static state. A singleton LogManager keeps one text file, XML
 * file, list and TraceSource manager in static properties, and registers each manager's
 * DequeueTask for shutdown. Write, AddToLogList, WriteToTraceSource and WriteAll build a
 * LogMessage stamped with the caller's member, file and line, then hand it to whichever managers
 * exist, skipping absent ones. Close cancels the registered dequeue tasks, waits up to 15 seconds
 * for them, then disposes the queues, so managers must be created through the Create methods for
 * their tasks to be awaited. LogMessage carries one entry, formats and filters itself, and
 * serializes to XML with a base64 copy of text that XML cannot hold, which the loaders read back
 * by wrapping fragment elements in a LogMessageList root.
 */
namespace Pritarix.Standard.Models.Diagnostics
{
    /// <summary>
    /// Static entry points create LogManagerInstance on demand and then call its virtual instance
    /// methods, so a subclass assigned to LogManagerInstance before the first Create call decides
    /// how managers are built; the managers themselves live in static properties shared by every
    /// instance.
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// Stays null until CreateLogManagerInstance or an assignment sets it; Close does nothing
        /// while it is null.
        /// </summary>
        public static LogManager LogManagerInstance;


        /// <summary>
        /// Dequeue tasks of every manager created through this class, collected by AddToTaskList so
        /// CloseResourcesAsync can wait on them together; created lazily on the first non-null
        /// task.
        /// </summary>
        private static System.Collections.Generic.List<System.Threading.Tasks.Task> _dequeueTasks;

        /// <summary>
        /// Serializes only the file appends made by Log, so lines from concurrent callers in this
        /// process do not interleave; the managers' writes do not take this lock.
        /// </summary>
        protected static object _lockBasicLogFile = new object();

        public static TextLogFileManager TextLogFileManager { get; protected set; }
        /// <summary>
        /// Null until the text manager exists, because of the null-conditional access; the same
        /// holds for the other derived properties below.
        /// </summary>
        public static System.String TextLogFileFullPathName => TextLogFileManager?.FileFullPathName;

        public static XmlLogFileManager XmlLogFileManager { get; protected set; }
        public static System.String XmlLogFileFullPathName => XmlLogFileManager?.FileFullPathName;

        public static LogListManager LogListManager { get; protected set; }
        public static System.Collections.Generic.IList<LogMessage> LogMessages => LogListManager?.LogMessages;

        public static TraceSourceManager TraceSourceManager { get; protected set; }
        /// <summary>
        /// Besides exposing the source, this is the test CreateTraceSourceManagerInstance uses to
        /// decide whether a manager is already set up.
        /// </summary>
        public static System.Diagnostics.TraceSource TraceSource => TraceSourceManager?.TraceSource;

        /// <summary>
        /// Creates the instance only when none exists, so repeated Create calls reuse it and an
        /// instance assigned earlier is kept.
        /// </summary>
        public static void CreateLogManagerInstance()
        {
            if (LogManagerInstance == null)
            {
                LogManagerInstance = new LogManager();
            }
        }

        /// <summary>
        /// Text file defaults log UserInfo messages with UserAttributes and keep up to 1000 files,
        /// while the XML and trace defaults take All types and attributes and keep 40.
        /// </summary>
        public static void CreateAndConfigureTextLogFile(
            System.String directory,
            System.String baseFileName,
            System.String extension = "log",
            System.Int32 maxNumberOfFilesToKeep = 1000,
            LogMessageType messageType = LogMessageType.UserInfo,
            LogMessageAttributes messageAttributes = LogMessageAttributes.UserAttributes,
            System.Int32 maxFileSizeInMb = System.Int32.MaxValue,
            System.String prefix = "",
            System.String suffix = "",
            System.String separator = "_"
        )
        {
            CreateLogManagerInstance();
            // The catch only rethrows with throw;, so any exception from creation, including the
            // wrapped one raised by the instance method, reaches the caller with its stack
            // unchanged.
            try
            {
                LogManagerInstance.CreateTextLogFileManagerInstance(directory,
                    baseFileName,
                    extension,
                    maxNumberOfFilesToKeep,
                    messageType,
                    messageAttributes,
                    maxFileSizeInMb,
                    prefix,
                    suffix,
                    separator);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Once TextLogFileManager is set, the call returns without looking at its arguments, so a
        /// second configuration with another directory or size has no effect.
        /// </summary>
        public virtual void CreateTextLogFileManagerInstance(System.String directory,
            System.String baseFileName,
            System.String extension = "log",
            System.Int32 maxNumberOfFilesToKeep = 1000,
            LogMessageType messageType = LogMessageType.UserInfo,
            LogMessageAttributes messageAttributes = LogMessageAttributes.UserAttributes,
            System.Int32 maxFileSizeInMb = System.Int32.MaxValue,
            System.String prefix = "",
            System.String suffix = "",
            System.String separator = "_")
        {
            if (TextLogFileManager == null)
            {
                try
                {
                    TextLogFileManager = new TextLogFileManager(directory,
                        baseFileName,
                        extension,
                        maxNumberOfFilesToKeep,
                        messageType,
                        messageAttributes,
                        maxFileSizeInMb,
                        prefix,
                        suffix,
                        separator);

                    // Registering the manager's DequeueTask is what lets CloseResourcesAsync wait
                    // for this manager; a null task is ignored by AddToTaskList.
                    AddToTaskList(TextLogFileManager.DequeueTask);
                }
                catch (System.Exception)
                {
                    // Any failure in the constructor or the registration surfaces as this generic
                    // exception without the original as InnerException; if construction succeeded
                    // and only registration threw, TextLogFileManager stays set and later calls
                    // skip creation.
                    throw new System.Exception("Could not create the Text Log File Manager ");
                }

            }
        }


        /// <summary>
        /// Same once-only pattern as the text manager, with defaults for a full record: every
        /// message type and attribute, and 40 files kept.
        /// </summary>
        public virtual void CreateXmlLogFileManagerInstance(System.String directory,
            System.String baseFileName,
            System.String extension = "xml",
            System.Int32 maxNumberOfFilesToKeep = 40,
            LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All,
            System.Int32 maxFileSizeInMb = System.Int32.MaxValue,
            System.String prefix = "",
            System.String suffix = "",
            System.String separator = "_")
        {
            if (XmlLogFileManager == null)
            {
                try
                {
                    XmlLogFileManager = new XmlLogFileManager(directory,
                        baseFileName,
                        extension,
                        maxNumberOfFilesToKeep,
                        messageType,
                        messageAttributes,
                        maxFileSizeInMb,
                        prefix,
                        suffix,
                        separator);

                    AddToTaskList(XmlLogFileManager.DequeueTask);
                }
                catch (System.Exception)
                {
                    throw new System.Exception("Could not create the XML Log File Manager ");
                }
            }
        }

        /// <summary>
        /// Ensures the singleton exists before delegating, so this can be the first call made into
        /// the logging system.
        /// </summary>
        public static void CreateAndConfigureXmlLogFile(System.String directory,
            System.String baseFileName,
            System.String extension = "xml",
            System.Int32 maxNumberOfFilesToKeep = 40,
            LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All,
            System.Int32 maxFileSizeInMb = System.Int32.MaxValue,
            System.String prefix = "",
            System.String suffix = "",
            System.String separator = "_"
        )
        {
            CreateLogManagerInstance();
            try
            {
                LogManagerInstance.CreateXmlLogFileManagerInstance(directory,
                    baseFileName,
                    extension,
                    maxNumberOfFilesToKeep,
                    messageType,
                    messageAttributes,
                    maxFileSizeInMb,
                    prefix,
                    suffix,
                    separator);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets up the in-memory list that AddToLogList and WriteAll feed; logMessages,
        /// listMaxMessages and messageType are passed to LogListManager unchanged.
        /// </summary>
        public static void CreateAndConfigureLogList(System.Collections.Generic.IList<LogMessage> logMessages = null,
            System.Boolean supportCollectionChangedEventsRange = false,
            System.Int32 listMaxMessages = System.Int32.MaxValue,
            LogMessageType messageType = LogMessageType.All
            )
        {
            CreateLogManagerInstance();
            try
            {
                LogManagerInstance.CreateLogListManagerInstance(logMessages,
                    supportCollectionChangedEventsRange,
                    listMaxMessages,
                    messageType);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public virtual void CreateLogListManagerInstance(System.Collections.Generic.IList<LogMessage> logMessages = null,
            System.Boolean supportCollectionChangedEventsRange = false,
            System.Int32 listMaxMessages = System.Int32.MaxValue,
            LogMessageType messageType = LogMessageType.All)
        {
            try
            {
                // Unlike the file managers, a failure here is rethrown as is rather than wrapped
                // in a new exception.
                if (LogListManager == null)
                {
                    LogListManager = new LogListManager(logMessages,
                        supportCollectionChangedEventsRange,
                        listMaxMessages,
                        messageType);
                    AddToTaskList(LogListManager.DequeueTask);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Takes a name for the TraceSource plus the same file settings as the XML log, defaulting
        /// to the tracelog extension.
        /// </summary>
        public static void CreateAndConfigureTraceSource(System.String traceSourceName,
            System.String directory,
            System.String baseFileName,
            System.String extension = "tracelog",
            System.Int32 maxNumberOfFilesToKeep = 40,
            LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All,
            System.Int32 maxFileSizeInMb = System.Int32.MaxValue,
            System.String prefix = "",
            System.String suffix = "",
            System.String separator = "_")
        {
            CreateLogManagerInstance();
            try
            {
                LogManagerInstance.CreateTraceSourceManagerInstance(traceSourceName,
                    directory,
                    baseFileName,
                    extension,
                    maxNumberOfFilesToKeep,
                    messageType,
                    messageAttributes,
                    maxFileSizeInMb,
                    prefix,
                    suffix,
                    separator);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public virtual void CreateTraceSourceManagerInstance(System.String traceSourceName,
            System.String directory,
            System.String baseFileName,
            System.String extension = "tracelog",
            System.Int32 maxNumberOfFilesToKeep = 40,
            LogMessageType messageType = LogMessageType.All,
            LogMessageAttributes messageAttributes = LogMessageAttributes.All,
            System.Int32 maxFileSizeInMb = System.Int32.MaxValue,
            System.String prefix = "",
            System.String suffix = "",
            System.String separator = "_")
        {
            // The guard tests the TraceSource property rather than the manager, so a manager whose
            // TraceSource is null is replaced by a new one, and the new manager's task is
            // registered alongside the old one.
            if (TraceSource == null)
            {
                try
                {
                    TraceSourceManager = new TraceSourceManager(traceSourceName,
                        directory,
                        baseFileName,
                        extension,
                        maxNumberOfFilesToKeep,
                        messageType,
                        messageAttributes,
                        maxFileSizeInMb,
                        prefix,
                        suffix,
                        separator);

                    AddToTaskList(TraceSourceManager.DequeueTask);
                }
                catch (System.Exception)
                {
                    throw new System.Exception("Could not create the TraceSource Manager");
                }
            }
        }

        /// <summary>
        /// Ignores null tasks and creates the list on first use; it does not check for duplicates.
        /// </summary>
        protected static void AddToTaskList(System.Threading.Tasks.Task task)
        {
            try
            {
                if (task == null)
                {
                    return;
                }

                if (_dequeueTasks == null)
                {
                    _dequeueTasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();
                }

                _dequeueTasks?.Add(task);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method should only be called when the program automatically 
        /// free resources for example in GC/Dispose 
        /// </summary>
        public static void Close()
        {
            // CloseResourcesAsync contains no await, so its whole body, including the wait of up
            // to 15 seconds, runs on the calling thread before this call returns even though the
            // returned task is not awaited.
            LogManagerInstance?.CloseResourcesAsync();
        }

        /// <summary>
        /// Goes to the trace source only; when no trace manager exists, the message is built and
        /// dropped.
        /// </summary>
        public static void WriteToTraceSource(System.String basicMessage,
            System.String additionnalMessageInfo = "",
            LogMessageType messageType = LogMessageType.Verbose,
            LogMessageEncoding additionnalMessageInfoEncoding = LogMessageEncoding.ASCII,
            [System.Runtime.CompilerServices.CallerMemberName] System.String callingMethod = null,
            [System.Runtime.CompilerServices.CallerFilePath] System.String callingFilePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] System.Int32 callingFileLineNumber = 0)
        {
            // Caller member, file and line come from the Caller attributes, which C# fills in at
            // the call site when the arguments are omitted; DateTime.Now stamps local time.
            LogMessage logMessage = new LogMessage(messageType,
                basicMessage, additionnalMessageInfo,
                System.DateTime.Now, additionnalMessageInfoEncoding,
                callingFilePath, callingMethod, callingFileLineNumber);
            TraceSourceManager?.Write(logMessage);
        }

        public static void WriteToTraceSource(LogMessage logMessage)
        {
            TraceSourceManager?.Write(logMessage);
        }


        /// <summary>
        /// Sends to the text file, XML file and trace source but not to the list; AddToLogList and
        /// WriteAll cover the list.
        /// </summary>
        public static void Write(System.String basicMessage,
            System.String additionnalMessageInfo = "",
            LogMessageType messageType = LogMessageType.Verbose,
            LogMessageEncoding additionnalMessageInfoEncoding = LogMessageEncoding.ASCII,
            [System.Runtime.CompilerServices.CallerMemberName] System.String callingMethod = null,
            [System.Runtime.CompilerServices.CallerFilePath] System.String callingFilePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] System.Int32 callingFileLineNumber = 0)
        {
            LogMessage logMessage = new LogMessage(messageType,
                basicMessage, additionnalMessageInfo,
                System.DateTime.Now, additionnalMessageInfoEncoding,
                callingFilePath, callingMethod, callingFileLineNumber);
            Write(logMessage);
        }

        public static void Write(LogMessage logMessage)
        {
            // Each manager is optional and a missing one is skipped; nothing here catches, so a
            // manager that throws keeps the later ones from receiving the message.
            TextLogFileManager?.Write(logMessage);
            XmlLogFileManager?.Write(logMessage);
            TraceSourceManager?.Write(logMessage);
        }

        public static void AddToLogList(System.String basicMessage,
            System.String additionnalMessageInfo = "",
            LogMessageType messageType = LogMessageType.Verbose,
            LogMessageEncoding additionnalMessageInfoEncoding = LogMessageEncoding.ASCII,
            [System.Runtime.CompilerServices.CallerMemberName] System.String callingMethod = null,
            [System.Runtime.CompilerServices.CallerFilePath] System.String callingFilePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] System.Int32 callingFileLineNumber = 0)
        {
            LogMessage logMessage = new LogMessage(messageType,
                basicMessage, additionnalMessageInfo,
                System.DateTime.Now, additionnalMessageInfoEncoding,
                callingFilePath, callingMethod, callingFileLineNumber);
            AddToLogList(logMessage);
        }

        public static void AddToLogList(LogMessage logMessage)
        {
            LogListManager?.Write(logMessage);
        }

        /// <summary>
        /// The only write method that reaches all four targets and the only one that swallows
        /// exceptions, so a failure in an earlier target silently stops the later ones.
        /// </summary>
        public static void WriteAll(System.String basicMessage,
            System.String additionnalMessageInfo = "",
            LogMessageType messageType = LogMessageType.Verbose,
            LogMessageEncoding additionnalMessageInfoEncoding = LogMessageEncoding.ASCII,
            [System.Runtime.CompilerServices.CallerMemberName] System.String callingMethod = null,
            [System.Runtime.CompilerServices.CallerFilePath] System.String callingFilePath = null,
            [System.Runtime.CompilerServices.CallerLineNumber] System.Int32 callingFileLineNumber = 0)
        {
            try
            {
                LogMessage logMessage = new LogMessage(messageType,
                    basicMessage, additionnalMessageInfo,
                    System.DateTime.Now, additionnalMessageInfoEncoding,
                    callingFilePath, callingMethod, callingFileLineNumber);
                LogListManager?.Write(logMessage);
                TextLogFileManager?.Write(logMessage);
                XmlLogFileManager?.Write(logMessage);
                TraceSourceManager?.Write(logMessage);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Appends one line straight to the file at path, bypassing the managers and their queues,
        /// so it works even before any Create call; every failure, such as a missing directory, is
        /// swallowed.
        /// </summary>
        public static void Log(System.String path, System.String message, System.Boolean addTime = true)
        {
            System.Text.StringBuilder stringBuilder;
            try
            {
                stringBuilder = new System.Text.StringBuilder();

                if (addTime)
                {
                    System.DateTime currentTime = System.DateTime.Now;
                    // With addTime, the line starts with DateTime.ToString() in the current
                    // culture's default format, then the milliseconds as three digits and a colon,
                    // so millisecond 7 appears as .007: before the message.
                    stringBuilder.Append(currentTime.ToString()).Append(".").
                        Append(currentTime.Millisecond.ToString("D3")).Append(": ");
                }

                // The newline is appended here so each Log call contributes exactly one line to
                // the file.
                stringBuilder.Append(message).Append(System.Environment.NewLine);
                lock (_lockBasicLogFile)
                {
                    try
                    {
                        // AppendAllText creates the file when it does not exist and opens and
                        // closes it on every call, so each line costs one file open inside the
                        // lock.
                        System.IO.File.AppendAllText(path, stringBuilder.ToString());
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.String errorMessage = "Exception when writing to log file: " + ex.Message + " ";
            }
        }

        /// <summary>
        /// Echoes every remaining line of the reader to the console until ReadLine returns null at
        /// end of stream; the reader is not disposed here, so the caller keeps ownership of it.
        /// </summary>
        public static void DumpLog(System.IO.StreamReader streamReader)
        {
            System.String line;

            // Read and display lines from the file until the end of 
            // the file is reached.
            while ((line = streamReader.ReadLine()) != null)
            {
                System.Console.WriteLine(line);
            }
        }

        /// <summary>
        /// If the log file is currently being used, we need to try to read it without lock
        /// </summary>
        private static System.Boolean LoadXmlLogFileNoLock(System.String fullFileName,
            out System.Collections.Generic.IList<LogMessage> logMessageCollection,
            System.Type type)
        {
            try
            {
                // The parameterless LogMessage constructor, which XmlSerializer uses for each
                // element, increments this counter, so the reset numbers the loaded messages 1, 2,
                // 3 in the order they are created.
                LogMessage.SerializationLastMessageId = 0; //Just to make sure that MessageId correspond to the element index

                // Fragment conformance accepts a file of sibling LogMessage elements with no
                // single root, and turning CheckCharacters off lets characters that strict XML
                // rejects pass through the reader.
                System.Xml.XmlReaderSettings xmlReaderSettings = new System.Xml.XmlReaderSettings
                {
                    ConformanceLevel = System.Xml.ConformanceLevel.Fragment,
                    CheckCharacters = false,
                    ValidationType = System.Xml.ValidationType.None
                };

                // FileShare.ReadWrite lets the file be opened while another handle is still
                // writing to it; 409600 is the stream buffer size in bytes and SequentialScan
                // hints a front-to-back read.
                using (System.IO.FileStream fileStream = new System.IO.FileStream(
                    fullFileName,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    System.IO.FileShare.ReadWrite,
                    409600,
                    System.IO.FileOptions.SequentialScan))
                {
                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(fileStream, xmlReaderSettings);

                    System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                    xmlDocument.LoadXml("<LogMessageList/>"); //Must correspond to the value of the XmlRootAttribute(Element) below
                    // AppendChild copies every fragment node from the reader as children of the
                    // root, giving the serializer one well-formed document whose root matches the
                    // ElementName set next.
                    xmlDocument.DocumentElement.CreateNavigator().AppendChild(xmlReader);
                    System.Xml.Serialization.XmlRootAttribute xmlRootAttribute =
                        new System.Xml.Serialization.XmlRootAttribute
                        {
                            ElementName = "LogMessageList",
                            IsNullable = true
                        };
                    // type has to deserialize from a LogMessageList root and be castable to IList
                    // of LogMessage; any mismatch throws inside the try and yields false.
                    System.Xml.Serialization.XmlSerializer xmlSerializer =
                        new System.Xml.Serialization.XmlSerializer(type, xmlRootAttribute);

                    using (System.Xml.XmlReader reader = new System.Xml.XmlNodeReader(xmlDocument))
                    {
                        logMessageCollection =
                            (System.Collections.Generic.IList<LogMessage>)xmlSerializer.Deserialize(reader);
                    }

                    xmlReader.Dispose();

                    return true;
                }
            }
            catch (System.Exception)
            {
                // On any failure the out value is null, so callers must check the returned flag
                // before using the collection.
                logMessageCollection = null;
                return false;
            }
        }

        public static System.Boolean LoadXmlLogFile(System.String fullFileName,
            out System.Collections.Generic.IList<LogMessage> logMessageCollection,
            System.Type type)
        {
            try
            {
                // Refuses the file the running XmlLogFileManager writes, compared by exact string
                // equality, so only that same path string is rejected; with no XML manager the
                // property is null, and a null fullFileName is refused here too.
                if (fullFileName == XmlLogFileFullPathName)
                {
                    logMessageCollection = null;
                    return false; //We do not load the Xml while it is running. It could create some locks issues and since the text and Xml are two different files logging may flood
                }

                return LoadXmlLogFileNoLock(fullFileName, out logMessageCollection, type);
            }
            catch (System.Exception)
            {
                logMessageCollection = null;
                return false;
            }
        }

        /// <summary>
        /// Streams the file and prints the outer XML of each LogMessage element to the console
        /// without building a document; it shares the file like the loader above and swallows every
        /// error.
        /// </summary>
        protected virtual void ReadBuildInXmlLogFile(System.String xmlLogFileFullPathName)
        {
            try
            {
                using (System.IO.FileStream logFileStream = new System.IO.FileStream(
                    xmlLogFileFullPathName,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read,
                    System.IO.FileShare.ReadWrite))
                {
                    System.Xml.XmlReaderSettings xmlSettings = new System.Xml.XmlReaderSettings
                    {
                        CheckCharacters = false //No XML output escape all control chars needed
                    };
                    //Any character inside CDATA section are ignored anyways
                    xmlSettings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;

                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(logFileStream, xmlSettings);
                    while (xmlReader.Read())
                    {
                        switch (xmlReader.NodeType)
                        {
                            case System.Xml.XmlNodeType.Element:
                                // ReadOuterXml moves the reader past the element it returns, so
                                // this loop consumes adjacent LogMessage elements one after
                                // another and stops at the first other node, such as whitespace
                                // between them, which the outer Read then steps past.
                                while (xmlReader.NodeType == System.Xml.XmlNodeType.Element && xmlReader.Name == "LogMessage")
                                {
                                    System.String outerXml = xmlReader.ReadOuterXml();
                                    System.Console.WriteLine(outerXml);
                                }

                                break;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Builds the text for one message, keeping only parts whose LogMessageAttributes flag is
        /// set in messageAttributesFilter and whose value is non-empty; a null message, an
        /// exception or a result with no content gives null.
        /// </summary>
        protected virtual System.String FormatToText(LogMessage logMessage, LogMessageAttributes messageAttributesFilter)
        {
            if (logMessage == null)
            {
                return null;
            }

            bool pendingMessagePart = false;

            LogMessageType logMessageType = logMessage.LogMessageType;

            try
            {
                System.Text.StringBuilder logBuilder = new System.Text.StringBuilder();

                // NoLabel messages print the bare BasicMessage only and ignore every other
                // attribute flag.
                if (logMessageType == LogMessageType.NoLabel)
                {
                    if ((messageAttributesFilter & LogMessageAttributes.BasicMessage) != 0)
                    {
                        if (!(string.IsNullOrEmpty(logMessage?.BasicMessage)))
                        {
                            logBuilder.Append(logMessage.BasicMessage).Append(System.Environment.NewLine);
                            pendingMessagePart = true;
                        }
                    }
                }
                else
                {
                    // Only these five exact values get a label; any other value, including a
                    // combination of flags, prints without one.
                    switch (logMessageType)
                    {
                        case LogMessageType.Critical:
                            logBuilder.Append("<Critical> ");
                            break;
                        case LogMessageType.Error:
                            logBuilder.Append("<Error> ");
                            break;
                        case LogMessageType.Warning:
                            logBuilder.Append("<Warning> ");
                            break;
                        case LogMessageType.Information:
                            logBuilder.Append("<Info> ");
                            break;
                        case LogMessageType.Verbose:
                            logBuilder.Append("<Verbose> ");
                            break;
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.MessageTime) != 0)
                    {
                        if (!(string.IsNullOrEmpty(logMessage?.MessageTime)))
                        {
                            logBuilder.Append(logMessage.MessageTime).Append(": ");
                        }
                    }


                    if ((messageAttributesFilter & LogMessageAttributes.BasicMessage) != 0)
                    {
                        if (!(string.IsNullOrEmpty(logMessage?.BasicMessage)))
                        {
                            pendingMessagePart = true;
                            logBuilder.Append(logMessage.BasicMessage).Append(System.Environment.NewLine);
                        }
                    }

                    // From here each part that follows earlier content starts with a tab,
                    // indenting it under the line ended by the previous part.
                    if ((messageAttributesFilter & LogMessageAttributes.CallingFilePath) != 0)
                    {
                        if (!(string.IsNullOrEmpty(logMessage?.CallingFilePath)))
                        {
                            if (pendingMessagePart)
                            {
                                logBuilder.Append(("\t"));
                            }

                            pendingMessagePart = true;
                            logBuilder.Append("File: ").Append(logMessage.CallingFilePath).Append(System.Environment.NewLine);
                        }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.CallingMethod) != 0)
                    {
                        if (!(string.IsNullOrEmpty(logMessage?.CallingMethod)))
                        {
                            if (pendingMessagePart)
                            {
                                logBuilder.Append(("\t"));
                            }

                            pendingMessagePart = true;
                            logBuilder.Append("Method: ").Append(logMessage.CallingMethod);
                            // The line number joins the method only when its flag is set and it is
                            // non-zero; the method part ends without a newline, so additional
                            // info, if present, follows on the same line after a tab.
                            if ((messageAttributesFilter & LogMessageAttributes.CallingFileLineNumber) != 0)
                            {
                                if ((logMessage?.CallingFileLineNumber) != 0)
                                {
                                    logBuilder.Append(" Line: ").Append(logMessage.CallingFileLineNumber);
                                }
                            }
                        }
                    }

                    if ((messageAttributesFilter & LogMessageAttributes.AdditionnalMessageInfo) != 0)
                    {
                        if (!(string.IsNullOrEmpty(logMessage?.AdditionnalMessageInfo)))
                        {
                            if (pendingMessagePart)
                            {
                                logBuilder.Append(("\t"));
                            }

                            pendingMessagePart = true;
                            logBuilder.Append(logMessage.AdditionnalMessageInfo).Append(System.Environment.NewLine);
                        }
                    }
                }

                if (!pendingMessagePart)
                {
                    return null;
                }

                return logBuilder.ToString();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shutdown runs in a fixed order: every dequeue task is cancelled, then awaited with a
        /// bounded wait, and the queues are disposed last so that loops which finished within the
        /// wait are no longer reading them.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task CloseResourcesAsync()
        {
            TextLogFileManager?.CancelDequeueTask();
            XmlLogFileManager?.CancelDequeueTask();
            LogListManager?.CancelDequeueTask();
            TraceSourceManager?.CancelDequeueTask();

            try
            {
                if (_dequeueTasks?.Count > 0)
                {
                    var waitTasks = System.Threading.Tasks.Task.WhenAll(_dequeueTasks);
                    try
                    {
                        // Wait blocks for at most 15 seconds; it throws an AggregateException when
                        // any task faulted or was cancelled, and swallowing it keeps the queue
                        // disposal below reachable.
                        waitTasks?.Wait(15 * 1000);
                    }
                    catch (System.Exception)
                    {
                    }

                    if (waitTasks != null)
                    {
                        if (waitTasks.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
                        {
                            var waitTime = waitTasks.Status;
                        }
                    }

                    foreach (var task in _dequeueTasks)
                    {
                        if (task != null)
                        {
                            var completed = task.IsCompleted;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            TextLogFileManager?.DisposeMessageQueue();
            XmlLogFileManager?.DisposeMessageQueue();
            LogListManager?.DisposeMessageQueue();
            TraceSourceManager?.DisposeMessageQueue();
        }
    }
}
namespace Pritarix.Standard.Models.Diagnostics
{
    /// <summary>
    /// Create in Xml a (De)Serialize Class with Pure attribute.
    /// System.Serializable is required to support deep copy using a memory stream
    /// </summary>
    [System.Serializable]
    public class LogMessage : Pritarix.Standard.MVVM.ObservableObject, IFilteredObject
    {
        /// <summary>
        /// Backing fields for the observable properties; each setter goes through SetProperty from
        /// ObservableObject.
        /// </summary>
        private LogMessageType _logMessageType;
        private System.Int32 _messageId;
        private System.String _messageTime;
        private System.String _basicMessage;
        private System.String _additionnalMessageInfo;
        private LogMessageEncoding _additionnalMessageInfoEncoding;

        private System.DateTime _dateTime;

        private System.String _callingFilePath;
        private System.String _callingMethod;
        private System.Int32 _callingFileLineNumber;

        /// <summary>
        /// Shared by every LogMessage and incremented without locking by the parameterless
        /// constructor; LoadXmlLogFileNoLock resets it before each load.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static System.Int32 SerializationLastMessageId = 0;

        public LogMessage()
        {
            // Only this constructor numbers messages; the full constructor below does not chain to
            // it, so messages built by the write methods keep MessageId 0.
            MessageId = ++SerializationLastMessageId;
        }

        public LogMessage(LogMessageType logMessageType,
            System.String basicMessage,
            System.String additionnalMessageInfo,
            System.DateTime dateTime,
            LogMessageEncoding additionnalMessageInfoEncoding = LogMessageEncoding.ASCII,
            System.String callingFilePath = "",
            System.String callingMethod = "",
            System.Int32 callingFileLineNumber = -1)
        {
            LogMessageType = logMessageType;
            BasicMessage = basicMessage;
            AdditionnalMessageInfo = additionnalMessageInfo;
            // DateTime is assigned before the NoLabel check because its setter fills MessageTime;
            // the NoLabel branch then blanks MessageTime, which reversing the order would undo.
            DateTime = dateTime;
            AdditionnalMessageInfoEncoding = additionnalMessageInfoEncoding;

            if (LogMessageType == LogMessageType.NoLabel)
            {
                //Very fast logging
                MessageTime = "";
                CallingFilePath = "";
                CallingMethod = "";
                CallingFileLineNumber = 0;
            }
            else
            {
                CallingFilePath = callingFilePath;
                CallingMethod = callingMethod;
                CallingFileLineNumber = callingFileLineNumber;
            }
        }

        public LogMessageType LogMessageType
        {
            get => _logMessageType;
            set => SetProperty(ref _logMessageType, value);
        }

        /// <summary>
        /// Save bytes with this field. It has no purpose to be serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.Int32 MessageId
        {
            get => _messageId;
            set => SetProperty(ref _messageId, value);
        }

        public LogMessageEncoding AdditionnalMessageInfoEncoding
        {
            get => _additionnalMessageInfoEncoding;
            set => SetProperty(ref _additionnalMessageInfoEncoding, value);
        }

        /// <summary>
        /// By the XmlSerializer Specified convention, the encoding is written only when a non-empty
        /// cleaned AdditionnalMessageInfo is written, tying the two together.
        /// </summary>
        public System.Boolean AdditionnalMessageInfoEncodingSpecified => CleanXmlAdditionnalMessageInfoSpecified;

        /// <summary>
        /// Save bytes with this field. It has no purpose to be serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.String MessageTime
        {
            get => _messageTime;
            set => SetProperty(ref _messageTime, value);
        }

        /// <summary>
        /// Save bytes with this field. It has no purpose to be serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.String BasicMessage
        {
            get => _basicMessage;
            set => SetProperty(ref _basicMessage, value);
        }

        /// <summary>
        /// If the Xml in invalid, we do not use this field.
        /// </summary>
        [System.Xml.Serialization.XmlElement("BasicMessage")]
        public System.String CleanXmlBasicMessage
        {
            // Serialized under the element name BasicMessage: text that fails IsValidXmlString is
            // written with its invalid characters removed, valid text goes out unchanged, and any
            // error yields an empty string.
            get
            {
                try
                {
                    if (BasicMessage != null && !Pritarix.Standard.ExtensionsUtils.XmlExtension.IsValidXmlString(BasicMessage))
                    {
                        return Pritarix.Standard.ExtensionsUtils.XmlExtension.RemoveInvalidXmlChars(BasicMessage);
                    }

                    return BasicMessage;
                }
                catch (System.Exception)
                {
                    return "";
                }

            }
            set
            {
                // When read back, the raw bytes win whichever element comes first: if
                // XmlBasicMessage already restored invalid text, its getter is non-empty and this
                // cleaned copy is skipped; if this element comes first, the bytes arriving later
                // overwrite it.
                if (XmlBasicMessage == null || XmlBasicMessage.Length == 0) //If the xml is valid then we want to keep it
                {
                    BasicMessage = value;
                }
            }
        }

        /// <summary>
        /// Null or empty messages are left out of the XML through the Specified convention.
        /// </summary>
        public System.Boolean CleanXmlBasicMessageSpecified => (!string.IsNullOrEmpty(CleanXmlBasicMessage));

        [System.Xml.Serialization.XmlElement("XmlBasicMessage")]
        /// <summary>
        /// If the Xml in invalid, we used this field.
        /// </summary>
        public System.Byte[] XmlBasicMessage
        {
            // Returns UTF-8 bytes only for text that fails IsValidXmlString, which XmlSerializer
            // writes as base64, so the exact original survives alongside the cleaned BasicMessage
            // element.
            get
            {
                try
                {
                    if (BasicMessage != null && !Pritarix.Standard.ExtensionsUtils.XmlExtension.IsValidXmlString(BasicMessage))
                    {
                        return System.Text.Encoding.UTF8.GetBytes(BasicMessage);
                    }

                    return null;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            // Null or empty byte arrays leave BasicMessage untouched, and decoding errors are
            // swallowed.
            set
            {
                if (value == null)
                {
                    return;
                }

                try
                {
                    if (value.Length != 0)
                    {
                        BasicMessage = System.Text.Encoding.UTF8.GetString(value);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Recomputes the getter, so this element appears only for messages whose text is not valid
        /// XML.
        /// </summary>
        public System.Boolean XmlBasicMessageSpecified => (XmlBasicMessage != null && XmlBasicMessage.Length != 0);

        /// <summary>
        /// Save bytes with this field. It has no purpose to be serialized.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public System.String AdditionnalMessageInfo
        {
            get => _additionnalMessageInfo;
            set => SetProperty(ref _additionnalMessageInfo, value);
        }

        /// <summary>
        /// If the Xml in invalid, we do not use this field.
        /// </summary>
        [System.Xml.Serialization.XmlElement("AdditionnalMessageInfo")]
        public System.String CleanXmlAdditionnalMessageInfo
        {
            // Mirrors the BasicMessage pair: cleaned text under AdditionnalMessageInfo, an empty
            // string on error.
            get
            {
                try
                {
                    if (AdditionnalMessageInfo != null && !Pritarix.Standard.ExtensionsUtils.XmlExtension.IsValidXmlString(AdditionnalMessageInfo))
                    {
                        return Pritarix.Standard.ExtensionsUtils.XmlExtension.RemoveInvalidXmlChars(AdditionnalMessageInfo);
                    }

                    return AdditionnalMessageInfo;
                }
                catch (System.Exception)
                {
                    return "";
                }

            }
            set
            {
                // Same precedence as the BasicMessage pair: exact bytes already restored from
                // XmlAdditionnalMessageInfo are not replaced by the cleaned copy.
                if (XmlAdditionnalMessageInfo == null || XmlAdditionnalMessageInfo.Length == 0) //If the xml is valid then we want to kee it
                {
                    AdditionnalMessageInfo = value;
                }
            }
        }

        public System.Boolean CleanXmlAdditionnalMessageInfoSpecified => (!string.IsNullOrEmpty(CleanXmlAdditionnalMessageInfo));

        [System.Xml.Serialization.XmlElement("XmlAdditionnalMessageInfo")]
        /// <summary>
        /// If the Xml in invalid, we used this field.
        /// </summary>
        public System.Byte[] XmlAdditionnalMessageInfo
        {
            get
            {
                try
                {
                    // UTF-8 bytes only for text that fails IsValidXmlString, written as base64
                    // next to the cleaned element.
                    if (AdditionnalMessageInfo != null && !Pritarix.Standard.ExtensionsUtils.XmlExtension.IsValidXmlString(AdditionnalMessageInfo))
                    {
                        return System.Text.Encoding.UTF8.GetBytes(AdditionnalMessageInfo);
                    }

                    return null;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                try
                {
                    if (value.Length != 0)
                    {
                        AdditionnalMessageInfo = System.Text.Encoding.UTF8.GetString(value);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        public System.Boolean XmlAdditionnalMessageInfoSpecified => (XmlAdditionnalMessageInfo != null && XmlAdditionnalMessageInfo.Length != 0);

        public System.String CallingFilePath
        {
            get => _callingFilePath;
            set => SetProperty(ref _callingFilePath, value);
        }

        public System.String CallingMethod
        {
            get => _callingMethod;
            set => SetProperty(ref _callingMethod, value);
        }

        public System.Int32 CallingFileLineNumber
        {
            get => _callingFileLineNumber;
            set => SetProperty(ref _callingFileLineNumber, value);
        }

        public System.DateTime DateTime
        {
            get => _dateTime;
            set
            {
                // MessageTime is rebuilt only when SetProperty returns true for the new value,
                // keeping the two in step.
                if (SetProperty(ref _dateTime, value))
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    // The custom format gives month/day/year and 24-hour time, with / replaced by
                    // the current culture's date separator, and the milliseconds are appended as
                    // three digits, so 7 ms ends the string with .007.
                    MessageTime = builder
                        .Append(DateTime.ToString("MM/dd/yyyy HH:mm:ss.")).Append(DateTime.Millisecond.ToString("D3"))
                        .ToString();
                }
            }
        }

        /// <summary>
        /// Returns true when strFilter is null or when any text field contains it, ignoring case;
        /// null fields never match, and only when nothing matches does the line number decide.
        /// </summary>
        public System.Boolean Filter(System.String strFilter)
        {
            if ((strFilter != null)
            && ((MessageTime == null) || (!MessageTime.ToLower().Contains(strFilter.ToLower())))
            && ((BasicMessage == null) || (!BasicMessage.ToLower().Contains(strFilter.ToLower())))
            && ((AdditionnalMessageInfo == null) || (!AdditionnalMessageInfo.ToLower().Contains(strFilter.ToLower())))
            && ((CallingFilePath == null) || (!CallingFilePath.ToLower().Contains(strFilter.ToLower())))
            && ((CallingMethod == null) || (!CallingMethod.ToLower().Contains(strFilter.ToLower()))))
            {
                return CallingFileLineNumber.ToString().Contains(strFilter.ToLower());
            }

            return true;
        }

        /// <summary>
        /// Information messages, tested as a flag, pass only when informationEnable is true; every
        /// other type passes.
        /// </summary>
        public bool FilterInformation(bool informationEnable)
        {
            if ((LogMessageType & LogMessageType.Information) != 0)
            {
                return informationEnable;
            }

            return true;
        }

        /// <summary>
        /// Prints the message to the console in a fixed layout; unlike FormatToText it applies no
        /// attribute filter and always prints file, method and line for labelled messages, even
        /// when they are empty.
        /// </summary>
        public void Dump()
        {
            System.Text.StringBuilder logMessage = new System.Text.StringBuilder();

            if (this.LogMessageType == LogMessageType.NoLabel)
            {
                logMessage.Append(this.BasicMessage).Append(System.Environment.NewLine);
            }
            else
            {
                switch (this.LogMessageType)
                {
                    case LogMessageType.Critical:
                        logMessage.Append("<Critical> ");
                        break;
                    case LogMessageType.Error:
                        logMessage.Append("<Error> ");
                        break;
                    case LogMessageType.Warning:
                        logMessage.Append("<Warning> ");
                        break;
                    case LogMessageType.Information:
                        logMessage.Append("<Info> ");
                        break;
                    case LogMessageType.Verbose:
                        logMessage.Append("<Verbose> ");
                        break;
                }


                if (!string.IsNullOrEmpty(this.MessageTime))
                {
                    logMessage.Append(this.MessageTime).Append(": ");
                }

                logMessage.Append(this.BasicMessage).Append(": ").Append(System.Environment.NewLine);

                logMessage.Append("\t(File: ").Append(this.CallingFilePath)
                    .Append(" Method: ").Append(this.CallingMethod)
                    .Append(" Line: ").Append(this.CallingFileLineNumber).Append(")");

                // Additional info goes on its own tab-indented line after a colon; without it the
                // entry ends right after the closing parenthesis.
                if (AdditionnalMessageInfo?.Length > 0)
                {
                    logMessage.Append(": ").Append(System.Environment.NewLine).Append("\t")
                        .Append(this.AdditionnalMessageInfo).Append(System.Environment.NewLine);
                }
                else
                {
                    logMessage.Append(System.Environment.NewLine);
                }
            }

            System.Console.WriteLine(logMessage);
        }
    }
}
