/*
 * Tree node for a NetworkInterfacesGroup. It builds one NetworkInterfaceViewModel per non-null
 * interface and refreshes the discovery flag, interface count and command captions on each base
 * update tick. It forwards commands to AtomsCommand for the whole group. Selecting the node
 * creates or reloads the all-atoms and common-times view models. Setting a sample rate or gain
 * sends the command to the group, marks every descendant Atom model as pending, and then walks the
 * interface, atoms-group and atom view models to select the new value and flag it pending. A
 * disable flag turns away a second request while one is in progress.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Pritarix.Standard.Atoms.ViewModels
{
    public class NetworkInterfacesGroupViewModel : AtomTreeViewItemViewModel
    {
        private NetworkInterfacesGroup _networkInterfacesGroup;
        private int _totalNetworkInterfaces = 0;
        /// <summary>
        /// Starts true, but the constructor copies the group's own value over it straight away.
        /// </summary>
        private bool _discoverAtoms = true;

        public NetworkInterfacesGroupViewModel(NetworkInterfacesGroup networkInterfacesGroup, PCViewModel parent, bool lazyLoadChildren = false) :
            base(networkInterfacesGroup, parent, lazyLoadChildren)
        {
            ItemName = "NetworkInterfacesGroupViewModel";
            FilesListCommandDescription = "Get List of every Files from every Atom Connected to a Network Interface";
            DirectoriesListCommandDescription = "Get List of every Directories from every Atom Connected to a Network Interface";

            NetworkInterfacesGroup = networkInterfacesGroup;

            // Copied once here; after that, OnUpdateTimerChildren copies it again on every tick,
            // so the view follows changes made elsewhere, such as MainViewModel's toggle.
            DiscoverAtoms = NetworkInterfacesGroup.DiscoverAtoms;

            // When lazyLoadChildren is false, the children are built now and the node starts
            // expanded; otherwise child creation is left to the base class.
            if (!lazyLoadChildren)
            {
                LoadChildren();
                IsExpanded = true;
            }

            // Subscribed after the first load, so only changes made later reach
            // OnAtomObjectsCollectionChanged.
            NetworkInterfacesGroup.NetworkInterfacesCollection.CollectionChanged += OnAtomObjectsCollectionChanged;
        }

        public NetworkInterfacesGroup NetworkInterfacesGroup
        {
            get { return _networkInterfacesGroup; }
            set { SetProperty(ref _networkInterfacesGroup, value); }
        }

        public IEnumerable<NetworkInterfaceViewModel> ChildrenViewModel
        {
            get
            {
                // Returns null while the dummy placeholder is present or Children is null; the
                // sample-rate and gain handlers check for that. Cast is lazy: a child of another
                // type throws only when the sequence is enumerated.
                if (HasDummyChild) return null;

                ObservableCollection<TreeViewItemViewModel> c = Children;
                if (c == null) return null;

                return c.Cast<NetworkInterfaceViewModel>();
            }
        }

        public bool DiscoverAtoms
        {
            get => _discoverAtoms;
            set => SetProperty(ref _discoverAtoms, value);
        }

        public int TotalNetworkInterfaces
        {
            get => _totalNetworkInterfaces;
            set => SetProperty(ref _totalNetworkInterfaces, value);
        }

        protected override void LoadChildren()
        {
            if (NetworkInterfacesGroup != null && NetworkInterfacesGroup.NetworkInterfacesCollection != null)
            {
                List<NetworkInterface> networkInterfaceList = NetworkInterfacesGroup.NetworkInterfacesCollection.GetList<NetworkInterface>();

                foreach (NetworkInterface ni in networkInterfaceList)
                {
                    // Null entries in the interface list are skipped, so the number of children
                    // can be lower than the number of interfaces.
                    if (ni != null)
                    {
                        TreeViewItemViewModel n = CreateChildViewModel(ni);
                        Children.Add(n);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply a derived view model; OnTreeViewItemSelected calls it
        /// on the first selection only.
        /// </summary>
        public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(NetworkInterfacesGroup networkInterfacesGroup)
        {
            return new AtomsCommonTimesViewModel(networkInterfacesGroup);
        }

        public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(NetworkInterfacesGroup networkInterfacesGroup)
        {
            return new AllAtomsDescendantViewModel(networkInterfacesGroup);
        }

        protected override void OnTreeViewItemSelected()
        {
            // _cleaning comes from the base class; while it is set, selecting the node does
            // nothing.
            if (_cleaning)
            {
                return;
            }

            // The first selection creates each view model through the factory methods; later
            // selections reload the same instances with the current group instead of replacing
            // them.
            if (AllAtomsDescendantViewModel == null)
            {
                AllAtomsDescendantViewModel = CreateAllAtomsDescendantViewModel(NetworkInterfacesGroup);
            }
            else
            {
                AllAtomsDescendantViewModel.LoadAtomViewModels(NetworkInterfacesGroup);
            }

            if (AtomsCommonTimesViewModel == null)
            {
                AtomsCommonTimesViewModel = CreateAtomsCommonTimesViewModel(NetworkInterfacesGroup);
            }
            else
            {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(NetworkInterfacesGroup);
            }
        }

        protected override void OnUpdateTimerChildren()
        {
            // The base tick runs first; the rest is skipped when there is no group.
            base.OnUpdateTimerChildren();

            if (NetworkInterfacesGroup == null)
            {
                return;
            }

            DiscoverAtoms = NetworkInterfacesGroup.DiscoverAtoms;

            if (NetworkInterfacesGroup.NetworkInterfacesCollection != null)
            {
                TotalNetworkInterfaces = NetworkInterfacesGroup.NetworkInterfacesCollection.Count;
            }

            // The captions switch from "Download" to "Re-download" once the base class's completed
            // flags are set.
            if (FilesListCommandCompleted)
            {
                FilesListCommandDescription = "Re-download the File List from every Atom Connected to a Network Interface";
            }
            else
            {
                FilesListCommandDescription = "Download the File List from every Atom Connected to a Network Interface";
            }

            if (DirectoriesListCommandCompleted)
            {
                DirectoriesListCommandDescription = "Re-download the Folder List from every Atom Connected to a Network Interface";
            }
            else
            {
                DirectoriesListCommandDescription = "Download the Folder List from every Atom Connected to a Network Interface";
            }

            UpdateSampleRate();
            UpdateGain();
        }

        /// <summary>
        /// The as cast gives null for an object that is not a NetworkInterface, and that null is
        /// passed to the child constructor.
        /// </summary>
        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            return new NetworkInterfaceViewModel(atomObject as NetworkInterface, this);
        }

        #region ICommand

        protected override void ExecuteCancelCommand()
        {
            NetworkInterfacesGroup.ScheduleCommand(false, true, false);
        }

        /// <summary>
        /// forceDirectoriesList == true turns a null argument into false.
        /// </summary>
        protected override async void ExecuteDirectoriesList(bool? forceDirectoriesList)
        {
            await AtomsCommand.DirectoriesList(NetworkInterfacesGroup, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        }

        protected override async void ExecuteFilesList(bool? forceFilesList)
        {
            await AtomsCommand.FilesList(NetworkInterfacesGroup, BaseAtomObject.SelectionType.None, forceFilesList == true);
        }

        protected override async void ExecuteDownloadFiles()
        {
            // Only items matching InvalidDirectories or InvalidFiles are selected for download,
            // unlike the lists, which use SelectionType.None.
            await AtomsCommand.DownloadFilesData(NetworkInterfacesGroup, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        }

        protected override async void ExecuteDeleteDirectories()
        {
            // Deletion runs only when CanDeleteWarning returns true; QuickFormat below is gated
            // the same way.
            if (CanDeleteWarning())
            {
                await AtomsCommand.DeleteDirectories(NetworkInterfacesGroup, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }

        protected override async void ExecuteBeep()
        {
            await AtomsCommand.Beep(NetworkInterfacesGroup);
        }

        protected override async void ExecutePowerOff()
        {
            await AtomsCommand.PowerOff(NetworkInterfacesGroup);
        }

        protected override async void ExecuteResetWifi()
        {
            await AtomsCommand.ResetAtomWifi(NetworkInterfacesGroup);
        }

        protected override async void ExecuteQuickFormat()
        {
            if (CanDeleteWarning())
            {
                await AtomsCommand.QuickFormat(NetworkInterfacesGroup);
            }
        }

        protected override async void ExecuteStopRecordingData()
        {
            await AtomsCommand.StopRecordingData(NetworkInterfacesGroup);
        }

        protected override async void ExecuteStartRecordingData()
        {
            await AtomsCommand.StartRecordingData(NetworkInterfacesGroup);
        }

        protected override async void ExecuteSetSampleRateCommand(SampleRate sampleRate)
        {
            try
            {
                // While a previous request is in progress, a new one returns at once and leaves
                // the flag alone, because this method awaits and can be entered again.
                if (DisableUpdateSampleRate)
                {
                    return;
                }

                if (sampleRate == null)
                {
                    return;
                }

                DisableUpdateSampleRate = true;

                // The UNDEFINED entry is never sent; the flag is cleared before returning, so the
                // next request is not blocked.
                if (sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
                {
                    DisableUpdateSampleRate = false;
                    return;
                }

                // Atom models are marked pending with the new choice only when SetSampleRate
                // reports true.
                if (await AtomsCommand.SetSampleRate(NetworkInterfacesGroup, sampleRate.SampleRatesChoice))
                {
                    foreach (Atom a in NetworkInterfacesGroup.GetAllDescendentAtoms().GetList<Atom>())
                    {
                        if (a != null)
                        {
                            a.SampleRate.PendingUpdate = true;
                            a.SampleRate.SampleRatesChoice = sampleRate.SampleRatesChoice;
                        }
                    }
                }

                IEnumerable<NetworkInterfaceViewModel> networkInterfaceViewModelsList = ChildrenViewModel;
                if (networkInterfaceViewModelsList == null)
                {
                    DisableUpdateSampleRate = false;
                    return;
                }

                try
                {
                    // For each level, the selection is set first and then PendingUpdate, so the
                    // pending marker is shown against the new value at the interface, atoms-group
                    // and atom levels.
                    foreach (NetworkInterfaceViewModel nif in networkInterfaceViewModelsList)
                    {
                        if (nif != null)
                        {
                            nif.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                            nif.SampleRatesViewModel.PendingUpdate = true;

                            foreach (AtomsGroupViewModel gr in nif.ChildrenViewModel.GetList<AtomsGroupViewModel>())
                            {
                                if (gr != null)
                                {
                                    gr.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                                    gr.SampleRatesViewModel.PendingUpdate = true;

                                    foreach (AtomViewModel atom in gr.ChildrenViewModel.GetList<AtomViewModel>())
                                    {
                                        if (atom != null)
                                        {
                                            atom.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                                            atom.SampleRatesViewModel.PendingUpdate = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { LogManager.WriteAll("Exception when setting sample rate in NetworkInterfacesGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error); }
            }
            catch (Exception ex) { LogManager.WriteAll("Exception when setting sample rate in NetworkInterfacesGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error); }

            // Cleared after both catch blocks, so an exception does not leave later requests
            // blocked; the early returns that happen after the flag is set clear it themselves.
            DisableUpdateSampleRate = false;
        }

        protected override async void ExecuteSetGainCommand(Gain gain)
        {
            try
            {
                if (DisableUpdateGain)
                {
                    return;
                }

                if (gain == null)
                {
                    return;
                }

                DisableUpdateGain = true;

                // Choosing the first (undefined) gain entry sends nothing. For example,
                // GainsChoice.UNDEFINED returns here, while _12db goes on to SetGain.
                if (gain.GainsChoice == GainsChoice.UNDEFINED)
                {
                    DisableUpdateGain = false;
                    return;
                }

                // Descendant Atom models get the new choice and PendingUpdate only when SetGain
                // reports true.
                if (await AtomsCommand.SetGain(NetworkInterfacesGroup, gain.GainsChoice))
                {
                    foreach (Atom a in NetworkInterfacesGroup.GetAllDescendentAtoms().GetList<Atom>())
                    {
                        if (a != null)
                        {
                            a.Gain.PendingUpdate = true;
                            a.Gain.GainsChoice = gain.GainsChoice;
                        }
                    }
                }

                IEnumerable<NetworkInterfaceViewModel> networkInterfaceViewModelsList = ChildrenViewModel;
                if (networkInterfaceViewModelsList == null)
                {
                    DisableUpdateGain = false;
                    return;
                }

                try
                {
                    foreach (NetworkInterfaceViewModel nif in networkInterfaceViewModelsList)
                    {
                        if (nif != null)
                        {
                            // GainsViewModel.SelectedGain looks up the entry with the same
                            // GainsChoice in that view model's own GainList, falling back to its
                            // first entry. PendingUpdate then shows that entry's name with " *"
                            // added, and marks only that entry as pending.
                            nif.GainsViewModel.SelectedGain = gain;
                            nif.GainsViewModel.PendingUpdate = true;

                            foreach (AtomsGroupViewModel gr in nif.ChildrenViewModel.GetList<AtomsGroupViewModel>())
                            {
                                if (gr != null)
                                {
                                    gr.GainsViewModel.SelectedGain = gain;
                                    gr.GainsViewModel.PendingUpdate = true;

                                    foreach (AtomViewModel atom in gr.ChildrenViewModel.GetList<AtomViewModel>())
                                    {
                                        if (atom != null)
                                        {
                                            atom.GainsViewModel.SelectedGain = gain;
                                            atom.GainsViewModel.PendingUpdate = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex) { LogManager.WriteAll("Exception when setting gain in NetworkInterfacesGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error); }
            }
            catch (Exception ex) { LogManager.WriteAll("Exception when setting gain in NetworkInterfacesGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error); }

            // Runs on every path that passed the first two checks and did not return early,
            // including after a logged exception, so the next gain request is accepted.
            DisableUpdateGain = false;
        }


        #endregion ICommand
    }
}
