/*
 * Shows one network interface as a tree node whose children are atoms-group view models, built
 * from the interface's AtomsGroupsCollection either in the constructor or later when the base
 * class calls LoadChildren. A timer hook copies the interface's adapter details into bindable
 * properties, reformats the link speed, and switches the list-command descriptions once those
 * commands have completed. Selecting the node creates or reloads the descendant-atoms and
 * common-times view models for this interface. The command overrides forward to AtomsCommand with
 * the interface as target. The sample-rate and gain setters also push the chosen value into the
 * model atoms and into every group and atom view model below, with a flag that blocks re-entry
 * while a request is awaited.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Pritarix.Standard.ExtensionsUtils;
using System.Globalization;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.Atoms.ViewModels
{
    #region NetworkInterfaceViewModel
    public class NetworkInterfaceViewModel : AtomTreeViewItemViewModel
    {
        private NetworkInterface _networkInterface;
        /// <summary>
        /// networkInterface must not be null, because it is dereferenced when subscribing to its
        /// collection. The subscription is made whether or not children are loaded now, so later
        /// changes to the model's groups reach the inherited OnAtomObjectsCollectionChanged
        /// handler. With lazy loading, the node stays collapsed and the base class decides when
        /// LoadChildren runs.
        /// </summary>
        public NetworkInterfaceViewModel(NetworkInterface networkInterface, NetworkInterfacesGroupViewModel parent,
            bool lazyLoadChildren = false)
            : base(networkInterface, parent,
                  lazyLoadChildren)
        {
            ItemName = "NetworkInterfaceViewModel";
            FilesListCommandDescription = "Get List of every Files from every Atom Connected to this Network Interface";
            DirectoriesListCommandDescription= "Get List of every Directories from every Atom Connected to this Network Interface";
            NetworkInterface = networkInterface;
            if (!lazyLoadChildren)
            {
                LoadChildren();
                IsExpanded = true;
            }

            NetworkInterface.AtomsGroupsCollection.CollectionChanged += OnAtomObjectsCollectionChanged;
        }

        public NetworkInterface NetworkInterface
        {
            get { return _networkInterface; }
            set
            {
                SetProperty(ref _networkInterface, value);
            }
        }

        /// <summary>
        /// Returns null while the placeholder dummy child is present, meaning children are not
        /// loaded yet, or when Children is null. Cast is deferred, so a child that is not an
        /// AtomsGroupViewModel throws InvalidCastException only when the caller enumerates the
        /// result.
        /// </summary>
        public IEnumerable<AtomsGroupViewModel> ChildrenViewModel
        {
            get
            {
                if (HasDummyChild)
                    return null;

                var childrenCollection = Children;

                if (childrenCollection == null)
                    return null;

                return childrenCollection.Cast<AtomsGroupViewModel>();

            }
        }

        /// <summary>
        /// Starts true and is overwritten by the model's value on the first timer update.
        /// </summary>
        private bool _discoverAtoms = true;
        public bool DiscoverAtoms
        {
            get => _discoverAtoms;
            set => SetProperty(ref _discoverAtoms, value);
        }

        // AdapterSpeed is the formatted value of SpeedInBitsPerSecond
        private string _adapterSpeed = "";
        public string AdapterSpeed
        {
            get => _adapterSpeed;
            set => SetProperty(ref _adapterSpeed, value);
        }

        private string _gatewayIO;
        public string GatewayIP
        {
            get => _gatewayIO;
            set => SetProperty(ref _gatewayIO, value);
        }

        private long _speedInBitsPerSecond;
        public long SpeedInBitsPerSecond
        {
            get => _speedInBitsPerSecond;
            // AdapterSpeed is recomputed on every assignment, so the text and the raw value never
            // drift apart.
            set
            {
                SetProperty(ref _speedInBitsPerSecond, value);
                AdapterSpeed = FormatAdapterSpeed(_speedInBitsPerSecond);
            }
        }

        private string _dhcpServerIp;
        public string DhcpServerIp
        {
            get => _dhcpServerIp;
            set => SetProperty(ref _dhcpServerIp, value);
        }

        private bool _isWireless;
        public bool IsWireless
        {
            get => _isWireless;
            set => SetProperty(ref _isWireless, value);
        }

        private string _adapterIP = "";
        public string AdapterIP
        {
            get
            {
                return _adapterIP;
            }
            set
            {
                SetProperty(ref _adapterIP, value);
            }
        }

        private string _macAddress = "";
        public string MacAddress
        {
            get
            {
                return _macAddress;
            }
            set
            {
                SetProperty(ref _macAddress, value);
            }
        }

        private string _adapterName = "";
        public string AdapterName
        {
            get
            {
                return _adapterName;
            }
            set
            {
                SetProperty(ref _adapterName, value);
            }
        }

        private string _description = "";
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }

        /// <summary>
        /// Picks the unit with decimal thresholds (1000, not 1024) and integer division, so
        /// fractions are truncated. For example, 999 gives "999 bits/s", 12,345 gives "12 Kbps",
        /// 1,500,000 gives "1 Mbps" and 2,500,000,000 gives "2 Gbps". The en-US culture fixes the
        /// comma as the group separator regardless of the machine's culture, so 1,200,000,000,000
        /// gives "1,200 Gbps". Any negative value falls into the first branch and is printed in
        /// bits/s.
        /// </summary>
        public static string FormatAdapterSpeed(long bitsPerSecond)
        {
            string result = "";

            if (bitsPerSecond < 1000)
            {
                result = bitsPerSecond.ToString("N0", new CultureInfo("en-US")) + " bits/s";
            }
            else
            {
                if (bitsPerSecond < 1000000)
                {
                    result = (bitsPerSecond / 1000).ToString("N0", new CultureInfo("en-US")) + " Kbps";
                }
                else
                {
                    if (bitsPerSecond < 1000000000)
                    {
                        result = (bitsPerSecond / 1000000).ToString("N0", new CultureInfo("en-US")) + " Mbps";
                    }
                    else
                    {
                        result = (bitsPerSecond / 1000000000).ToString("N0", new CultureInfo("en-US")) + " Gbps";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps each non-null group of the interface in a child view model through the overridable
        /// CreateChildViewModel and appends it to Children in collection order. A null interface or
        /// collection leaves Children untouched.
        /// </summary>
        protected override void LoadChildren()
        {
            if (NetworkInterface != null)
            {
                if (NetworkInterface.AtomsGroupsCollection != null)
                {
                    foreach (var item in NetworkInterface.AtomsGroupsCollection.GetList())
                    {
                        if (item != null)
                        {
                            var treeViewItem = CreateChildViewModel(item as BaseAtomObject);
                            Children.Add(treeViewItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own view model for the selection panel.
        /// OnTreeViewItemSelected calls it only the first time this node is selected.
        /// </summary>
        public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(
            NetworkInterface networkInterface)
        {
            AtomsCommonTimesViewModel viewModel =
                new AtomsCommonTimesViewModel(networkInterface);
            return viewModel;
        }

        public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(
            NetworkInterface networkInterface)
        {
            AllAtomsDescendantViewModel viewModel =
                new AllAtomsDescendantViewModel(networkInterface);
            return viewModel;
        }

        /// <summary>
        /// Does nothing while the inherited _cleaning flag is set. The first selection creates both
        /// panel view models. Later selections reload the existing instances with the same
        /// interface instead of replacing them, so bindings to those instances stay valid.
        /// </summary>
        protected override void OnTreeViewItemSelected()
        {
            if (_cleaning) return;
            if (AllAtomsDescendantViewModel == null)
            {
                AllAtomsDescendantViewModel =
        CreateAllAtomsDescendantViewModel(NetworkInterface);
            }
            else
            {
                AllAtomsDescendantViewModel.LoadAtomViewModels(NetworkInterface);
            }

            if (AtomsCommonTimesViewModel == null)
            {
                AtomsCommonTimesViewModel =
                    CreateAtomsCommonTimesViewModel(NetworkInterface);
            }
            else
            {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(NetworkInterface);
            }
        }


        /// <summary>
        /// The base update runs first. TotalAtomGroups keeps its previous value when the collection
        /// is null, and nothing after that point is copied when the interface itself is null.
        /// Assigning SpeedInBitsPerSecond also refreshes AdapterSpeed. The two command descriptions
        /// switch from "Download" to "Re-download" wording once the matching command has completed.
        /// UpdateSampleRate and UpdateGain run last, after the adapter fields are refreshed.
        /// </summary>
        protected override void OnUpdateTimerChildren()
        {
            base.OnUpdateTimerChildren();

            if (NetworkInterface == null) return;

            if (NetworkInterface.AtomsGroupsCollection != null)
            {
                TotalAtomGroups = NetworkInterface.AtomsGroupsCollection.Count;
            }

            AdapterName = NetworkInterface.AdapterName;
            Description = NetworkInterface.Description;
            AdapterIP = NetworkInterface.AdapterIP;
            IsWireless = NetworkInterface.IsWireless;
            GatewayIP = NetworkInterface.GatewayIP;
            DhcpServerIp = NetworkInterface.DhcpServerIp;
            SpeedInBitsPerSecond = NetworkInterface.SpeedInBitsPerSecond;
            MacAddress = NetworkInterface.MacAddress;
            DiscoverAtoms = NetworkInterface.DiscoverAtoms;
            if (FilesListCommandCompleted)
            {
                FilesListCommandDescription = "Re-download the File List from every Atom Connected to this Network Interface";
            }
            else
            {
                FilesListCommandDescription = "Download the File List from every Atom Connected to this Network Interface";
            }
            if (DirectoriesListCommandCompleted)
            {
                DirectoriesListCommandDescription = "Re-download the Folder List from every Atom Connected to this Network Interface";
            }
            else
            {
                DirectoriesListCommandDescription = "Download the Folder List from every Atom Connected to this Network Interface";
            }

            UpdateSampleRate();
            UpdateGain();
        }

        /// <summary>
        /// The as-cast yields null for an object that is not an AtomsGroup instead of throwing. The
        /// new group view model gets this node as its parent.
        /// </summary>
        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            //https://stackoverflow.com/questions/16489949/how-to-implement-polymorphic-constructor
            return new AtomsGroupViewModel(
                atomObject as AtomsGroup, this);
        }

        protected override void ExecuteCancelCommand()
        {
            NetworkInterface.ScheduleCommand(false, true);
        }

        /// <summary>
        /// Being async void, any exception from the awaited call is not returned to the command
        /// that invoked it. A null forceFilesList counts as false.
        /// </summary>
        protected override async void ExecuteFilesList(bool? forceFilesList)
        {
            await AtomsCommand.FilesList(NetworkInterface, BaseAtomObject.SelectionType.None, forceFilesList == true);
        }

        protected override async void ExecuteDirectoriesList(bool? forceDirectoriesList)
        {
            await AtomsCommand.DirectoriesList(NetworkInterface, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        }

        /// <summary>
        /// The two selection flags are combined, so both invalid files and invalid directories are
        /// included in the request.
        /// </summary>
        protected override async void ExecuteDownloadFiles()
        {
            await AtomsCommand.DownloadFilesData(NetworkInterface, BaseAtomObject.SelectionType.InvalidFiles | BaseAtomObject.SelectionType.InvalidDirectories);
        }

        /// <summary>
        /// Nothing is sent when CanDeleteWarning returns false.
        /// </summary>
        protected override async void ExecuteDeleteDirectories()
        {
            if (CanDeleteWarning())
            {
                await AtomsCommand.DeleteDirectories(NetworkInterface, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }

        protected override async void ExecuteBeep()
        {
            await AtomsCommand.Beep(NetworkInterface);
        }

        protected override async void ExecutePowerOff()
        {
            await AtomsCommand.PowerOff(NetworkInterface);
        }

        protected override async void ExecuteResetWifi()
        {
            await AtomsCommand.ResetAtomWifi(NetworkInterface);
        }

        /// <summary>
        /// Same confirmation gate as ExecuteDeleteDirectories, because formatting is destructive.
        /// </summary>
        protected override async void ExecuteQuickFormat()
        {
            if (CanDeleteWarning())
            {
                await AtomsCommand.QuickFormat(NetworkInterface);
            }
        }

        protected override async void ExecuteStopRecordingData()
        {
            await AtomsCommand.StopRecordingData(NetworkInterface);
        }

        protected override async void ExecuteStartRecordingData()
        {
            await AtomsCommand.StartRecordingData(NetworkInterface);
        }

        /// <summary>
        /// DisableUpdateSampleRate works as a re-entry guard. A call that arrives while an earlier
        /// one is still awaiting returns immediately and is dropped, not queued, and it leaves the
        /// flag set for the running call. A null or UNDEFINED rate sends nothing.
        /// </summary>
        protected override async void ExecuteSetSampleRateCommand(Pritarix.Standard.Atoms.Models.SampleRate sampleRate)
        {
            try
            {
                if (DisableUpdateSampleRate)
                    return;

                if (sampleRate == null)
                    return;

                DisableUpdateSampleRate = true;

                if (sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
                {
                    DisableUpdateSampleRate = false;
                    return;
                }

                // success only controls whether the model atoms are updated. The view-model pass
                // below runs even when the request fails, so the selectors still show the
                // requested rate.
                bool success = await AtomsCommand.SetSampleRate(NetworkInterface, sampleRate.SampleRatesChoice, BaseAtomObject.SelectionType.None);

                try
                {
                    if (success)
                    {
                        // Each descendant atom model is marked PendingUpdate and given the new
                        // choice, so the model reflects the request before the atoms confirm it.
                        foreach (var atom in NetworkInterface.GetAllDescendentAtoms().GetList())
                        {
                            if (atom != null)
                            {
                                atom.SampleRate.PendingUpdate = true;
                                atom.SampleRate.SampleRatesChoice = sampleRate.SampleRatesChoice;
                            }
                        }
                    }

                    // A null result means children are not loaded yet. The flag is cleared here
                    // because this return skips the reset at the end of the method.
                    var list = ChildrenViewModel;
                    if (list == null)
                    {
                        DisableUpdateSampleRate = false;
                        return;
                    }
                    foreach (var atomsGroupViewModels in list)
                    {
                        if (atomsGroupViewModels != null)
                        {
                            // Both the group selector and each atom selector under it get the same
                            // SampleRate instance and are flagged as pending.
                            atomsGroupViewModels.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                            atomsGroupViewModels.SampleRatesViewModel.PendingUpdate = true;

                            foreach (var atomViewModel in atomsGroupViewModels.ChildrenViewModel.GetList())
                            {
                                if (atomViewModel != null)
                                {
                                    atomViewModel.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                                    atomViewModel.SampleRatesViewModel.PendingUpdate = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { LogManager.WriteAll("Exception when setting sample rate in NetworkInterfaceViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error); }

            }
            catch (Exception ex)
            {
                // The inner catch logs failures while updating the models and view models, and
                // this outer catch logs failures from the command itself. Either way, execution
                // continues to the flag reset below.
                LogManager.WriteAll("Exception when setting sample rate in NetworkInterfaceViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }

            // Reached after success and after any caught exception, so a failure does not leave
            // further sample-rate commands blocked.
            DisableUpdateSampleRate = false;
        }

        /// <summary>
        /// Mirrors ExecuteSetSampleRateCommand, using DisableUpdateGain as the re-entry guard and
        /// GainsViewModel in place of SampleRatesViewModel. An UNDEFINED or null gain sends
        /// nothing, and the view models are updated even when the request fails.
        /// </summary>
        protected override async void ExecuteSetGainCommand(Gain gain)
        {
            try
            {
                if (DisableUpdateGain)
                    return;

                if (gain == null)
                    return;

                DisableUpdateGain = true;

                if (gain.GainsChoice == GainsChoice.UNDEFINED)
                {
                    DisableUpdateGain = false;
                    return;
                }



                // success only decides whether each descendant atom model's Gain is marked pending
                // and set to the new choice.
                bool success = await AtomsCommand.SetGain(NetworkInterface, gain.GainsChoice, BaseAtomObject.SelectionType.None);

                try
                {
                    if (success)
                    {
                        foreach (var atom in NetworkInterface.GetAllDescendentAtoms().GetList())
                        {
                            if (atom != null)
                            {
                                atom.Gain.PendingUpdate = true;
                                atom.Gain.GainsChoice = gain.GainsChoice;
                            }
                        }
                    }

                    // A null result means children are not loaded yet. The flag is cleared here
                    // because this return skips the final reset.
                    var list = ChildrenViewModel;
                    if (list == null)
                    {
                        DisableUpdateGain = false;
                        return;
                    }
                    foreach (var atomsGroupViewModels in list)
                    {
                        if (atomsGroupViewModels != null)
                        {
                            atomsGroupViewModels.GainsViewModel.SelectedGain = gain;
                            atomsGroupViewModels.GainsViewModel.PendingUpdate = true;

                            foreach (var atomViewModel in atomsGroupViewModels.ChildrenViewModel.GetList())
                            {
                                if (atomViewModel != null)
                                {
                                    atomViewModel.GainsViewModel.SelectedGain = gain;
                                    atomViewModel.GainsViewModel.PendingUpdate = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { LogManager.WriteAll("Exception when setting gain in NetworkInterfaceViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error); }
            }
            catch (Exception ex)
            {
                LogManager.WriteAll("Exception when setting gain in NetworkInterfaceViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
            }

            // Clears the guard after both the normal and the exception paths, so the next gain
            // command is accepted.
            DisableUpdateGain = false;
        }
    }
    #endregion
}
