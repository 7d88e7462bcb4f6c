/*
 * A WPF main view model built on the shared Atoms main view model: the constructor copies window
 * options from the AppSettings it receives into fields, picks the UI culture, builds the language
 * list, sets the window title and subscribes to culture changes. Property setters push changes
 * back into WindowsSettings, while the WithoutSave variants share the same fields but do not
 * persist. Command overrides add WPF dialogs for confirming exit or restart, choosing the data
 * folder, editing network settings and opening log windows. The settings object and the
 * advanced-mode flag are static, so they are shared by every instance and by the static
 * AdvancedModeEnable property.
 */
using Pritarix.AtomDownloader.WPF.Views;
using Pritarix.DotNetFX.NativeApis;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class MainViewModelWPF : Standard.Atoms.ViewModels.MainViewModel
    {
        /// <summary>
        /// Static so the static AdvancedModeEnable setter can persist to it; each constructor
        /// overwrites it, so the most recently constructed instance's settings are the ones written
        /// to.
        /// </summary>
        protected static AtomDownloader.WPF.Settings.AppSettings _appSettings = null;
        private ObservableCollection<LanguageViewModel> _languageViewModelCollection;
        private LanguageViewModel _currentLanguageSelection = null;
        /// <summary>
        /// Set to the same entry as CurrentLanguageSelection during culture initialization.
        /// </summary>
        private LanguageViewModel _previousLanguageSelection = null;

        private Skin _skin;

        /// <summary>
        /// Starts true and is overwritten by every constructor before InitCulture reads it.
        /// </summary>
        private static bool _advancedModeEnable = true;

        /// <summary>
        /// Marked obsolete with error set to true, so any call fails to compile. Unlike
        /// InitCulture, it falls back to "en" when no culture is stored, so it always calls
        /// SetCulture.
        /// </summary>
        [Obsolete("Does not use default Culture the first time", true)]
        public void InitCultureNoDefaultCulture()
        {
            if (_advancedModeEnable)
            {
                App.SetCulture("en");
                return;
            }

            string defaultCultureName = _appSettings?.WindowsSettings?.Culture ?? "en";
            CultureInfo currentCulture = CultureInfo.CurrentUICulture;

            try
            {
                App.SetCulture(defaultCultureName);
            }
            catch (Exception ex1)
            {
                Trace.WriteLine("Could not set Culture");
            }

            currentCulture = CultureInfo.CurrentUICulture;

            LanguageViewModelCollection =
                new ObservableCollection<LanguageViewModel>
                {
                    new LanguageViewModel(new CultureInfo("en"), "/Images/usa.png"),
                    new LanguageViewModel(new CultureInfo("ja"), "/Images/japan.png"),
                    new LanguageViewModel(new CultureInfo("fr"), "/Images/france.png")
                };

            try
            {
                LanguageViewModel languageViewModel = LanguageViewModelCollection.Where(c => c.Culture.TwoLetterISOLanguageName == currentCulture.TwoLetterISOLanguageName).First();
                _previousLanguageSelection = languageViewModel;
                CurrentLanguageSelection = languageViewModel;
            }
            catch (Exception)
            {
                Trace.WriteLine("Could not find Culture");
                _previousLanguageSelection = LanguageViewModelCollection.First();
                CurrentLanguageSelection = LanguageViewModelCollection.First();
            }
        }

        public void InitCulture()
        {
            // In advanced mode the culture is forced to English and the method returns before
            // LanguageViewModelCollection and CurrentLanguageSelection are populated, so they keep
            // whatever values they had.
            if (_advancedModeEnable)
            {
                App.SetCulture("en");
                return;
            }

            string defaultCultureName = _appSettings?.WindowsSettings?.Culture; // the Culture setting of _appSettings would be overridden otherwise (by ResourceService.CultureChanged)
            CultureInfo currentCulture = CultureInfo.CurrentUICulture;

            // A null or empty stored culture leaves the current UI culture in place and only
            // matches it against the list below.
            if (!string.IsNullOrEmpty(defaultCultureName))
            {
                try
                {
                    App.SetCulture(defaultCultureName);
                }
                catch (Exception ex1)
                {
                    Trace.WriteLine("Could not set Culture");
                }
                // Reread after the attempt so the match below uses the culture actually in effect,
                // whether SetCulture succeeded or threw.
                currentCulture = CultureInfo.CurrentUICulture;
            }

            // Order matters: the fallback below takes the first entry, so English is used when
            // nothing matches.
            LanguageViewModelCollection =
                new ObservableCollection<LanguageViewModel>
                {
                    new LanguageViewModel(new CultureInfo("en"), "/Images/usa.png"),
                    new LanguageViewModel(new CultureInfo("ja"), "/Images/japan.png"),
                    new LanguageViewModel(new CultureInfo("fr"), "/Images/france.png")
                };

            try
            {
                // Matching is by two-letter language name, so "fr-CA" selects the "fr" entry; for
                // "de-DE" nothing matches, First throws, and the catch falls back to English.
                LanguageViewModel languageViewModel = LanguageViewModelCollection.Where(c => c.Culture.TwoLetterISOLanguageName == currentCulture.TwoLetterISOLanguageName).First();
                _previousLanguageSelection = languageViewModel;
                // The field starts null, so this assignment counts as a change and the setter
                // calls App.SetCulture with the selected culture.
                CurrentLanguageSelection = languageViewModel;
            }
            catch (Exception)
            {
                Trace.WriteLine("Could not find Culture");
                _previousLanguageSelection = LanguageViewModelCollection.First();
                CurrentLanguageSelection = LanguageViewModelCollection.First();
            }
        }

        private bool _showCommonTimesTab = true;
        private bool _showAtomTreeTab = true;
        private bool _showAtomDataGridTab = true;
        private bool _showLogPageTab = true;

        /// <summary>
        /// Every option defaults to true, and Skin to default(Skin), when settings or
        /// WindowsSettings is null. Fields are filled before InitCulture because it reads the
        /// advanced-mode flag.
        /// </summary>
        public MainViewModelWPF(Settings.AppSettings settings) : base(settings)
        {
            _appSettings = settings;

            // Writes the static flag, changing it for all instances.
            _advancedModeEnable = _appSettings?.WindowsSettings?.AdvancedModeEnable ?? true;
            _showAtomTreeTab = _appSettings?.WindowsSettings?.ShowAtomTreeTab ?? true;
            _showCommonTimesTab = _appSettings?.WindowsSettings?.ShowCommonTimesTab ?? true;
            _showAtomDataGridTab = _appSettings?.WindowsSettings?.ShowAtomDataGridTab ?? true;
            _showLogPageTab = _appSettings?.WindowsSettings?.ShowLogPageTab ?? true;

            _skin = _appSettings?.WindowsSettings?.Skin ?? default(Skin);

            /* Internationalization */
            InitCulture();

            if (IsBeta)
            {
                ViewTitle = String.Format(Properties.Resources.BetaVersionTitle, ProductTitle, PC.MirrorRootDirectoryInPC);
            }
            else
            {
                ViewTitle = ProductTitle + ":  " + PC.MirrorRootDirectoryInPC;
            }

            // Attached after InitCulture, so culture changes made during initialization happen
            // before this handler is subscribed. The handler requires _appSettings and its
            // WindowsSettings to be non-null when the event fires.
            AtomDownloader.WPF.Properties.ResourceService.CultureChangedEvent += OnCultureChangedEvent;
        }

        public ObservableCollection<LanguageViewModel> LanguageViewModelCollection
        {
            get => _languageViewModelCollection;
            set => SetProperty(ref _languageViewModelCollection, value, "LanguageViewModelCollection");
        }

        public static bool AdvancedModeEnable
        {
            get => _advancedModeEnable;

            set
            {
                // SetStaticProperty is used because the property is static; settings are written
                // only when the value actually changes and WindowsSettings exists.
                if (SetStaticProperty(ref _advancedModeEnable, value, "AdvancedModeEnable"))
                {
                    if (_appSettings?.WindowsSettings != null)
                    {
                        _appSettings.WindowsSettings.AdvancedModeEnable = value;
                    }
                }
            }
        }

        public Skin Skin
        {
            get { return _skin; }
            set
            {
                // Persists to settings only on a real change, the same pattern the Show*Tab
                // properties use.
                if (SetProperty(ref _skin, value, "Skin"))
                {
                    if (_appSettings?.WindowsSettings != null)
                    {
                        _appSettings.WindowsSettings.Skin = value;
                    }
                }
            }
        }

        public bool ShowAtomTreeTab
        {
            get { return _showAtomTreeTab; }
            set
            {
                if (SetProperty(ref _showAtomTreeTab, value, "ShowAtomTreeTab"))
                {
                    if (_appSettings?.WindowsSettings != null)
                    {
                        _appSettings.WindowsSettings.ShowAtomTreeTab = value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Shares _showAtomTreeTab with ShowAtomTreeTab but raises notification under its own name
        /// and never writes to settings, so the change lasts only for this session.
        /// </summary>
        public bool ShowAtomTreeTabWithoutSave
        {
            get { return _showAtomTreeTab; }
            set
            {
                SetProperty(ref _showAtomTreeTab, value, "ShowAtomTreeTabWithoutSave");
            }
        }

        public bool ShowCommonTimesTab
        {
            get { return _showCommonTimesTab; }

            set
            {
                if (SetProperty(ref _showCommonTimesTab, value, "ShowCommonTimesTab"))
                {
                    if (_appSettings?.WindowsSettings != null)
                    {
                        _appSettings.WindowsSettings.ShowCommonTimesTab = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same field as ShowCommonTimesTab, without persisting.
        /// </summary>
        public bool ShowCommonTimesTabWithoutSave
        {
            get { return _showCommonTimesTab; }
            set
            {
                SetProperty(ref _showCommonTimesTab, value, "ShowCommonTimesTabWithoutSave");
            }
        }

        public bool ShowAtomDataGridTab
        {
            get { return _showAtomDataGridTab; }
            set
            {
                if (SetProperty(ref _showAtomDataGridTab, value, "ShowAtomDataGridTab"))
                {
                    if (_appSettings?.WindowsSettings != null)
                    {
                        _appSettings.WindowsSettings.ShowAtomDataGridTab = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same field as ShowAtomDataGridTab, without persisting.
        /// </summary>
        public bool ShowAtomDataGridTabWithoutSave
        {
            get { return _showAtomDataGridTab; }
            set
            {
                SetProperty(ref _showAtomDataGridTab, value, "ShowAtomDataGridTabWithoutSave");
            }
        }

        public bool ShowLogPageTab
        {
            get { return _showLogPageTab; }
            set
            {
                if (SetProperty(ref _showLogPageTab, value, "ShowLogPageTab"))
                {
                    if (_appSettings?.WindowsSettings != null)
                    {
                        _appSettings.WindowsSettings.ShowLogPageTab = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same field as ShowLogPageTab, without persisting.
        /// </summary>
        public bool ShowLogPageTabWithoutSave
        {
            get { return _showLogPageTab; }
            set
            {
                SetProperty(ref _showLogPageTab, value, "ShowLogPageTabWithoutSave");
            }
        }

        public LanguageViewModel CurrentLanguageSelection
        {
            get => _currentLanguageSelection;

            set
            {
                LanguageViewModel cultureSelectionCached = _currentLanguageSelection;

                // The culture is applied only when the selection changes; a null selection makes
                // the call below throw, which is caught and traced, leaving the culture unchanged.
                if (SetProperty(ref _currentLanguageSelection, value, "CurrentLanguageSelection"))
                {
                    try
                    {
                        // Building a CultureInfo from the entry's name passes its normalized name
                        // to App.SetCulture.
                        App.SetCulture(new CultureInfo(_currentLanguageSelection.Culture.Name).Name);
                    }
                    catch (Exception)
                    {
                        Trace.WriteLine("CurrentLanguageSelection:Could not change culture");
                    }
                }
            }
        }

        /*============================================================================================
         * Handlers (procedures)
         * When there's no method in the model that does exactly what you want, call a procedure
         */
        private void OnCultureChangedEvent(object sender, CultureChangedEventArgs e)
        {
            // The new culture name is stored even when it equals the old one.
            _appSettings.WindowsSettings.Culture = e.NewCultureName;

            // The title is rebuilt only on a real change, because the beta format string is read
            // from the culture-dependent Properties.Resources.
            if (e.OldCultureName != e.NewCultureName)
            {
                if (IsBeta)
                {
                    ViewTitle = String.Format(Properties.Resources.BetaVersionTitle, ProductTitle, PC.MirrorRootDirectoryInPC);
                }
                else
                {
                    ViewTitle = ProductTitle + ":  " + PC.MirrorRootDirectoryInPC;
                }
            }
        }

        /// <summary>
        /// Shows a Yes/No question with No as the default button and returns true only for Yes.
        /// </summary>
        public bool AskIfApplicationCanBeClosed(Object window)
        {
            string messageBoxText = Properties.Resources.CanApplicationBeClosedDialogBoxMessage;
            string caption = String.Format(Properties.Resources.CanApplicationBeClosedDialogBoxCaption, ProductTitle);
            MessageBoxButton button = MessageBoxButton.YesNo;
            Window ownerWindow = null;

            // The null check is also covered by the type test; any argument that is not a Window,
            // null included, falls back to the application's main window as owner.
            if ((window == null) || !(window is Window))
            {
                ownerWindow = Application.Current.MainWindow;
            }
            else
            {
                ownerWindow = window as Window;
            }

            if (MessageBox.Show(ownerWindow, messageBoxText, caption, button, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool AskIfApplicationCanBeRestarted(Object window)
        {
            string messageBoxText;
            // The text describes the opposite mode: in advanced mode it asks about restarting in
            // simple mode, and vice versa.
            if (AdvancedModeEnable)
            {
                messageBoxText = Properties.Resources.CanApplicationBeRestartedInSimpleModeDialogBoxMessage;
            }
            else
            {
                messageBoxText = Properties.Resources.CanApplicationBeRestartedInAdvancedModeDialogBoxMessage;
            }
            string caption = String.Format(Properties.Resources.CanApplicationBeRestartedDialogBoxCaption, ProductTitle);
            MessageBoxButton button = MessageBoxButton.YesNo;
            Window ownerWindow = null;

            if ((window == null) || !(window is Window))
            {
                ownerWindow = Application.Current.MainWindow;
            }
            else
            {
                ownerWindow = window as Window;
            }

            if (MessageBox.Show(ownerWindow, messageBoxText, caption, button, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool AskIfApplicationCanBeRestartedInDifferentLanguage(Object window)
        {
            // The message's format placeholder is filled with the fixed text "Different language".
            string messageBoxText = string.Format(Properties.Resources.CanApplicationBeRestartedInDifferentLanguageDialogBoxMessage, "Different language");
            string caption = String.Format(Properties.Resources.CanApplicationBeRestartedDialogBoxCaption, ProductTitle);
            MessageBoxButton button = MessageBoxButton.YesNo;
            Window ownerWindow = null;

            if ((window == null) || !(window is Window))
            {
                ownerWindow = Application.Current.MainWindow;
            }
            else
            {
                ownerWindow = window as Window;
            }

            if (MessageBox.Show(ownerWindow, messageBoxText, caption, button, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void ExecuteDiscoverAtomsCommand()
        {
            // In simple mode discovery is skipped, so the command does nothing.
            if (AdvancedModeEnable)
            {
                base.ExecuteDiscoverAtomsCommand();
            }
        }

        protected override async void ExecuteExitApplication(object window)
        {
            // Returns at once if the application is already closing, so a repeated exit command
            // does nothing.
            if (MainAppViewModel.ApplicationClosing)
            {
                return;
            }

            Window wnd = null;
            
            if ((window == null) || !(window is Window))
            {
                wnd = Application.Current.MainWindow;
            }
            else
            {
                wnd = window as Window;
            }

            // wnd is null only when no Window was passed and there is no main window; only then
            // does this method ask for confirmation itself.
            if (wnd == null)
            {
                if (!AskIfApplicationCanBeClosed(null))
                {
                    return;
                }
                else
                {
                    // ExitingApplication is awaited before Shutdown so its work completes first;
                    // the method is async void, so its caller does not wait for it.
                    await ExitingApplication();
                    Application.Current.Shutdown();
                }
            }
            else
            {
                // With a window available, exit is done by closing it; neither the prompt nor
                // ExitingApplication runs here.
                wnd?.Close();
            }
        }

        protected override void ExecuteSelectDataFolder(object window)
        {
            Window wnd = null;

            if ((window == null) || !(window is Window))
            {
                wnd = Application.Current.MainWindow;
            }
            else
            {
                wnd = window as Window;
            }

            // If the handle is not valid, the dialog below is shown without an owner.
            Win32WindowHandle wih = new Win32WindowHandle(wnd);

            /* path selection */
            WinForms.FolderBrowserDialog openFolder = new WinForms.FolderBrowserDialog();

            /* gui windows customizing */
            openFolder.Description = Properties.Resources.SelectDataFolderDialogBoxDescription; // "Atom data files location";
            openFolder.ShowNewFolderButton = true;

            // The dialog starts at the current data folder, or at the application's base directory
            // when none is set.
            if (PC.MirrorRootDirectoryInPC == "")
            {
                openFolder.SelectedPath = AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                openFolder.SelectedPath = PC.MirrorRootDirectoryInPC;
            }

            // The dialog reopens until a folder is stored: with no folder set, Cancel shows it
            // again; with an existing folder, Cancel exits the loop and keeps that folder.
            do
            {
                WinForms.DialogResult userChoice;

                if (wih?.IsValid() == true)
                {
                    userChoice = openFolder.ShowDialog(wih);
                }
                else
                {
                    userChoice = openFolder.ShowDialog();
                }

                if (userChoice == WinForms.DialogResult.OK)
                {
                    if (IsBeta)
                    {
                        // The title is updated from the chosen path before the path is stored.
                        ViewTitle = String.Format(Properties.Resources.BetaVersionTitle, ProductTitle, openFolder.SelectedPath);
                    }
                    else
                    {
                        ViewTitle = ProductTitle + ":  " + openFolder.SelectedPath;
                    }

                    PC.MirrorRootDirectoryInPC = openFolder.SelectedPath;
                }
            }
            while ((PC.MirrorRootDirectoryInPC == "") || (PC.MirrorRootDirectoryInPC == null));

            // Logged after every run, including when the user cancelled and the existing folder
            // was kept.
            LogManager.WriteAll("Root folder to save downloaded atom data files set to " + PC.MirrorRootDirectoryInPC);
        }

        protected override void ExecuteSetNetworkSettings(object window)
        {
            try
            {
                Window wnd = null;
                if ((window == null) || !(window is Window))
                {
                    wnd = Application.Current.MainWindow;
                }
                else
                {
                    wnd = window as Window;
                }

                NetworkInterfacesGroup nif = PcGroup?.GetFirstPC()?.NetworkInterfacesGroup;

                // The dialog edits a view model built from the first PC's default network
                // settings.
                NetworkSettingsViewModel vm = new NetworkSettingsViewModel(nif.DefaultAtomNetworkSettings);

                NetworkSettingsDialogBox dialogBox = new NetworkSettingsDialogBox(vm);
                dialogBox.Owner = wnd;
                dialogBox.ShowDialog();


                // Settings are assigned back only when the dialog returns true; any exception in
                // this flow is logged as an error rather than rethrown.
                if (dialogBox.DialogResult == true)
                {
                    nif.DefaultAtomNetworkSettings = vm.AtomNetworkSettings;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteAll("Could not open network settings: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }
        }

        protected override void ExecuteOpenNewLogWindow(bool enableFullLogWindow = false)
        {
            try
            {
                // Each call opens a new modeless window; failures are logged, not rethrown.
                LogWindow logWindow = new LogWindow(enableFullLogWindow);
                logWindow.Show();
            }
            catch (Exception e1)
            {
                LogManager.WriteAll("Could not open log window: " + e1.Message, e1.StackTrace, LogMessageType.Error);
            }
        }

        protected override async void ExecuteAdvancedModeEnableCommand()
        {
            if (!AskIfApplicationCanBeRestarted(null))
            {
                return;
            }

            // Flipped through the static property, so the new mode is written into WindowsSettings
            // before ExitingApplication runs.
            AdvancedModeEnable = !AdvancedModeEnable;

            // Set before shutdown so the application knows to start again after exiting.
            App.Restart = true;

            await ExitingApplication();

            Application.Current.Shutdown();
        }

    }
}
