/*
 * Code-behind for the main window, which sets up shared UI-thread helpers and global debug and
 * demo flags, builds the main view model as DataContext, and lays out the content from the shared
 * static AppSettings. In advanced mode it builds a tab control whose four optional tabs each have
 * a Create/Remove pair; menu click handlers pick one by whether the tab field is null, and both
 * sides report the outcome through the view model's ...WithoutSave flags. In simple mode it shows
 * one common-times grid with no tab control. Closing is cancelled first, run as an awaited exit
 * sequence, then let through by a flag on the second pass.
 */
#pragma warning disable IDE0079 // Remove unnecessary suppression

using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.AtomDownloader.WPF.Settings;
using Pritarix.AtomDownloader.WPF.UserControls;
using Pritarix.AtomDownloader.WPF.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using Pritarix.DotNetFX.Settings;
using Pritarix.DotNetFX.NativeApis;

namespace Pritarix.AtomDownloader.WPF.Views
{
	public partial class MainWindow : ConfigurableWindow
	{
		/// <summary>
		/// Backing fields for the public view model properties below; the tab methods create these
		/// lazily and set them back to null after disposing them, so null means no live instance.
		/// </summary>
		private MainViewModelWPF _mainViewModelWPF;
		private LogViewModel _logViewModel;
		private AtomsBaseViewModelWPF _atomsBaseViewModelWPF;
		private AtomsCommonTimesViewModel _atomsCommonTimesViewModel;
		private AllAtomsDescendantViewModel _allAtomsDescendantViewModel;

		/// <summary>
		/// Created only in advanced mode; while it is null every Create/Remove tab method returns
		/// at once.
		/// </summary>
		public TabControl AtomsTabControl { get; set; }

		public MainViewModelWPF MainViewModelWPF { get => _mainViewModelWPF; set => _mainViewModelWPF = value; }
		public AtomsCommonTimesViewModel AtomsCommonTimesViewModel { get => _atomsCommonTimesViewModel; set => _atomsCommonTimesViewModel = value; }
		public LogViewModel LogViewModel { get => _logViewModel; set => _logViewModel = value; }
		public AtomsBaseViewModelWPF AtomsBaseViewModelWPF { get => _atomsBaseViewModelWPF; set => _atomsBaseViewModelWPF = value; }
		public AllAtomsDescendantViewModel AllAtomsDescendantViewModel { get => _allAtomsDescendantViewModel; set => _allAtomsDescendantViewModel = value; }

		/// <summary>
		/// Each tab property is null while that tab is not shown; the toggle handlers and Remove
		/// methods test exactly this.
		/// </summary>
		public TabItem AtomTreeTab { get; set; }
		public TabItem AllAtomCommonTimesTab { get; set; }
		public TabItem AllAtomDataGridTab { get; set; }
		public TabItem LogPageTab { get; set; }


		/// <summary>
		/// A single static instance shared by all windows and by the static flag event handlers,
		/// and created when the class is first used.
		/// </summary>
		public static AppSettings AppSettings = new AppSettings();

		public MainWindow()
		{

			// Lets WindowActivated run its data-folder check only on the first activation after
			// construction.
			_firstActivation = true;

			// The dispatcher thread id and delegates are stored first, before any view model is
			// created in this constructor; IsOnUIThread compares the calling thread's managed id
			// with the stored one.
			Invoker.UIThreadId = Application.Current.Dispatcher.Thread.ManagedThreadId;
			Invoker.ActionInvoker = Application.Current.Dispatcher.Invoke;
			Invoker.BeginInvoker = Application.Current.Dispatcher.BeginInvoke;
			Invoker.IsOnUIThread = () => { return Thread.CurrentThread.ManagedThreadId == Invoker.UIThreadId; };

            // With the null-conditional chain a missing AppSettings or WindowsSettings makes the
            // comparison false, so simple-mode defaults are applied only when the flag is
            // explicitly false, never when it is null.
            if (AppSettings?.WindowsSettings?.AdvancedModeEnable == false) // N.B. not the "== true"
            {
                AppSettings?.SpecialSettings.SetDefaultSimpleMode();
                AppSettings?.AtomsCommonTimesSettings.SetDefaultSimpleMode();
                AppSettings?.WindowsSettings.SetDefaultSimpleMode();
                AppSettings?.CommonNetworkInterfacesGroupSettings.SetDefaultSimpleMode();
            }

            // The static flags take their starting values from the saved special settings.
            DebuggableObservableObject.DebugEnable = AppSettings.SpecialSettings.DebugEnable;
            DebuggableObservableObject.DemoEnable = AppSettings.SpecialSettings.DemoEnable;
            DebuggableObservableObject.UserDiagnosticsEnable = AppSettings.SpecialSettings.UserDiagnosticsEnable;
            // FakeDelete is honoured only in demo mode; otherwise both the static flag and the
            // stored setting are forced off, so a leftover true from an earlier demo session is
            // cleared.
            if (DebuggableObservableObject.DemoEnable)
            {
                DebuggableObservableObject.FakeDelete = AppSettings.SpecialSettings.FakeDelete;
            }
            else // User came here at some time with fake controls
            {
                DebuggableObservableObject.FakeDelete = false;
                AppSettings.SpecialSettings.FakeDelete = false;
            }

            // The same new view model becomes both the window's DataContext and the
            // MainViewModelWPF property used by every method below.
            DataContext = MainViewModelWPF = new MainViewModelWPF(AppSettings);

            // Settings objects are handed over here, before any common-times or data-grid view
            // model is built further down.
            AtomsCommonTimesViewModel.AtomsCommonTimesSettings = AppSettings.AtomsCommonTimesSettings;
            AllAtomsDescendantViewModel.AtomsDataGridSettings = AppSettings.AtomsDataGridSettings;

            // The static flag events feed the handlers further down, which copy each change back
            // into AppSettings.SpecialSettings; being static events, they keep a reference to this
            // window.
            DebuggableObservableObject.DebugEnableChanged += OnDebugEnableChanged;
            DebuggableObservableObject.DemoEnableChanged += OnDemoEnableChanged;
            DebuggableObservableObject.UserDiagnosticsEnableChanged += OnUserDiagnosticsEnableChanged;
            DebuggableObservableObject.FakeDeleteEnableChanged += OnFakeDeleteEnableChanged;

            AppSettings.Version = MainViewModelWPF.Version.ToString();

            // The saved skin is applied before InitializeComponent builds the XAML content.
            App.MyApp.ChangeSkin(MainViewModelWPF.Skin);

            try
            {
                // An exception here is logged and not rethrown, so construction goes on and
                // MainDockPanel is used below as if loading had succeeded.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                //dont know why, but the initialization causes an exception, but window seems works ok
                LogManager.Write("Exception while initializing Main Window: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }

            // Tabs are added in a fixed order (tree, common times, data grid, log), so that order
            // is their order in the tab control. Each Create method selects its own new tab, and
            // the first one is selected again afterwards.
            if (MainViewModelWPF.AdvancedModeEnable)
            {
                AtomsTabControl = new TabControl();

                MainDockPanel.Children.Add(AtomsTabControl);

                if (MainViewModelWPF.ShowAtomTreeTab)
                {
                    CreateAtomTreeTab();
                }
                if (MainViewModelWPF.ShowCommonTimesTab)
                {
                    CreateAllAtomCommonTimesTab();
                }
                if (MainViewModelWPF.ShowAtomDataGridTab)
                {
                    CreateAllAtomDataGridTab();
                }
                if (MainViewModelWPF.ShowLogPageTab)
                {
                    CreateLogPageTab();
                }

                // With no tab shown the count is 0 and the selection is left unchanged.
                if (AtomsTabControl?.Items?.Count >= 1)
                {
                    AtomsTabControl.SelectedIndex = 0;
                }
            }
            else
            {
                // Simple mode shows only the common-times view, placed straight in the dock panel,
                // so AtomsTabControl stays null.
                CreateAllAtomCommonTimesGrid();
            }

            LogManager.WriteAll("Main Window Initialized");
        }

        /// <summary>
        /// Builds the simple-mode content: a Grid whose DataContext is the common-times view model,
        /// reusing the one already present or else making one over the first PC's network interface
        /// group, with an AtomsCommonTimesControl in cell 0,0. Any failure is logged and the window
        /// is left without this content.
        /// </summary>
        private void CreateAllAtomCommonTimesGrid()
        {
            try
            {
                if (AtomsCommonTimesViewModel == null)
                {
                    AtomsCommonTimesViewModel = new AtomsCommonTimesViewModelWPF(Standard.Atoms.ViewModels.MainViewModel.PcGroup.GetFirstPC().NetworkInterfacesGroup)
                    {
                        ItemName = (nameof(CreateAllAtomCommonTimesTab) + "." + nameof(AtomsCommonTimesViewModelWPF))
                    };
                }

                Grid grid = new Grid()
                {
                    DataContext = AtomsCommonTimesViewModel
                };

                MainDockPanel.Children.Add(grid);

                AtomsCommonTimesControl control = new AtomsCommonTimesControl();
                grid.Children.Add(control);

                Grid.SetRow(control, 0);
                Grid.SetColumn(control, 0);
            }
            catch (Exception ex)
            {
                LogManager.Write("Exception while creating All Atom Common Times grid: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }
        }

        /// <summary>
        /// Adds the "Atom Tree" tab. The tree items read two static view models on
        /// AtomTreeViewItemViewModel, which are created here only when null, so they are shared by
        /// every item and outlive single items until RemoveAtomTreeTab disposes them. The tab's own
        /// DataContext is an AtomsBaseViewModelWPF over the whole PC group.
        /// </summary>
        private void CreateAtomTreeTab()
        {
            try
            {
                // This return happens inside the try, so the flag update after the catch is
                // skipped and the view model's flag keeps its value.
                if (AtomsTabControl == null)
                    return;

                if (AtomTreeViewItemViewModel.AtomsCommonTimesViewModel == null)
                {
                    AtomTreeViewItemViewModel.AtomsCommonTimesViewModel = new AtomsCommonTimesViewModelWPF()
                    {
                        ItemName = (nameof(AtomTreeViewItemViewModel) + "." + nameof(AtomsCommonTimesViewModelWPF))
                    };
                }
                if (AtomTreeViewItemViewModel.AllAtomsDescendantViewModel == null)
                {
                    AtomTreeViewItemViewModel.AllAtomsDescendantViewModel = new AllAtomsDescendantViewModelWPF(Standard.Atoms.ViewModels.MainViewModel.PcGroup.GetFirstPC().NetworkInterfacesGroup)
                    {
                        ItemName = (nameof(AtomTreeViewItemViewModel) + "." + nameof(AllAtomsDescendantViewModelWPF))
                    };
                }
                if (AtomsBaseViewModelWPF == null)
                {
                    AtomsBaseViewModelWPF = new AtomsBaseViewModelWPF(Standard.Atoms.ViewModels.MainViewModel.PcGroup);
                }

                AtomTreeTab = new TabItem()
                {
                    DataContext = AtomsBaseViewModelWPF,
                    Header = "Atom Tree",
                    Content = new AtomsTreeSplitControl()
                };

                // Items.Add returns the new index; if the chain yields null, "index >= 0" is false
                // and the selection is left as it was.
                int? index = AtomsTabControl?.Items?.Add(AtomTreeTab);
                if (index >= 0)
                {
                    AtomsTabControl.SelectedIndex = index.Value;
                }
            }
            catch (Exception ex)
            {
                LogManager.Write("Exception while creating Atom Tree tab: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }
            // Runs after the catch as well, so a failure part way through reports the tab as shown
            // only if AtomTreeTab had already been assigned.
            MainViewModelWPF.ShowAtomTreeTabWithoutSave = AtomTreeTab != null;
        }

        /// <summary>
        /// Undoes CreateAtomTreeTab: unbinds the tree, takes the tab out, moves the selection, then
        /// disposes and nulls the static item view models and the base view model, so the next
        /// create builds fresh ones. Exceptions are swallowed and the flag is set from whatever
        /// state remains.
        /// </summary>
        private void RemoveAtomTreeTab()
        {
            if (AtomsTabControl == null)
                return;

            // A tab control with no tree tab only needs the flag corrected to false.
            if (AtomTreeTab == null)
            {
                MainViewModelWPF.ShowAtomTreeTabWithoutSave = false;
                return;
            }

            try
            {
                AtomsTreeSplitControl splitControl = AtomTreeTab.Content as AtomsTreeSplitControl;
                if (splitControl != null)
                {
                    // The tree is detached from its bound collection before the view models behind
                    // it are disposed below.
                    splitControl.atomsTreeView.ItemsSource = null;
                    splitControl.atomsTreeView = null;
                    splitControl = null;
                }

                // The position is read before Remove, since IndexOf gives -1 once the item is
                // gone.
                int? index = AtomsTabControl?.Items?.IndexOf(AtomTreeTab);
                AtomsTabControl?.Items?.Remove(AtomTreeTab);
                // Selection rule, the same in every Remove method: removing the first tab selects
                // the new first tab, or -1 if none remain; removing any other selects its left
                // neighbour. Example: removing index 2 of four tabs selects index 1.
                if (index >= 0)
                {
                    if (index == 0)
                    {
                        if (AtomsTabControl?.Items?.Count >= 1)
                        {
                            AtomsTabControl.SelectedIndex = 0;
                        }
                        else
                        {
                            AtomsTabControl.SelectedIndex = -1;
                        }
                    }
                    else
                    {
                        AtomsTabControl.SelectedIndex = index.Value - 1;
                    }
                }

                AtomTreeViewItemViewModel.AtomsCommonTimesViewModel?.Dispose();
                AtomTreeViewItemViewModel.AtomsCommonTimesViewModel = null;

                AtomTreeViewItemViewModel.AllAtomsDescendantViewModel?.Dispose();
                AtomTreeViewItemViewModel.AllAtomsDescendantViewModel = null;

                AtomTreeTab = null;

                AtomsBaseViewModelWPF?.Dispose();
                AtomsBaseViewModelWPF = null;
            }
            catch (Exception)
            {
            }

            MainViewModelWPF.ShowAtomTreeTabWithoutSave = AtomTreeTab != null;
        }

        /// <summary>
        /// Adds the "All Atom Common Times" tab over AtomsCommonTimesViewModel, reusing it when
        /// present or else building it over the first PC's network interface group, the same view
        /// model the simple-mode grid uses. Errors are logged, and the flag after the catch reports
        /// whether the tab exists.
        /// </summary>
        private void CreateAllAtomCommonTimesTab()
        {
            try
            {
                if (AtomsTabControl == null)
                    return;

                if (AtomsCommonTimesViewModel == null)
                {
                    AtomsCommonTimesViewModel = new AtomsCommonTimesViewModelWPF(Standard.Atoms.ViewModels.MainViewModel.PcGroup.GetFirstPC().NetworkInterfacesGroup)
                    {
                        ItemName = nameof(CreateAllAtomCommonTimesTab) + "." + nameof(AtomsCommonTimesViewModelWPF)
                    };
                }

                AllAtomCommonTimesTab = new TabItem()
                {
                    DataContext = AtomsCommonTimesViewModel,
                    Header = "All Atom Common Times",
                    Content = new AtomsCommonTimesControl()
                };

                int? index = AtomsTabControl?.Items?.Add(AllAtomCommonTimesTab);
                if (index >= 0)
                {
                    AtomsTabControl.SelectedIndex = index.Value;
                }
            }
            catch (Exception ex)
            {
                LogManager.Write("Exception while creating All Atom Common Times tab: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }
            MainViewModelWPF.ShowCommonTimesTabWithoutSave = AllAtomCommonTimesTab != null;
        }

        /// <summary>
        /// Same removal sequence as RemoveAtomTreeTab: unbind the data grid, remove the tab, move
        /// the selection by the shared rule, then dispose and null AtomsCommonTimesViewModel so the
        /// next create makes a new one.
        /// </summary>
        private void RemoveAllAtomCommonTimesTab()
        {
            if (AtomsTabControl == null)
                return;

            if (AllAtomCommonTimesTab == null)
            {
                MainViewModelWPF.ShowCommonTimesTabWithoutSave = false;
                return;
            }

            try
            {
                AtomsCommonTimesControl control = AllAtomCommonTimesTab.Content as AtomsCommonTimesControl;
                if (control != null)
                {
                    control.commonControlDataGrid.ItemsSource = null;
                    control.commonControlDataGrid = null;
                    control = null;
                }

                int? index = AtomsTabControl?.Items?.IndexOf(AllAtomCommonTimesTab);
                AtomsTabControl?.Items?.Remove(AllAtomCommonTimesTab);
                if (index >= 0)
                {
                    if (index == 0)
                    {
                        if (AtomsTabControl?.Items?.Count >= 1)
                        {
                            AtomsTabControl.SelectedIndex = 0;
                        }
                        else
                        {
                            AtomsTabControl.SelectedIndex = -1;
                        }
                    }
                    else
                    {
                        AtomsTabControl.SelectedIndex = index.Value - 1;
                    }
                }

                AtomsCommonTimesViewModel?.Dispose();
                AtomsCommonTimesViewModel = null;

                AllAtomCommonTimesTab = null;
            }
            catch (Exception)
            {
            }

            MainViewModelWPF.ShowCommonTimesTabWithoutSave = AllAtomCommonTimesTab != null;
        }

        /// <summary>
        /// Adds the "All Atom Data Grid" tab over AllAtomsDescendantViewModel, created from the
        /// first PC's network interface group when null. Unlike the other two lazily built view
        /// models, this one gets no ItemName here.
        /// </summary>
        private void CreateAllAtomDataGridTab()
        {
            try
            {
                if (AtomsTabControl == null)
                    return;

                if (AllAtomsDescendantViewModel == null)
                {
                    AllAtomsDescendantViewModel = new AllAtomsDescendantViewModelWPF(Standard.Atoms.ViewModels.MainViewModel.PcGroup.GetFirstPC().NetworkInterfacesGroup);
                }

                AllAtomDataGridTab = new TabItem()
                {
                    DataContext = AllAtomsDescendantViewModel,
                    Header = "All Atom Data Grid",
                    Content = new AtomsDataGridControl()
                };

                int? index = AtomsTabControl?.Items?.Add(AllAtomDataGridTab);
                if (index >= 0)
                {
                    AtomsTabControl.SelectedIndex = index.Value;
                }
            }
            catch (Exception ex)
            {
                LogManager.Write("Exception while creating All Atom Data Grid tab: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }
            MainViewModelWPF.ShowAtomDataGridTabWithoutSave = AllAtomDataGridTab != null;
        }

        /// <summary>
        /// Same removal sequence as the other tabs; AllAtomsDescendantViewModel is disposed and
        /// cleared, so the tab's next creation builds a new view model.
        /// </summary>
        private void RemoveAllAtomDataGridTab()
        {
            if (AtomsTabControl == null)
                return;

            if (AllAtomDataGridTab == null)
            {
                MainViewModelWPF.ShowAtomDataGridTabWithoutSave = false;
                return;
            }

            try
            {
                AtomsDataGridControl control = AllAtomDataGridTab.Content as AtomsDataGridControl;
                if (control != null)
                {
                    control.atomsDataGrid.ItemsSource = null;
                    control.atomsDataGrid = null;
                    control = null;
                }

                int? index = AtomsTabControl?.Items?.IndexOf(AllAtomDataGridTab);
                AtomsTabControl?.Items?.Remove(AllAtomDataGridTab);
                if (index >= 0)
                {
                    if (index == 0)
                    {
                        if (AtomsTabControl?.Items?.Count >= 1)
                        {
                            AtomsTabControl.SelectedIndex = 0;
                        }
                        else
                        {
                            AtomsTabControl.SelectedIndex = -1;
                        }
                    }
                    else
                    {
                        AtomsTabControl.SelectedIndex = index.Value - 1;
                    }
                }

                AllAtomsDescendantViewModel?.Dispose();
                AllAtomsDescendantViewModel = null;

                AllAtomDataGridTab = null;
            }
            catch (Exception)
            {
            }

            MainViewModelWPF.ShowAtomDataGridTabWithoutSave = AllAtomDataGridTab != null;
        }

        /// <summary>
        /// Adds the "Log" tab, whose view model wraps LogManager.LogMessages. Exceptions here are
        /// caught without being logged, and the flag after the catch reports whether the tab
        /// exists.
        /// </summary>
        private void CreateLogPageTab()
        {
            try
            {
                if (AtomsTabControl == null)
                    return;

                if (LogViewModel == null)
                {
                    LogViewModel = new LogViewModel(Standard.Models.Diagnostics.LogManager.LogMessages);
                }

                LogPageTab = new TabItem()
                {
                    DataContext = LogViewModel,
                    Header = "Log",
                    Content = new LogMessagesControl()
                };

                int? index = AtomsTabControl?.Items?.Add(LogPageTab);
                if (index >= 0)
                {
                    AtomsTabControl.SelectedIndex = index.Value;
                }
            }
            catch (Exception)
            {
            }
            MainViewModelWPF.ShowLogPageTabWithoutSave = LogPageTab != null;
        }

        /// <summary>
        /// Same removal sequence as the other tabs; the list box is unbound from the log messages
        /// before LogViewModel is disposed and cleared.
        /// </summary>
        private void RemoveLogPageTab()
        {
            if (AtomsTabControl == null)
                return;

            if (LogPageTab == null)
            {
                MainViewModelWPF.ShowLogPageTabWithoutSave = false;
                return;
            }

            try
            {
                LogMessagesControl control = LogPageTab.Content as LogMessagesControl;
                if (control != null)
                {
                    control.logMessagesListBox.ItemsSource = null;
                    control.logMessagesListBox = null;
                    control = null;
                }

                int? index = AtomsTabControl?.Items?.IndexOf(LogPageTab);
                AtomsTabControl?.Items?.Remove(LogPageTab);
                if (index >= 0)
                {
                    if (index == 0)
                    {
                        if (AtomsTabControl?.Items?.Count >= 1)
                        {
                            AtomsTabControl.SelectedIndex = 0;
                        }
                        else
                        {
                            AtomsTabControl.SelectedIndex = -1;
                        }
                    }
                    else
                    {
                        AtomsTabControl.SelectedIndex = index.Value - 1;
                    }
                }

                LogViewModel?.Dispose();
                LogViewModel = null;

                LogPageTab = null;
            }
            catch (Exception)
            {
            }

            MainViewModelWPF.ShowLogPageTabWithoutSave = LogPageTab != null;
        }

        /// <summary>
        /// Acts only when the current skin is Blue, so choosing Green while Green is active does
        /// nothing; both the running app and the view model's stored skin are updated.
        /// </summary>
        private void OnChangeThemeToGreenClick(object sender, RoutedEventArgs e)
        {
            if (App.Skin == Skin.Blue)
            {
                App.MyApp.ChangeSkin(Skin.Green);
                MainViewModelWPF.Skin = Skin.Green;
            }
        }

        /// <summary>
        /// Mirror of the Green handler: switches only from Green to Blue.
        /// </summary>
        private void OnChangeThemeToBlueClick(object sender, RoutedEventArgs e)
        {
            if (App.Skin == Skin.Green)
            {
                App.MyApp.ChangeSkin(Skin.Blue);
                MainViewModelWPF.Skin = Skin.Blue;
            }
        }

        /// <summary>
        /// Copies the new demo state from the static flag event into the saved special settings.
        /// </summary>
        private void OnDemoEnableChanged(object sender, bool enable)
        {
            AppSettings.SpecialSettings.DemoEnable = enable;
        }

        /// <summary>
        /// Copies the new debug state from the static flag event into the saved special settings.
        /// </summary>
        private void OnDebugEnableChanged(object sender, bool enable)
        {
            AppSettings.SpecialSettings.DebugEnable = enable;
        }
        /// <summary>
        /// Copies the new user-diagnostics state from the static flag event into the saved special
        /// settings.
        /// </summary>
        private void OnUserDiagnosticsEnableChanged(object sender, bool enable)
        {
            AppSettings.SpecialSettings.UserDiagnosticsEnable = enable;
        }

        /// <summary>
        /// Keeps the rule from the constructor: FakeDelete may be stored as true only while demo
        /// mode is on; otherwise the setting is forced to false whatever value the event carries.
        /// </summary>
        private void OnFakeDeleteEnableChanged(object sender, bool enable)
        {
            if (DebuggableObservableObject.DemoEnable == true)
            {
                AppSettings.SpecialSettings.FakeDelete = enable;
            }
            else
            {
                AppSettings.SpecialSettings.FakeDelete = false;
            }
        }

        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            AboutDialogBox.DisplayDialogBox(this);
        }

        bool _firstActivation = false;
        /// <summary>
        /// On the first activation only, if PC.MirrorRootDirectoryInPC is null or empty, the
        /// select-data-folder command is run with this window as parameter, so the user picks a
        /// data folder before working.
        /// </summary>
        private void WindowActivated(object sender, EventArgs e)
        {
            if (_firstActivation == true)
            {
                _firstActivation = false;
                if ((PC.MirrorRootDirectoryInPC == "") || (PC.MirrorRootDirectoryInPC == null))
                {
                    MainViewModelWPF.SelectDataFolderCommand.Execute(this);
                }
            }
        }

        bool _closeWindowForReal = false;
        /// <summary>
        /// Two-pass close. The first pass cancels, asks the user, runs the async exit work and then
        /// calls Shutdown; Shutdown closes the window again, and that second Closing passes because
        /// _closeWindowForReal is now true. Being async void, the handler returns to WPF at the
        /// await with Cancel already set.
        /// </summary>
        private async void WindowClosing(object sender, CancelEventArgs e)
        {
            if (_closeWindowForReal == true)
            {
                e.Cancel = false;
                return;
            }

            // While the application is already marked as closing, further close requests are only
            // cancelled, so the exit sequence is not started twice.
            if (MainAppViewModel.ApplicationClosing == true)
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = true; // this cancels the original close and allows it to be done in an orderly way

                // The null-conditional makes a missing view model compare as not false, so the
                // close goes on; a "no" answer returns with Cancel still true and the window stays
                // open.
                if (MainViewModelWPF?.AskIfApplicationCanBeClosed(this) == false)
                {
                    return;
                }

                // The system menu and buttons are hidden before the awaited exit work, so the
                // window offers no close buttons while it runs.
                Win32Windows.HideSystemMenuAndButtons(this);

                // In a custom format string "/" and ":" become the current culture's date and time
                // separators, and HH is the 24-hour clock, so 2 p.m. is written as 14.
                AppSettings.LastSaveDateTimeUtc = DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss");

                await MainViewModelWPF.ExitingApplication();

                // Set before Shutdown, because Shutdown raises Closing again and that pass must
                // not be cancelled.
                _closeWindowForReal = true;
                Application.Current.Shutdown();

                try
                {
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    LogManager.Write("Exception while calling Shutdown when closing Window: " + ex.Message, ex.StackTrace, LogMessageType.Error);
                }
            }
        }

        private void WindowClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggle: with no tree tab one is created, otherwise it is removed; the Create/Remove
        /// methods update the view model's flag.
        /// </summary>
        private void OnShowAtomTreeTabClick(object sender, RoutedEventArgs e)
        {
            if (AtomTreeTab == null)
            {
                CreateAtomTreeTab();
            }
            else
            {
                RemoveAtomTreeTab();
            }
        }

        /// <summary>
        /// Toggles the common-times tab by the same null test.
        /// </summary>
        private void OnShowCommonTimesTabClick(object sender, RoutedEventArgs e)
        {
            if (AllAtomCommonTimesTab == null)
            {
                CreateAllAtomCommonTimesTab();
            }
            else
            {
                RemoveAllAtomCommonTimesTab();
            }
        }

        /// <summary>
        /// Toggles the data-grid tab by the same null test.
        /// </summary>
        private void OnShowAtomDataGridTabClick(object sender, RoutedEventArgs e)
        {
            if (AllAtomDataGridTab == null)
            {
                CreateAllAtomDataGridTab();
            }
            else
            {
                RemoveAllAtomDataGridTab();
            }
        }

        /// <summary>
        /// Toggles the log tab by the same null test.
        /// </summary>
        private void OnShowLogPageTabClick(object sender, RoutedEventArgs e)
        {
            if (LogPageTab == null)
            {
                CreateLogPageTab();
            }
            else
            {
                RemoveLogPageTab();
            }
        }

        /// <summary>
        /// Gives the ConfigurableWindow base the window-settings object held inside the shared
        /// static AppSettings.
        /// </summary>
        protected override IConfigurableWindowSettings CreateSettings()
        {
            return AppSettings.MainWindowSettings;
        }
    }
}
