/*
 * Shows a PC as a root tree node whose children are its network-interface group and USB-interface
 * group view models, built from the PC's PcComponentsCollection. Any component of another type is
 * skipped. The constructor also caches both groups from the PC's own properties, and the timer
 * hook uses them to refresh the interface counts. Selection feeds only the network-interfaces
 * group to the descendant-atoms and common-times panels. Every device command is forwarded to
 * AtomsCommand with the whole PC as target.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.MVVM;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.Atoms.ViewModels
{
    #region PCViewModel
    public class PCViewModel : AtomTreeViewItemViewModel
    {
        private PC _pc;
        private NetworkInterfacesGroup _networkInterfacesGroup;
        private UsbInterfacesGroup _usbInterfacesGroup;
        public PC Pc
        {
            get { return _pc; }
            set
            {
                SetProperty(ref _pc, value);
            }
        }
        public NetworkInterfacesGroup NetworkInterfacesGroup
        {
            get { return _networkInterfacesGroup; }
            set
            {
                SetProperty(ref _networkInterfacesGroup, value);
            }
        }

        public UsbInterfacesGroup UsbInterfacesGroup
        {
            get { return _usbInterfacesGroup; }
            set
            {
                SetProperty(ref _usbInterfacesGroup, value);
            }
        }

        /// <summary>
        /// The parent argument is not passed on; the base receives null, so this node has no
        /// parent. pc must not be null, because its group properties are read right away. The
        /// cached groups come from the PC's properties, separately from the children built from
        /// PcComponentsCollection.
        /// </summary>
        public PCViewModel(PC pc, AtomsBaseViewModel parent, bool lazyLoadChildren = false)
            : base(pc, null,
                  lazyLoadChildren)
        {
            ItemName = "PCViewModel";
            Pc = pc;
            NetworkInterfacesGroup = pc.NetworkInterfacesGroup;
            UsbInterfacesGroup = pc.UsbInterfacesGroup;
            if (!lazyLoadChildren)
            {
                LoadChildren();
                IsExpanded = true;
            }
        }

        /// <summary>
        /// OfType keeps only network-interface group children, so USB group nodes are left out of
        /// the result. The try block only covers building the query: OfType is deferred, so an
        /// exception thrown while enumerating surfaces in the caller rather than being logged here.
        /// </summary>
        public IEnumerable<NetworkInterfacesGroupViewModel> ChildrenViewModel
        {
            get
            {
                if (HasDummyChild)
                    return null;
                try
                {
                    var childrenCollection = Children;

                    return childrenCollection?.OfType<NetworkInterfacesGroupViewModel>();
                }
                catch (Exception ex)
                {
                    LogManager.WriteAll(ex.Message, ex.StackTrace);
                }
                return null;
            }
        }

        private int _totalNetworkInterfaces;
        public int TotalNetworkInterfaces
        {
            get => _totalNetworkInterfaces;
            set => SetProperty(ref _totalNetworkInterfaces, value);
        }

        private int _totalUSBInterfaces;
        public int TotalUSBInterfaces
        {
            get => _totalUSBInterfaces;
            set => SetProperty(ref _totalUSBInterfaces, value);
        }

        /// <summary>
        /// Components are handled in collection order, and each one that matches neither group type
        /// is ignored. A null Pc or null collection leaves Children unchanged.
        /// </summary>
        protected override void LoadChildren()
        {
            if (Pc == null)
                return;

            if (Pc.PcComponentsCollection == null)
                return;

            foreach (var item in Pc.PcComponentsCollection.GetList())
            {
                if (item is NetworkInterfacesGroup)
                {
                    var treeViewItem = CreateChildNetworkInterfacesGroupViewModel(item as NetworkInterfacesGroup);
                    Children.Add(treeViewItem);
                }
                else if (item is UsbInterfacesGroup)
                {
                    var treeViewItem = CreateChildUsbInterfacesGroupViewModel(item as UsbInterfacesGroup);
                    Children.Add(treeViewItem);
                }
            }

        }

        public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(
            NetworkInterfacesGroup networkInterfacesGroup)
        {
            AtomsCommonTimesViewModel viewModel =
                new AtomsCommonTimesViewModel(networkInterfacesGroup);
            return viewModel;
        }

        public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(
            NetworkInterfacesGroup networkInterfacesGroup)
        {
            AllAtomsDescendantViewModel viewModel =
                new AllAtomsDescendantViewModel(networkInterfacesGroup);
            return viewModel;
        }

        /// <summary>
        /// Does nothing while _cleaning is set. The first selection creates both panels from the
        /// network-interfaces group, and later selections reload those same instances. The USB
        /// group is never passed to these panels.
        /// </summary>
        protected override void OnTreeViewItemSelected()
        {
            if (_cleaning) return;
            if (AllAtomsDescendantViewModel == null)
            {
                AllAtomsDescendantViewModel =
                    CreateAllAtomsDescendantViewModel(NetworkInterfacesGroup);
            }
            else
            {
                AllAtomsDescendantViewModel.LoadAtomViewModels(NetworkInterfacesGroup);
            }

            if (AtomsCommonTimesViewModel == null)
            {
                AtomsCommonTimesViewModel =
                    CreateAtomsCommonTimesViewModel(NetworkInterfacesGroup);
            }
            else
            {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(NetworkInterfacesGroup);
            }
        }

        /// <summary>
        /// Each count is updated only when its group and that group's collection are non-null.
        /// Otherwise the count keeps its previous value, which starts at 0.
        /// </summary>
        protected override void OnUpdateTimerChildren()
        {
            base.OnUpdateTimerChildren();
            if (NetworkInterfacesGroup != null)
            {
                if (NetworkInterfacesGroup.NetworkInterfacesCollection != null)
                {
                    TotalNetworkInterfaces = NetworkInterfacesGroup.NetworkInterfacesCollection.Count;
                }
            }

            if (UsbInterfacesGroup != null)
            {
                if (UsbInterfacesGroup.UsbInterfacesCollection != null)
                {
                    TotalUSBInterfaces = UsbInterfacesGroup.UsbInterfacesCollection.Count;
                }
            }

        }

        /// <summary>
        /// Virtual factory used by LoadChildren. The as-cast yields null for an object of another
        /// type instead of throwing.
        /// </summary>
        public virtual TreeViewItemViewModel CreateChildNetworkInterfacesGroupViewModel(BaseAtomObject atomObject)
        {
            //https://stackoverflow.com/questions/16489949/how-to-implement-polymorphic-constructor
            return new NetworkInterfacesGroupViewModel(
                atomObject as NetworkInterfacesGroup, this);
        }

        public virtual TreeViewItemViewModel CreateChildUsbInterfacesGroupViewModel(BaseAtomObject atomObject)
        {
            //https://stackoverflow.com/questions/16489949/how-to-implement-polymorphic-constructor
            return new UsbInterfacesGroupViewModel(
                atomObject as UsbInterfacesGroup, this);
        }

        /// <summary>
        /// The null-conditional makes this a no-op when Pc is null.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            Pc?.ScheduleCommand(false, true);
        }

        /// <summary>
        /// Being async void, exceptions from the awaited call do not reach the invoking command. A
        /// null forceFilesList counts as false.
        /// </summary>
        protected override async void ExecuteFilesList(bool? forceFilesList)
        {
            await AtomsCommand.FilesList(Pc, BaseAtomObject.SelectionType.None, forceFilesList == true);
        }

        protected override async void ExecuteDirectoriesList(bool? forceDirectoriesList)
        {
            await AtomsCommand.DirectoriesList(Pc, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        }

        protected override async void ExecuteDownloadFiles()
        {
            // Invalid files and invalid directories are both selected for the download.
            await AtomsCommand.DownloadFilesData(Pc, BaseAtomObject.SelectionType.InvalidFiles | BaseAtomObject.SelectionType.InvalidDirectories);
        }

        /// <summary>
        /// Nothing is sent unless CanDeleteWarning returns true.
        /// </summary>
        protected override async void ExecuteDeleteDirectories()
        {
            if (CanDeleteWarning())
            {
                await AtomsCommand.DeleteDirectories(Pc, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }

        protected override async void ExecuteBeep()
        {
            await AtomsCommand.Beep(Pc);
        }

        protected override async void ExecutePowerOff()
        {
            await AtomsCommand.PowerOff(Pc);
        }

        protected override async void ExecuteResetWifi()
        {
            await AtomsCommand.ResetAtomWifi(Pc);
        }

        /// <summary>
        /// Same confirmation gate as ExecuteDeleteDirectories before formatting every atom under
        /// the PC.
        /// </summary>
        protected override async void ExecuteQuickFormat()
        {
            if (CanDeleteWarning())
            {
                await AtomsCommand.QuickFormat(Pc);
            }
        }

        protected override async void ExecuteStopRecordingData()
        {
            await AtomsCommand.StopRecordingData(Pc);
        }

        protected override async void ExecuteStartRecordingData()
        {
            await AtomsCommand.StartRecordingData(Pc);
        }

        protected override void FreeManagedResources()
        {
            base.FreeManagedResources();
        }
    }
    #endregion
}
