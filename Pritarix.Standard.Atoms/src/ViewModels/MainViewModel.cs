/*
 * Holds one PcGroup built from the settings given to the constructor and sends list, download,
 * discovery and shutdown work to the network interfaces group of its first PC. Commands are
 * created on the first read of their properties and reused after that. Most handlers are empty
 * virtual methods that a view-side subclass overrides. Discovery is toggled here, and the menu
 * caption is kept in step with it. ExitingApplication marks the app busy, returns at once if
 * ApplicationClosing is already set, and otherwise shuts the group down in a fixed order.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;
using Itenso.TimePeriod;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// Main View Model of the application
    /// </summary>
    public class MainViewModel : MainAppViewModel
    {
        #region Attributes

        /// <summary>
        /// Static, so every MainViewModel instance shares it; each constructor call replaces it,
        /// and ExecuteDiscoverAtomsCommand reads it through the class name.
        /// </summary>
        private static PcGroup _pcGroup = null;
        private DelegateCommand<object> _selectDataFolderCommand = null;
        private DelegateCommand<object> _setNetworkSettingsCommand = null;
        private DelegateCommand _discoverAtomsCommand = null;
        private DelegateCommand<bool> _openNewLogWindowCommand = null;
        private DelegateCommand _advancedModeEnableCommand = null;

        /// <summary>
        /// Only an initial value: the constructor always overwrites it with the caption that
        /// matches the group's current discovery state.
        /// </summary>
        private string _discoverAtomsDescription = "_Start Detecting Atom";
        #endregion

        #region Constructor / Destructor

        public MainViewModel(IPcGroupSettings settings)
        {
            // Assigns the static property, so building a second MainViewModel changes the PcGroup
            // that every instance sees.
            PcGroup = new PcGroup(settings);
            Children = new ObservableCollection<object>();

            if (IsBeta)
            {
                // IsBeta and ProductTitle come from the base class. A null ProductTitle is
                // interpolated as empty, giving " Beta Version".
                ViewTitle = $"{ProductTitle} Beta Version";
            }
            else
            {
                // The ?? keeps the title non-null when ProductTitle is null.
                ViewTitle = ProductTitle ?? "";
            }

            // The null-conditional chain gives null when there is no PcGroup, no first PC or no
            // group. The null case takes the "Start" branch, because null == true is false.
            NetworkInterfacesGroup networkInterfacesGroup = PcGroup?.GetFirstPC()?.NetworkInterfacesGroup;

            //
            // Net Interface Group
            // 
            if (networkInterfacesGroup?.DiscoverAtoms == true)
            {
                DiscoverAtomsDescription = "_Stop Detecting Atom";
            }
            else
            {
                DiscoverAtomsDescription = "_Start Detecting Atom";
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get-only: the collection is created once in the constructor, and bindings keep that same
        /// instance.
        /// </summary>
        public ObservableCollection<object> Children { get; }

        public static PcGroup PcGroup
        {
            get
            {
                return _pcGroup;
            }
            set
            {
                _pcGroup = value;
            }
        }

        public string DiscoverAtomsDescription
        {
            get => _discoverAtomsDescription;
            set => SetProperty(ref _discoverAtomsDescription, value);
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Select the Data Folder 
        /// </summary>
        public ICommand SelectDataFolderCommand
        {
            get
            {
                // The command is built on first access and cached, so every binding gets the same
                // instance.
                if (_selectDataFolderCommand == null)
                {
                    _selectDataFolderCommand = new DelegateCommand<object>(ExecuteSelectDataFolder);
                }

                return _selectDataFolderCommand;
            }
        }

        /// <summary>
        /// Discover Atoms Command, Start or Stop the Detection Loop
        /// </summary>
        public ICommand DiscoverAtomsCommand
        {
            get
            {
                if (_discoverAtomsCommand == null)
                {
                    // The command has no parameter; ExecuteDiscoverAtomsCommand looks up the group
                    // itself every time it runs.
                    _discoverAtomsCommand = new DelegateCommand(ExecuteDiscoverAtomsCommand);
                }
                return _discoverAtomsCommand;
            }
        }

        /// <summary>
        /// Open the Settings View
        /// </summary>
        public ICommand SetNetworkSettingsCommand
        {
            get
            {
                if (_setNetworkSettingsCommand == null)
                {
                    _setNetworkSettingsCommand = new DelegateCommand<object>(ExecuteSetNetworkSettings);
                }
                return _setNetworkSettingsCommand;
            }
        }

        /// <summary>
        /// Open a new Window fr Logging Purpose and Debug
        /// </summary>
        public ICommand OpenNewLogWindowCommand
        {
            get
            {
                if (_openNewLogWindowCommand == null)
                {
                    // The bool parameter reaches ExecuteOpenNewLogWindow as enableFullLogWindow.
                    _openNewLogWindowCommand = new DelegateCommand<bool>(ExecuteOpenNewLogWindow);
                }

                return _openNewLogWindowCommand;
            }
        }

        /// <summary>
        /// Enable or Disable Advance Mode
        /// </summary>
        public ICommand AdvancedModeEnableCommand
        {
            get
            {
                if (_advancedModeEnableCommand == null)
                {
                    _advancedModeEnableCommand = new DelegateCommand(ExecuteAdvancedModeEnableCommand);
                }

                return _advancedModeEnableCommand;
            }
        }

        #endregion

        #region Public Methods
        public async Task DirectoriesList()
        {
            // SelectionType.None and a false force flag are passed; the GetFirstPC() result is
            // dereferenced directly here.
            await AtomsCommand.DirectoriesList(PcGroup.GetFirstPC().NetworkInterfacesGroup, BaseAtomObject.SelectionType.None, false);
        }

        public async Task FilesList()
        {
            await AtomsCommand.FilesList(PcGroup.GetFirstPC().NetworkInterfacesGroup, BaseAtomObject.SelectionType.None, false);
        }

        public async Task DownloadFilesData(TimePeriodCollection timePeriodCollection = null)
        {
            // A null timePeriodCollection is passed through to AtomsCommand unchanged.
            await AtomsCommand.DownloadFilesData(PcGroup.GetFirstPC().NetworkInterfacesGroup, BaseAtomObject.SelectionType.None, timePeriodCollection);
        }

        /// <summary>
        /// Device Cleaning when exiting the app
        /// </summary>
        /// <returns></returns>
        public async Task ExitingApplication()
        {
            // IsBusy is set before the closing check, so a repeated call still leaves the view
            // busy.
            IsBusy = true;

            if (ApplicationClosing)
            {
                return;
            }

            // Set before the shutdown steps start, so the closing state shows even when the group
            // turns out to be null below.
            ApplicationClosingBinding = true;
            try
            {
                NetworkInterfacesGroup networkInterfacesGroup = PcGroup?.GetFirstPC()?.NetworkInterfacesGroup;

                if (networkInterfacesGroup == null)
                {
                    return;
                }

                // The order is: notify the group, wait for all sockets to shut down, then remove
                // the interfaces, so no interface is removed while its socket is still being
                // closed.
                networkInterfacesGroup.ExitingApplication();

                await networkInterfacesGroup.ShutdownAllSockets();

                networkInterfacesGroup.RemoveAllNetworkInterfaces();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller's await completes
                // normally even when shutdown fails part-way.
                var error = "ExitingApplication: Exception error " + e.Message;
                LogManager.Write(error, e.StackTrace);
            }
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Empty on purpose; a view-side subclass overrides it to open the folder picker for the
        /// given window.
        /// </summary>
        protected virtual void ExecuteSelectDataFolder(object window)
        {
            // Implemented in View
        }

        protected virtual void ExecuteSetNetworkSettings(object window)
        {
            // Implemented in View
        }

        protected virtual void ExecuteOpenNewLogWindow(bool enableFullLogWindow = false)
        {
            // Implemented in View
        }

        /// <summary>
        /// Reads the static PcGroup every time, so it acts on whichever group the most recent
        /// constructor set up.
        /// </summary>
        protected virtual void ExecuteDiscoverAtomsCommand()
        {
            NetworkInterfacesGroup networkInterfacesGroup = MainViewModel.PcGroup?.GetFirstPC()?.NetworkInterfacesGroup;

            if (networkInterfacesGroup == null)
            {
                return;
            }

            // Flips the flag. The caption then names the action that the next click will perform:
            // "Stop" while discovery runs, "Start" when it is off.
            networkInterfacesGroup.DiscoverAtoms = !networkInterfacesGroup.DiscoverAtoms;

            if (networkInterfacesGroup.DiscoverAtoms)
            {
                DiscoverAtomsDescription = "_Stop Detecting Atom";
            }
            else
            {
                DiscoverAtomsDescription = "_Start Detecting Atom";
            }
        }

        protected virtual void ExecuteAdvancedModeEnableCommand()
        {
            // Implemented in View
        }
        #endregion Private Methods
    }
}
