/*
 * Holds the state a log view needs to show LogMessage entries: which message types and attributes
 * are displayed, which Enable* filter values are set, an id window and auto-scroll. The mode
 * follows the static switches of DebuggableObservableObject. Debug or the full log window gives
 * All controls, user diagnostics gives diagnostic ones, and otherwise user mode sets None and
 * shows user messages. Both constructors subscribe to DebugEnableChanged and
 * UserDiagnosticsEnableChanged, then call InitializePropertiesState to pick the starting mode from
 * the current switches; Dispose unsubscribes them. These properties only hold filter values;
 * nothing here filters LogMessages.
 */
using System.Collections.Generic;

using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.MVVM
{
    public class LogViewModel : BaseViewModel
    {
        #region Constructor
        public LogViewModel()
        {
            // Exposes the shared switches through an instance so the view can bind to their
            // Binding properties.
            DebuggableObject = new DebuggableObservableObject();

            DebuggableObservableObject.DebugEnableChanged += OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged += OnUserDiagnosticsEnableChanged;

            InitializePropertiesState();
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one sets the title and the message list. The
        /// list is kept by reference, not copied.
        /// </summary>
        public LogViewModel(IList<LogMessage> logMessages)
        {
            DebuggableObject = new DebuggableObservableObject();

            ViewTitle = "Log Infos";
            LogMessages = logMessages;

            DebuggableObservableObject.DebugEnableChanged += OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged += OnUserDiagnosticsEnableChanged;

            InitializePropertiesState();
        }
        #endregion

        #region Properties
        private DebuggableObservableObject _debuggableObject;
        public IList<LogMessage> LogMessages
        {
            get { return _logMessages; }
            set { SetProperty(ref _logMessages, value); }
        }
        /// <summary>
        /// Starts at -1, the value UnhideLogMessages restores. HideAllPreviousMessages moves it to
        /// a given id.
        /// </summary>
        public int MinIdToShow
        {
            get { return _minIdToShow; }
            set { SetProperty(ref _minIdToShow, value); }
        }
        public int MaxIdToShow
        {
            get { return _maxIdToShow; }
            set { SetProperty(ref _maxIdToShow, value); }
        }
        public DebuggableObservableObject DebuggableObject
        {
            get { return _debuggableObject; }
            set { SetProperty(ref _debuggableObject, value); }
        }
        public bool FullLogWindowEnable
        {
            get { return _fullLogWindowEnable; }
            set
            {
                SetProperty(ref _fullLogWindowEnable, value);

                // The setter's return value is not checked, so the mode is re-applied even when
                // the value did not change. Branch order sets precedence: the full log window or
                // debug wins over user diagnostics, which wins over user mode.
                if (value || DebuggableObservableObject.DebugEnable)
                {
                    SetDebugModeForMessagesControls();
                    SetDebugModeForMessagesDisplayed();
                }
                else if (DebuggableObservableObject.UserDiagnosticsEnable)
                {
                    SetDiagnosticModeForMessagesControls();
                    // Only the displayed attributes are narrowed, with a bitwise AND, and the
                    // displayed type is kept. For example, attributes set to All become
                    // DiagnosticAttributes, and UserAttributes keep only their bits shared with
                    // DiagnosticAttributes.
                    DisplayedLogMessageAttributes &= LogMessageAttributes.DiagnosticAttributes;
                }
                else
                {
                    SetUserModeForMessagesControls();
                    SetUserModeForMessagesDisplayed();
                }
            }
        }
        public bool AutoScroll
        {
            get { return _autoScroll; }
            set { SetProperty(ref _autoScroll, value); }

        }
        public LogMessageType DisplayedLogMessageType
        {
            get { return _displayedLogMessageType; }
            set { SetProperty(ref _displayedLogMessageType, value); }

        }
        public LogMessageAttributes DisplayedLogMessageAttributes
        {
            get { return _displayedLogMessageAttributes; }
            set { SetProperty(ref _displayedLogMessageAttributes, value); }

        }
        public LogMessageType EnableLogMessageType
        {
            get { return _enableLogMessageType; }
            set { SetProperty(ref _enableLogMessageType, value); }

        }
        public LogMessageAttributes EnableLogMessageAttributes
        {
            get { return _enableLogMessageAttributes; }
            set { SetProperty(ref _enableLogMessageAttributes, value); }

        }
        public bool EnableAutoScroll
        {
            get { return _enableAutoScroll; }
            set { SetProperty(ref _enableAutoScroll, value); }

        }
        #endregion
        #region Methods
        public void SetUserModeForMessagesControls()
        {
            EnableLogMessageType = LogMessageType.None;
            EnableLogMessageAttributes = LogMessageAttributes.None;
        }
        public void SetDiagnosticModeForMessagesControls()
        {
            EnableLogMessageType = LogMessageType.All;
            EnableLogMessageAttributes = LogMessageAttributes.DiagnosticAttributes;
        }
        public void SetDebugModeForMessagesControls()
        {
            EnableLogMessageType = LogMessageType.All;
            EnableLogMessageAttributes = LogMessageAttributes.All;
        }
        /// <summary>
        /// Also calls UnhideLogMessages, so returning to user mode resets MinIdToShow to -1. The
        /// diagnostic and debug variants leave it unchanged.
        /// </summary>
        public void SetUserModeForMessagesDisplayed()
        {
            DisplayedLogMessageType = LogMessageType.UserInfo;
            DisplayedLogMessageAttributes = LogMessageAttributes.UserAttributes;

            UnhideLogMessages();
        }

        public void SetDiagnosticModeForMessagesDisplayed()
        {
            DisplayedLogMessageType = LogMessageType.All;
            DisplayedLogMessageAttributes = LogMessageAttributes.DiagnosticAttributes;
        }
        /// <summary>
        /// Sets the same values as SetDiagnosticModeForMessagesDisplayed. The two modes differ only
        /// in their Enable* values.
        /// </summary>
        public void SetDebugModeForMessagesDisplayed()
        {
            DisplayedLogMessageType = LogMessageType.All;
            DisplayedLogMessageAttributes = LogMessageAttributes.DiagnosticAttributes;
        }


        /// <summary>
        /// Only stores the id as MinIdToShow; nothing here removes messages from LogMessages.
        /// </summary>
        public void HideAllPreviousMessages(int oldesMessageIdToDisplay)
        {
            MinIdToShow = oldesMessageIdToDisplay;
        }
        public void UnhideLogMessages()
        {
            MinIdToShow = -1;
        }
        /// <summary>
        /// Uses the same precedence as the FullLogWindowEnable setter, but a diagnostic start sets
        /// the displayed type and attributes outright instead of narrowing them.
        /// FullLogWindowEnable is still false when both constructors call this, so only the static
        /// switches decide.
        /// </summary>
        private void InitializePropertiesState()
        {
            if (DebuggableObservableObject.DebugEnable || FullLogWindowEnable)
            {
                SetDebugModeForMessagesControls();
                SetDebugModeForMessagesDisplayed();
            }
            else if (DebuggableObservableObject.UserDiagnosticsEnable)
            {
                SetDiagnosticModeForMessagesControls();
                SetDiagnosticModeForMessagesDisplayed();
            }
            else
            {
                SetUserModeForMessagesControls();
                SetUserModeForMessagesDisplayed();
            }

        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Runs after DebugEnable has changed, with the new value in enable. Its branches mirror
        /// the FullLogWindowEnable setter, so turning debug off while user diagnostics is on keeps
        /// the displayed type and narrows the attributes.
        /// </summary>
        public void OnDebugEnableChanged(object sender, bool enable)
        {
            if (enable || FullLogWindowEnable)
            {
                SetDebugModeForMessagesControls();
                SetDebugModeForMessagesDisplayed();
            }
            else if (DebuggableObservableObject.UserDiagnosticsEnable)
            {
                SetDiagnosticModeForMessagesControls();
                DisplayedLogMessageAttributes &= LogMessageAttributes.DiagnosticAttributes;
            }
            else
            {
                SetUserModeForMessagesControls();
                SetUserModeForMessagesDisplayed();
            }
        }
        /// <summary>
        /// Does nothing while debug or the full log window is on, since they take precedence.
        /// Otherwise, enabling switches to diagnostic mode and disabling returns to user mode,
        /// which also resets MinIdToShow.
        /// </summary>
        public void OnUserDiagnosticsEnableChanged(object sender, bool enable)
        {
            if (enable)
            {
                if (!DebuggableObservableObject.DebugEnable && !FullLogWindowEnable)
                {
                    SetDiagnosticModeForMessagesControls();
                    SetDiagnosticModeForMessagesDisplayed();
                }
            }
            else
            {
                if (!DebuggableObservableObject.DebugEnable && !FullLogWindowEnable)
                {
                    SetUserModeForMessagesControls();
                    SetUserModeForMessagesDisplayed();
                }
            }
        }
        #endregion

        #region Destructors
        protected override void FreeManagedResources()
        {
            base.FreeManagedResources();

            DebuggableObservableObject.DebugEnableChanged -= OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged -= OnUserDiagnosticsEnableChanged;
        }
        #endregion

        #region Fields
        private IList<LogMessage> _logMessages;
        private LogMessageType _displayedLogMessageType = LogMessageType.UserInfo;
        private LogMessageAttributes _displayedLogMessageAttributes = LogMessageAttributes.UserAttributes;
        private bool _autoScroll;
        private bool _enableAutoScroll = true;
        private LogMessageType _enableLogMessageType;
        private LogMessageAttributes _enableLogMessageAttributes;
        private int _minIdToShow = -1;
        private int _maxIdToShow = int.MaxValue;
        private bool _fullLogWindowEnable;
        #endregion
    }
}
