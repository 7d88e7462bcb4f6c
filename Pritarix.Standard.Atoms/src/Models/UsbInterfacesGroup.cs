/*
 * Groups a PC's USB interfaces as one node of the atom tree and rolls the children's state up to
 * itself. Each tree operation walks UsbInterfacesCollection through GetList(), skips null entries,
 * hands the call to each UsbInterface, then works out this node's Selected tri-state and file
 * counters from what the children report. Children must therefore be selected before the group
 * reads their counters. An empty collection short-circuits to not selected, or to complete. The
 * collection is created in the constructor and recreated by the getter if set to null, so callers
 * never receive null.
 */
using System.Collections.Generic;

using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;

using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.Models {
    /// <summary>
    /// Also named UsbDongles.
    /// There is one object created even if there is no Usb interface detected.
    /// </summary>
    public class UsbInterfacesGroup : BaseAtomObject {
        #region vars

        private readonly PC _pc;

        /// <summary>
        /// Backing store for the child interfaces; the setter assigns it through SetProperty
        /// instead of writing it directly.
        /// </summary>
        private ObservableRangeCollection<UsbInterface> _usbInterfacesCollection;


        #endregion vars

        public UsbInterfacesGroup(PC pc)
            : base(pc) {
            _pc = pc;
            _usbInterfacesCollection = new ObservableRangeCollection<UsbInterface>();
        }

        #region properties

        public ObservableRangeCollection<UsbInterface> UsbInterfacesCollection {
            get {
                // Recovers from a null assigned through the setter, so every method below can
                // enumerate the collection without its own null check.
                if (_usbInterfacesCollection == null) {
                    _usbInterfacesCollection = new ObservableRangeCollection<UsbInterface>();
                }
                return _usbInterfacesCollection;
            }
            set => SetProperty(ref _usbInterfacesCollection, value);
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Returns the live collection reference, so callers see later additions and removals.
        /// </summary>
        public override IEnumerable<BaseAtomObject> GetChildrenCollection() => UsbInterfacesCollection;

        /// <summary>
        /// Iterate throught the collection and do on each collection item.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<Atom> GetAllDescendentAtoms() {
            // Iterator method: nothing is enumerated until the caller iterates, and atoms come out
            // interface by interface in collection order.
            foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                foreach (var atom in usbInterface.GetAllDescendentAtoms().GetList()) {
                    yield return atom;
                }
            }
        }

        public override bool IsAtomExist(Atom atomQuey) {
            // Stops at the first interface that reports the atom; an empty collection returns
            // false.
            foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                if (usbInterface != null && usbInterface != null && usbInterface.IsAtomExist(atomQuey)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When all Atom are completed the return is true.
        /// </summary>
        /// <returns>Return true when all Atom are completed</returns>
        public override bool IsFilesListCompleted() {
            // Counts complete, non-null interfaces so that a collection holding only nulls can be
            // told apart from one that is fully complete.
            var completedCount = 0;
            // An empty group counts as complete, so a PC without USB interfaces never holds back a
            // completion check.
            if (UsbInterfacesCollection.Count <= 0) {
                return true;
            }
            else {
                foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                    if (usbInterface != null) {
                        if (!usbInterface.IsFilesListCompleted()) {
                            return false;
                        }
                        completedCount++;
                    }
                }
                // Reached only when no interface was incomplete; if every entry was null the count
                // stays 0, so a collection holding one null entry returns false.
                return completedCount > 0;
            }
        }

        public override bool IsObjectExistInParentCollection() => true;

        public override bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType) {
            // Download mode also tracks downloaded and not-downloaded counters, and it decides
            // Selected by a different rule below.
            var isDownload = (selectionType & SelectionType.Download) == SelectionType.Download;
            //
            if (UsbInterfacesCollection.Count <= 0) {
                // Empty group: clear the counters, touching the download counters only in download
                // mode, the same set the aggregate path writes.
                Selected = false;
                SelectedFilesCount = 0;
                SelectedFilesSizeInBytes = 0;
                if (isDownload) {
                    SelectedFilesDownloadedCount = 0;
                    SelectedFilesDownloadedSizeInBytes = 0;
                    SelectedFilesNotDownloadedCount = 0;
                    SelectedFilesNotDownloadedSizeInBytes = 0;
                }
                return false;
            }
            //
            decimal selectedFilesCountInDataCollection = 0;
            decimal selectedFilesSizeInDataCollection = 0;
            decimal selectedFilesDownloadedCountInDataCollection = 0;
            decimal selectedFilesDownloadedSizeInDataCollection = 0;
            decimal selectedFilesNotDownloadedCountInDataCollection = 0;
            decimal selectedFilesNotDownloadedSizeInDataCollection = 0;
            //
            foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                if (usbInterface != null) {
                    // Each child is selected first so that its counters are current when they are
                    // summed on the following lines.
                    usbInterface.Select(timePeriodCollection, selectionType);
                    selectedFilesCountInDataCollection += usbInterface.SelectedFilesCount;
                    selectedFilesSizeInDataCollection += usbInterface.SelectedFilesSizeInBytes;
                    if (isDownload) {
                        selectedFilesDownloadedCountInDataCollection += usbInterface.SelectedFilesDownloadedCount;
                        selectedFilesDownloadedSizeInDataCollection += usbInterface.SelectedFilesDownloadedSizeInBytes;
                        selectedFilesNotDownloadedCountInDataCollection += usbInterface.SelectedFilesNotDownloadedCount;
                        selectedFilesNotDownloadedSizeInDataCollection += usbInterface.SelectedFilesNotDownloadedSizeInBytes;
                    }
                }
            }
            //
            SelectedFilesCount = selectedFilesCountInDataCollection;
            SelectedFilesSizeInBytes = selectedFilesSizeInDataCollection;
            if (isDownload) {
                SelectedFilesDownloadedCount = selectedFilesDownloadedCountInDataCollection;
                SelectedFilesDownloadedSizeInBytes = selectedFilesDownloadedSizeInDataCollection;
                SelectedFilesNotDownloadedCount = selectedFilesNotDownloadedCountInDataCollection;
                SelectedFilesNotDownloadedSizeInBytes = selectedFilesNotDownloadedSizeInDataCollection;
                // In download mode Selected means files still to download: false when nothing is
                // selected or all selected files are downloaded, true when none are, null for a
                // mix; e.g. 10 selected, 4 downloaded, 6 not downloaded gives null.
                if (selectedFilesCountInDataCollection == 0 || selectedFilesDownloadedCountInDataCollection == selectedFilesCountInDataCollection) {
                    Selected = false;
                }
                else if (selectedFilesNotDownloadedCountInDataCollection == selectedFilesCountInDataCollection) {
                    Selected = true;
                }
                else {
                    Selected = null;
                }
            }
            else if (TotalFiles == selectedFilesCountInDataCollection) {
                // Outside download mode the sum is compared with TotalFiles: all files gives true,
                // some gives null, none gives false; e.g. 3 of 5 gives null.
                Selected = true;
            }
            else if (selectedFilesCountInDataCollection > 0) {
                Selected = null;
            }
            else {
                Selected = false;
            }
            //
            return Selected;
        }

        /// <summary>
        /// If new state is different from the actual state the selection state will attain the new state.
        /// </summary>
        /// <returns></returns>
        public override bool? SelectAtom(TimePeriodCollection timePeriodCollection) {
            if (UsbInterfacesCollection.Count <= 0) {
                Selected = false;
                return false;
            }
            else {
                decimal selectedCount = 0;
                bool? newState;
                // Set when any child answers null, which makes this node null unless every entry
                // answered true.
                var newStatePotentialyIndeterminated = false;
                //
                foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                    if (usbInterface != null) {
                        newState = usbInterface.SelectAtom(timePeriodCollection);
                        if (newState == true) {
                            selectedCount++;
                        }
                        else if (newState == null) {
                            newStatePotentialyIndeterminated = true;
                        }
                    }
                }
                //
                if (selectedCount == UsbInterfacesCollection.Count) {
                    // Count includes null entries, so any null entry prevents true; e.g. three
                    // interfaces answering true, true, false give null.
                    Selected = true;
                }
                else if (newStatePotentialyIndeterminated || selectedCount > 0) {
                    Selected = null;
                }
                else {
                    Selected = false;
                }
                return Selected;
            }
        }

        public override void UnselectAtom() {
            // A null (partial) state is not false, so it falls through and clears the children.
            if (Selected == false) {  // work also when the value is call bool?
                return;
            }
            else {
                foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                    if (usbInterface != null) {
                        usbInterface.UnselectAtom();
                    }
                }
                Selected = false;
            }
        }

        public override void Unselect(SelectionType selectionType) {
            // Returns early only when the flag is false and the counters for this selection type
            // are already clear; a false flag with stale counters still clears them.
            if (Selected == false && IsSelectionCountClear(selectionType)) {  // work also when the value is call bool?
                return;
            }
            else {
                // Children are cleared first and then this node's own counters, in the same order
                // Select uses to rebuild them.
                foreach (var usbInterface in UsbInterfacesCollection.GetList()) {
                    if (usbInterface != null) {
                        usbInterface.Unselect(selectionType);
                    }
                }
                // Download counters are zeroed only when the type includes Download, so a plain
                // unselect leaves them as they are.
                if ((selectionType & SelectionType.Download) == SelectionType.Download) {
                    SelectedFilesDownloadedCount = 0;
                    SelectedFilesDownloadedSizeInBytes = 0;
                    SelectedFilesNotDownloadedSizeInBytes = 0;
                    SelectedFilesNotDownloadedCount = 0;
                }
                SelectedFilesCount = 0;
                SelectedFilesSizeInBytes = 0;
                Selected = false;
            }
        }

        #endregion methods
    }
}
