/*
 * Models one PC node in the atom tree. It owns a network interfaces group and a USB interfaces
 * group and lists them in a component collection. Selection, lookup, command-scheduling and
 * network-speed calls are forwarded to the network group. Group settings and the three directory
 * paths are static, so every PC instance shares them, and the directory paths are read and written
 * under one static lock. The constructor must run after the owning PcGroup has its settings,
 * because it copies them into the static PcGroupSettings and then reads the mirror directory
 * through them. Methods taking a bool flag run this node's own operation first and, when the flag
 * is set, cascade the same operation to the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.Models
{
    public class PC : BaseAtomObject
    {
        private PcGroup _pcGroup;
        private ObservableRangeCollection<object> _pcComponentsCollection;
        /// <summary>
        /// One lock guards all three static directory paths, so a read or write of any path waits
        /// for a write to any other.
        /// </summary>
        private static readonly object _directoryLock = new object();
        private NetworkInterfacesGroup _networkInterfacesGroup;
        private UsbInterfacesGroup _usbInterfacesGroup;
        /// <summary>
        /// Static and shared by every PC; the constructor overwrites it with the saved setting each
        /// time a PC is built.
        /// </summary>
        private static string _mirrorRootDirectoryInPC;
        private static string _alternateRootDirectoryInPC;
        private static string _atomRealTimeDataDirectoryInPC;
        /// <summary>
        /// Raised with a null sender and the new path. It is static, so subscribers need no PC
        /// instance.
        /// </summary>
        public static event EventHandler<string> MirrorRootDirectoryChanged;

        public PC(PcGroup pcGroup) : base(pcGroup)
        {
            _pcGroup = pcGroup;
            // Overwrites settings shared by every PC, so the most recently constructed PC decides
            // what CommonPcSettings reads. It must come before the next line, which reads through
            // it.
            PcGroupSettings = PcGroup.PcGroupSettings;
            // Assigns the backing field rather than the property, so loading the saved path
            // neither raises MirrorRootDirectoryChanged nor writes the value back to settings.
            _mirrorRootDirectoryInPC = CommonPcSettings.MirrorRootDirectoryInPC;
            if (!string.IsNullOrEmpty(_mirrorRootDirectoryInPC))
                LogManager.WriteAll($"Root folder to save downloaded atom data files set to {_mirrorRootDirectoryInPC}");
            PcComponentsCollection = new ObservableRangeCollection<object>();
            _networkInterfacesGroup = new NetworkInterfacesGroup(this);
            UsbInterfacesGroup = new UsbInterfacesGroup(this);
            // The network group is added first, so it is entry 0 of the component collection and
            // the USB group is entry 1.
            PcComponentsCollection.Add(_networkInterfacesGroup);
            PcComponentsCollection.Add(UsbInterfacesGroup);
            // Started last, so the timer receives a PC whose interface groups already exist.
            AtomsCommand.StartNetworkSpeedTimer(this);
        }

        // Static
        // ----------------------------------------------------------------
        public static IPcGroupSettings PcGroupSettings { get; set; }

        /// <summary>
        /// Throws NullReferenceException while PcGroupSettings is still null, such as before any PC
        /// has been constructed.
        /// </summary>
        public static IPcSettings CommonPcSettings => PcGroupSettings.CommonPcSettings;

        // properties
        // ----------------------------------------------------------------
        public NetworkInterfacesGroup NetworkInterfacesGroup
        {
            get => _networkInterfacesGroup;
            private set => SetProperty(ref _networkInterfacesGroup, value);
        }

        public UsbInterfacesGroup UsbInterfacesGroup
        {
            get => _usbInterfacesGroup;
            private set => SetProperty(ref _usbInterfacesGroup, value);
        }

        public PcGroup PcGroup
        {
            get => _pcGroup;
            set => SetProperty(ref _pcGroup, value);
        }

        public static string MirrorRootDirectoryInPC
        {
            get
            {
                lock (_directoryLock)
                    return _mirrorRootDirectoryInPC;
            }
            set
            {
                lock (_directoryLock)
                {
                    // The event and the settings write happen only when SetStaticProperty returns
                    // true. Both run while the lock is held, and because C# locks are reentrant, a
                    // handler on the same thread can still read the getter.
                    if (SetStaticProperty(ref _mirrorRootDirectoryInPC, value))
                    {
                        MirrorRootDirectoryChanged?.Invoke(null, _mirrorRootDirectoryInPC);
                        CommonPcSettings.MirrorRootDirectoryInPC = value;
                    }
                }
            }
        }

        public ObservableRangeCollection<object> PcComponentsCollection
        {
            get => _pcComponentsCollection;
            set => _pcComponentsCollection = value;
        }

        public static string AlternateRootDirectoryInPC
        {
            get
            {
                lock (_directoryLock)
                    return _alternateRootDirectoryInPC;
            }
            set
            {
                lock (_directoryLock)
                    SetStaticProperty(ref _alternateRootDirectoryInPC, value);
            }
        }

        public static string AtomRealTimeDataDirectoryInPC
        {
            get
            {
                lock (_directoryLock)
                    return _atomRealTimeDataDirectoryInPC;
            }
            set
            {
                lock (_directoryLock)
                    SetStaticProperty(ref _atomRealTimeDataDirectoryInPC, value);
            }
        }
        
        /// <summary>
        /// Returns the first atoms group of the first network interface. Returns null when there is
        /// no interface or the interface has no groups.
        /// </summary>
        public AtomsGroup GetFirstAtomsGroup()
        {
            NetworkInterface networkInterface = GetFirstNetworkInterface();
            if (networkInterface != null && networkInterface.AtomsGroupsCollection.Count >= 1)
            {
                return (networkInterface.AtomsGroupsCollection[0]);
            }

            return (null);
        }

        public NetworkInterface GetFirstNetworkInterface()
        {
            ObservableRangeCollection<NetworkInterface> networkInterfacesCollection =
                NetworkInterfacesGroup?.NetworkInterfacesCollection;
            if (networkInterfacesCollection != null && networkInterfacesCollection.Count >= 1)
            {
                return (networkInterfacesCollection[0]);
            }

            return (null);
        }

        /// <summary>
        /// Applies the state to this node, then passes true downward so the whole subtree is
        /// updated. With no network group, only this node changes.
        /// </summary>
        public void ScheduleCommand(bool enable, bool setChildren)
        {
            ScheduleCommand(enable);
            if (setChildren)
                NetworkInterfacesGroup?.ScheduleCommand(enable, true);
        }

        public void EnableDiskCommand(bool enable, bool setChildren)
        {
            EnableDiskCommand(enable);
            if (setChildren)
                NetworkInterfacesGroup?.EnableDiskCommand(enable, true);
        }

        public void UpdateCommandSchedule()
        {
            // The children are refreshed first, so the flag copied next reflects their current
            // schedule. It becomes false when there is no network group.
            NetworkInterfacesGroup?.UpdateCommandSchedule();
            IsCommandScheduled = NetworkInterfacesGroup?.IsCommandScheduled ?? false;
        }

        public void UpdateActiveAtoms()
        {
            NetworkInterfacesGroup?.UpdateActiveAtoms();
            // This branch can only clear the flag. If the child reports false, the comparison
            // below yields false. If the child reports true, or there is no group (null == false
            // is false), the branch is skipped and the own flag stays unchanged.
            if (NetworkInterfacesGroup?.IsCommandInProgress == false)
            {
                IsCommandInProgress = NetworkInterfacesGroup?.IsCommandInProgress == true;
            }

            IsCommandScheduled = NetworkInterfacesGroup?.IsCommandScheduled == true;
            UpdateRealTimeNetworkSpeed();
            // Maximum speed and connected-atom count are copied only when the group exists;
            // otherwise they keep their previous values.
            if (NetworkInterfacesGroup != null)
            {
                MaxNetworkSpeedInBytesPerSecond = NetworkInterfacesGroup.MaxNetworkSpeedInBytesPerSecond;
                TotalConnectedAtoms = NetworkInterfacesGroup.TotalConnectedAtoms;
            }
        }

        public void RestartAverageNetworkSpeedMeasurement(bool restartChildren)
        {
            RestartAverageNetworkSpeedMeasurement();
            if (restartChildren)
                NetworkInterfacesGroup?.RestartAverageNetworkSpeedMeasurement(true);
        }

        public void ResetAverageNetworkSpeedMeasurement(bool resetChildren)
        {
            ResetAverageNetworkSpeedMeasurement();
            if (resetChildren)
                NetworkInterfacesGroup?.ResetAverageNetworkSpeedMeasurement(true);
        }

        public void UpdateAverageNetworkSpeed(bool updateChildren)
        {
            UpdateAverageNetworkSpeed();
            if (updateChildren)
                NetworkInterfacesGroup?.UpdateAverageNetworkSpeed(true);
        }

        public void RestartRealTimeNetworkSpeedMeasurement(bool restartChildren)
        {
            RestartRealTimeNetworkSpeedMeasurement();
            if (restartChildren)
                NetworkInterfacesGroup?.RestartRealTimeNetworkSpeedMeasurement(true);
        }

        public void ResetRealTimeNetworkSpeedMeasurement(bool resetChildren)
        {
            ResetRealTimeNetworkSpeedMeasurement();
            if (resetChildren)
                NetworkInterfacesGroup?.ResetRealTimeNetworkSpeedMeasurement(true);
        }


        public void UpdateRealTimeNetworkSpeed(bool updateChildren)
        {
            // The cascade calls the network group's parameterless overload.
            UpdateRealTimeNetworkSpeed();
            if (updateChildren)
                NetworkInterfacesGroup?.UpdateRealTimeNetworkSpeed();
        }

        /// <summary>
        /// Returns null, not an empty sequence, when there is no network group.
        /// GetAllDescendentAtoms below behaves the same way.
        /// </summary>
        public override IEnumerable<BaseAtomObject> GetChildrenCollection()
        {
            return NetworkInterfacesGroup?.NetworkInterfacesCollection;
        }

        public override IEnumerable<Atom> GetAllDescendentAtoms()
        {
            return NetworkInterfacesGroup?.GetAllDescendentAtoms();
        }

        public override bool IsAtomExist(Atom atomQuey)
        {
            // Returns false when there is no network group.
            return NetworkInterfacesGroup?.IsAtomExist(atomQuey) ?? false;
        }

        public override bool IsFilesListCompleted()
        {
            return NetworkInterfacesGroup?.IsFilesListCompleted() ?? false;
        }

        public override bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType)
        {
            // With no network group the result is null, which is the same value a mixed selection
            // produces.
            return NetworkInterfacesGroup?.Select(timePeriodCollection, selectionType);
        }

        public override bool? SelectAtom(TimePeriodCollection timePeriodCollection)
        {
            return NetworkInterfacesGroup?.SelectAtom(timePeriodCollection);
        }

        public override void UnselectAtom()
        {
            NetworkInterfacesGroup?.UnselectAtom();
        }

        public override void Unselect(SelectionType selectionType)
        {
            NetworkInterfacesGroup?.Unselect(selectionType);
        }
    }
}
