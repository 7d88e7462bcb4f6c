/*
 * Shows log messages in logMessagesListBox, filtered and kept scrolled to the newest entry.
 * SetFilter installs a predicate on the list's default collection view that combines the
 * LogViewModel's id range, message types and displayed attributes with the text in txtFilter. It
 * is rerun on text changes, the OnSetFilter handler, hide/unhide, and when debug or user
 * diagnostics is switched off. A System.Threading.Timer created on Loaded and disposed on Unloaded
 * drives auto-scrolling. Text typed into txtFilter is first tried as a command that switches the
 * shared debug, user diagnostics or demo flags, and only otherwise used as a search string.
 */
using Pritarix.DotNetFX.UserControls;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Security;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Pritarix.AtomDownloader.WPF.Settings;
using Pritarix.AtomDownloader.WPF.Views;
using Pritarix.AtomDownloader.WPF.Properties;

namespace Pritarix.AtomDownloader.WPF.UserControls
{
    /// <summary>
    /// Interaction logic for LogMessagesControl.xaml
    /// </summary>
    public partial class LogMessagesControl : UserControl
    {
        /// <summary>
        /// Null whenever the control is not loaded; OnControlLoaded creates it and
        /// OnControlUnloaded disposes it.
        /// </summary>
        private System.Threading.Timer _UpdateTimer;
        /// <summary>
        /// Timer period in milliseconds; the default of 1000 gives one auto-scroll check per
        /// second.
        /// </summary>
        private int _updateIntervalInMS = 1000;


        public LogMessagesControl()
        {
            InitializeComponent();

            Loaded += OnControlLoaded;
            Unloaded += OnControlUnloaded;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription even if Loaded fires more
            // than once. Because these events are static, Unloaded must remove them again or the
            // control stays referenced.
            DebuggableObservableObject.DebugEnableChanged -= OnDebugEnableChanged;
            DebuggableObservableObject.DebugEnableChanged += OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged -= OnUserDiagnosticsEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged += OnUserDiagnosticsEnableChanged;

            // Prevents a second timer on a repeated Loaded; due time 0 makes the first tick run
            // immediately, then every _updateIntervalInMS.
            if (UpdateTimer == null)
            {
                try
                {
                    UpdateTimer = new System.Threading.Timer(OnUpdateTimer, this, 0, _updateIntervalInMS);
                }
                catch (Exception x)
                {
                    // If creation fails the error is logged and the control works without
                    // auto-scrolling.
                    LogManager.Write(x.Message, x.StackTrace, LogMessageType.Error);
                }
            }
        }

        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            DebuggableObservableObject.DebugEnableChanged -= OnDebugEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged -= OnUserDiagnosticsEnableChanged;

            // Nulling after disposal lets the next Loaded create a fresh timer.
            UpdateTimer?.Dispose();
            UpdateTimer = null;
        }

        public System.Threading.Timer UpdateTimer
        {
            get
            {
                return _UpdateTimer;
            }
            set
            {
                _UpdateTimer = value;
            }
        }

        public int UpdateIntervalInMS
        {
            get
            {
                return _updateIntervalInMS;
            }

            set
            {
                _updateIntervalInMS = value;
                // Restarts a running timer at once with the new period; while no timer exists the
                // value is only stored for the next Loaded.
                UpdateTimer?.Change(0, _updateIntervalInMS);
            }
        }

        /// <summary>
        /// Returns true to hide a message. Only when the overlap of displayed types and the
        /// message's type is exactly NoLabel does the check go further; then the message stays only
        /// if BasicMessage or AdditionnalMessageInfo is selected and that field is non-empty.
        /// </summary>
        private bool CheckIfNoLabelItemShouldBeFiltered(LogViewModel vm, LogMessage filterableObject)
        {
            if ((vm.DisplayedLogMessageType & filterableObject.LogMessageType) != LogMessageType.NoLabel)
                return false;

            // Neither text attribute is selected, so a NoLabel message has nothing to show.
            if ((vm.DisplayedLogMessageAttributes & (LogMessageAttributes.BasicMessage | LogMessageAttributes.AdditionnalMessageInfo))==0) 
                return true;

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.BasicMessage) == LogMessageAttributes.BasicMessage)
            {
                if (filterableObject.BasicMessage?.Length > 0) return false;
            }

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.AdditionnalMessageInfo) == LogMessageAttributes.AdditionnalMessageInfo)
            {
                if (filterableObject.AdditionnalMessageInfo?.Length > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true to hide the message when none of the four selected attributes (message,
        /// additional info, calling path, calling method) has content. Each flag ends true only if
        /// its attribute is selected and the field is non-empty. Example: attributes
        /// BasicMessage|CallingMethod, empty BasicMessage, CallingMethod "Run": callingMThod stays
        /// true, so the method returns false and the message is kept.
        /// </summary>
        private bool CheckIfItemsRequiredForDisplayShouldBeFiltered(LogViewModel vm, LogMessage filterableObject)
        {
            bool message=true;
            bool addInfo=true;
            bool callingPath=true;
            bool callingMThod=true;

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.BasicMessage) == LogMessageAttributes.BasicMessage)
            {
                if(!(filterableObject.BasicMessage?.Length > 0)) message=false;
            }

            // An unselected attribute never counts as content, whatever the field holds.
            if((vm.DisplayedLogMessageAttributes & LogMessageAttributes.BasicMessage)==0) message=false;


            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.AdditionnalMessageInfo) == LogMessageAttributes.AdditionnalMessageInfo)
            {
                if (!(filterableObject.AdditionnalMessageInfo?.Length > 0))
                    addInfo=false;
            }

            if((vm.DisplayedLogMessageAttributes & LogMessageAttributes.AdditionnalMessageInfo)==0) addInfo=false;

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingFilePath) == LogMessageAttributes.CallingFilePath)
            {
                if (!(filterableObject.CallingFilePath?.Length > 0))
                    callingPath=false;
            }

            if((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingFilePath)==0) callingPath=false;

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingMethod) == LogMessageAttributes.CallingMethod)
            {
                if (!(filterableObject.CallingMethod?.Length > 0))
                    callingMThod=false;
            }

            if((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingMethod)==0) callingMThod=false;

            if(message||addInfo||callingPath||callingMThod)
                return false;

            return true;
        }



        /// <summary>
        /// Treats txtFilter text as a mode command and returns true if one was applied. An optional
        /// leading '+' forces on, '-' forces off, and no sign toggles. A following 'p' or 'P' also
        /// writes the setting to SpecialConfigurationSettings. The rest is checked against the
        /// debug, user diagnostics and demo hashes in that order, and the first match wins.
        /// </summary>
        private bool CheckSpecialModeOfOperation()
        {
            if (txtFilter == null) return false;

            string text = txtFilter.Text;

            bool? enable = null;
            bool saveEnable = false;

            // The length limit applies to the whole entry before the prefixes are removed. An
            // entry of "+p" plus nine characters (11 in total) is checked, but a plain
            // 10-character entry is not.
            if (text.Length <= 10)
                return false;
                    
            char ch = text[0];
            if (ch=='+')
            {
                enable = true;
                text = text.Remove(0, 1);
            }  else if (ch=='-')
            {
                enable = false;
                text = text.Remove(0, 1);
            }

            ch = text[0];

            if (ch == 'p' || ch == 'P')
            {
                text = text.Remove(0, 1);
                saveEnable = true;
            }
            
            bool debugEnable=false, userDiagnosticsEnable=false, demoEnable=false;

            try
            {
                // A verification exception counts as no match, and the next hash is tried.
                debugEnable=PasswordManager.VerifyPassword(text, SpecialSettings.DebugHash);
            }
            catch (Exception) { }

            if (debugEnable)
            {
                if (enable == true)
                {
                    // Enabling with 'p' stores the entered text; disabling with 'p' stores an
                    // empty string.
                    if (saveEnable) SpecialConfigurationSettings.Default.DebugEnable=text;
                    DebuggableObservableObject.DebugEnable = true;
                }
                else if (enable == false) {
                    if (saveEnable) SpecialConfigurationSettings.Default.DebugEnable="";
                    DebuggableObservableObject.DebugEnable = false;
                }
                else
                    DebuggableObservableObject.DebugEnable = !DebuggableObservableObject.DebugEnable;

                // Clearing raises TextChanged again. The empty text fails the length check, so
                // OnTextFilterChanged then runs SetFilter with no search text.
                txtFilter.Text = "";
                return true;
            }

            try
            {
                userDiagnosticsEnable = PasswordManager.VerifyPassword(text, SpecialSettings.UserDiagnosticHash);
            }
            catch (Exception) { }

            if (userDiagnosticsEnable)
            {
                if (enable == true)
                {
                    if (saveEnable) SpecialConfigurationSettings.Default.UserDiagnosticsEnable=text;
                    DebuggableObservableObject.UserDiagnosticsEnable = true;
                }
                else if (enable == false)
                {
                    if (saveEnable) SpecialConfigurationSettings.Default.UserDiagnosticsEnable="";
                    DebuggableObservableObject.UserDiagnosticsEnable = false;
                }
                else
                    DebuggableObservableObject.UserDiagnosticsEnable = !DebuggableObservableObject.UserDiagnosticsEnable;

                txtFilter.Text = "";
                return true;
            }

             try
            {
                demoEnable = PasswordManager.VerifyPassword(text, SpecialSettings.DemoHash);
            }
            catch (Exception) { }

            if (demoEnable)
            {
                if (enable == true)
                {
                    if (saveEnable) SpecialConfigurationSettings.Default.DemoEnable=text;
                    DebuggableObservableObject.DemoEnable = true;
                }
                else if (enable == false) {
                    if (saveEnable) SpecialConfigurationSettings.Default.DemoEnable="";
                    DebuggableObservableObject.DemoEnable = false;
                }
                else
                    DebuggableObservableObject.DemoEnable = !DebuggableObservableObject.DemoEnable;

                txtFilter.Text = "";
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Returns true to hide the message. A blank or whitespace-only filter hides nothing.
        /// Otherwise the message is kept if any displayed attribute contains the filter text,
        /// ignoring case.
        /// </summary>
        private bool FilterFromTextBoxFilter(LogViewModel vm, LogMessage filterableObject)
        {
            if (txtFilter == null) return false;

            string filter = txtFilter.Text?.Trim();

            // Filter items by TextBoxString

            if (filter.Length == 0)
                return false; // do not filter

            // Both sides are lowercased, so "Err" matches "Network error".
            var lcaseFilter = filter.ToLower();

            // Filter by Message
            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.BasicMessage) == LogMessageAttributes.BasicMessage)
            {
                if (filterableObject.BasicMessage!=null && filterableObject.BasicMessage.ToLower().Contains(lcaseFilter))
                    return false;
            }

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.AdditionnalMessageInfo) == LogMessageAttributes.AdditionnalMessageInfo)
            {
                if (filterableObject.AdditionnalMessageInfo!=null && filterableObject.AdditionnalMessageInfo.ToLower().Contains(lcaseFilter))
                    return false;
            }

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingMethod) == LogMessageAttributes.CallingMethod)
            {
                if (filterableObject.CallingMethod!=null && filterableObject.CallingMethod.ToLower().Contains(lcaseFilter))
                    return false;
            }

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.MessageTime) == LogMessageAttributes.MessageTime)
            {
                if (filterableObject.MessageTime!=null && filterableObject.MessageTime.ToLower().Contains(lcaseFilter))
                    return false;
            }

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingFilePath) == LogMessageAttributes.CallingFilePath)
            {
                if (filterableObject.CallingFilePath!=null && filterableObject.CallingFilePath.ToLower().Contains(lcaseFilter))
                    return false;
            }

            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.CallingFileLineNumber) == LogMessageAttributes.CallingFileLineNumber)
            {
                if (filterableObject.CallingFileLineNumber.ToString().Contains(lcaseFilter))
                    return false;
            }
            
            if ((vm.DisplayedLogMessageAttributes & LogMessageAttributes.MessageId) == LogMessageAttributes.MessageId)
            {
                if (filterableObject.MessageId.ToString().Contains(lcaseFilter))
                    return false;
            }

            // No displayed field contained the filter text.
            return true;      
        }



        /// <summary>
        /// Reads nothing itself. The predicate reads the view model and txtFilter each time an item
        /// is evaluated, so callers invoke this again after changing either of them.
        /// </summary>
        private void SetFilter()
        {
            if (logMessagesListBox == null) return;
            if (logMessagesListBox.ItemsSource == null) return;

            ICollectionView defView = null;

            try
            {
                defView = System.Windows.Data.CollectionViewSource.GetDefaultView(logMessagesListBox.ItemsSource);
            }
            catch { }

            if (defView == null) return;

            // Assigning Filter makes the collection view re-run the predicate over every item.
            // Clearing it first ensures a full re-evaluation even though a new delegate replaces
            // the old one.
            defView.Filter = null;

            defView.Filter = delegate (object logMessage)
            {
                if (!(logMessage is LogMessage filterableObject))
                    return false;

                // Without a LogViewModel every LogMessage is shown; items that are not LogMessage
                // are always hidden.
                if (!(DataContext is LogViewModel vm))
                    return true;

                try
                {
                    // Checks run cheapest first: id range, type overlap, attribute selection,
                    // required content, NoLabel, then the text search. Any one that fails hides
                    // the message.
                    if (filterableObject.MessageId < vm.MinIdToShow || filterableObject.MessageId > vm.MaxIdToShow) return false;

                    if ((vm.DisplayedLogMessageType & filterableObject.LogMessageType) == LogMessageType.None) return false;

                    // With none of the four content attributes selected, every message is hidden.
                    if ((vm.DisplayedLogMessageAttributes & (LogMessageAttributes.BasicMessage | LogMessageAttributes.AdditionnalMessageInfo | LogMessageAttributes.CallingFilePath | LogMessageAttributes.CallingMethod)) == 0) return false;

                    if (CheckIfItemsRequiredForDisplayShouldBeFiltered(vm, filterableObject))
                        return false;

                    if (CheckIfNoLabelItemShouldBeFiltered(vm, filterableObject))
                        return false;

                    if (FilterFromTextBoxFilter(vm, filterableObject)) return false;
                    
                    return true;
                } catch(Exception)
                {
                    // Any exception inside the checks hides the message rather than failing the
                    // whole view.
                    return false;
                }
            };
        }

        /// <summary>
        /// Timer callback. When auto-scroll is set on the list, it selects the last item and
        /// scrolls to it through Invoker.Invoke. Errors during scrolling are logged as warnings.
        /// </summary>
        public void OnUpdateTimer(Object state)
        {
            // Skip search if Visibility is not visible
            if (!IsVisible) return;
            Invoker.Invoke(delegate () {
                
                if (logMessagesListBox!=null && logMessagesListBox.Items!=null && logMessagesListBox.Items.Count>0)
                {
                    try
                    {
                        if(ListBoxExtender.GetAutoScrollToLastItem(logMessagesListBox))
                        {
                            int lastItemIndex=logMessagesListBox.Items.Count-1;
                            // Skips items that are already selected. With 5 items and
                            // SelectedIndex 4, nothing happens, so ticks that bring no new
                            // messages do nothing.
                            if(lastItemIndex!=logMessagesListBox.SelectedIndex)
                            {
                                logMessagesListBox.ScrollIntoView(logMessagesListBox.Items[lastItemIndex]);
                                logMessagesListBox.SelectedItem=logMessagesListBox.Items[lastItemIndex];
                            }
                        }
                    }
                    catch(Exception x)
                    {
                        LogManager.Write("Exception when timer of LogMessagesControl was scrolling:  "+x.Message, x.StackTrace, LogMessageType.Warning);
                    }
                }


            }
            , true);
        }

        private void OnLogMessagesListBoxLoaded(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        /// <summary>
        /// Reapplies the filter only when the mode is turned off; turning it on leaves the current
        /// view as is.
        /// </summary>
        private void OnDebugEnableChanged(object sender, bool enable)
        {
            if (enable == false)
            {
                SetFilter();
            }
        }

        private void OnUserDiagnosticsEnableChanged(object sender, bool enable)
        {
            if (enable == false)
            {
                SetFilter();
            }
        }

        private void OnSetFilter(object sender, RoutedEventArgs e)
        {
            SetFilter();
        }

        private void OnTextFilterChanged(object sender, TextChangedEventArgs e)
        {
            // A recognised command consumes the text and clears the box; that clearing leads to
            // its own SetFilter call.
            if (CheckSpecialModeOfOperation()) return;
            SetFilter();
        }

        private void OnSelectLogFileClicked(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "Xml Log Files (.Xml)|*.Xml";

            // Starts in the application's debug log directory and offers only .Xml files.
            openFileDialog.InitialDirectory = App.DebugLogDirectory;


            Nullable<bool> result = openFileDialog.ShowDialog();


            // Process open file dialog box results
            if (result == true)
            {
                string path = openFileDialog.FileName;
                // load the file

                try
                {
                    bool fullLogWindowEnable=false;

                    // Without a LogViewModel the window opens with FullLogWindowEnable false.
                    if(DataContext is LogViewModel vm)
                        fullLogWindowEnable=vm.FullLogWindowEnable;

                    LogWindow lgWin=new LogWindow(path, fullLogWindowEnable);
                    lgWin.Show();
                }
                catch(Exception x)
                {
                    LogManager.Write(x.Message, x.StackTrace, LogMessageType.Error);
                }
            }
        }

        private void OnRealTimeLogWindow(object sender, RoutedEventArgs e)
        {
            try
            {
                bool fullLogWindowEnable=false;

                if(DataContext is LogViewModel vm)
                    fullLogWindowEnable=vm.FullLogWindowEnable;

                // The constructor without a path is the live-log variant of the window opened from
                // a file above.
                LogWindow lgWin=new LogWindow(fullLogWindowEnable);
                lgWin.Show();
            }
            catch(Exception x)
            {
                LogManager.Write(x.Message, x.StackTrace, LogMessageType.Error);
            }
        }

        private void OnHideLogMessages(object sender, RoutedEventArgs e)
        {
            try
            {
                if(DataContext is LogViewModel vm)
                {
                    // Items holds the filtered view, so this is the last message currently shown,
                    // not necessarily the newest overall.
                    int lastItemIndex=logMessagesListBox.Items.Count-1;
                    
                    if(lastItemIndex>=0)
                    {
                        LogMessage lastLogMessage=(logMessagesListBox.Items[lastItemIndex] as LogMessage);
                        if(lastLogMessage!=null)
                        {
                            // Passes one past the last shown id; for example, a last id of 41
                            // passes 42. SetFilter then re-evaluates against the view model's
                            // updated state.
                            vm.HideAllPreviousMessages(lastLogMessage.MessageId+1);
                            SetFilter();
                        }
                    }
                }
            }
            catch(Exception x)
            {
                LogManager.Write(x.Message, x.StackTrace, LogMessageType.Error);
            }
        }

        private void OnUnhideLogMessages(object sender, RoutedEventArgs e)
        {
            try
            {
                if(DataContext is LogViewModel vm)
                {
                    // The filter must be reapplied because the predicate only sees the view
                    // model's changes when it runs again.
                    vm.UnhideLogMessages();
                    SetFilter();
                }
            }
            catch(Exception x)
            { }
        }
    }

}
