/*
 * Roots the atom tree. It holds the settings and a collection of PC children, filled with exactly
 * one PC at construction, and has no parent of its own. Queries such as atom lookup and file-list
 * completion fan out across the PCs. Selection methods ask each PC to select or unselect, then
 * roll the children's file counts and sizes up into this node's totals. Selection state has three
 * values: true for all, false for none and null for a mix. The lookup and selection loops pass
 * over null entries.
 */
using System.Collections.Generic;
using System.Linq;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.Models
{
    public class PcGroup : BaseAtomObject
    {
        private ObservableRangeCollection<PC> _pcCollection;

        public PcGroup(IPcGroupSettings settings) : base(null)
        {
            // Passing null to the base makes this node the root. Settings are assigned before the
            // PC is created because the PC constructor reads them from this group.
            PcGroupSettings = settings;
            _pcCollection = new ObservableRangeCollection<PC>();
            PC pc = new PC(this);
            PcCollection.Add(pc);
        }

        // Temp - Only 1 object 
        // ----------------------------------------------------------------
        public ObservableRangeCollection<PC> PcCollection
        {
            get => _pcCollection;
            private set => SetProperty(ref _pcCollection, value);
        }

        public IPcGroupSettings PcGroupSettings { get; set; }

        // public methods
        // ----------------------------------------------------------------
        public PC GetFirstPC()
        {
            if (PcCollection != null && PcCollection.Count >= 1)
            {
                return (PcCollection[0]);
            }

            return (null);
        }

        public override IEnumerable<BaseAtomObject> GetChildrenCollection()
        {
            return PcCollection;
        }

        /// <summary>
        /// A deferred iterator: atoms are produced one at a time, in PC order, only as the caller
        /// enumerates.
        /// </summary>
        public override IEnumerable<Atom> GetAllDescendentAtoms()
        {
            foreach (PC pc in PcCollection.GetList())
            {
                foreach (Atom atom in pc.GetAllDescendentAtoms().GetList())
                {
                    yield return atom;
                }
            }
        }

        public override bool IsAtomExist(Atom atomQuey)
        {
            foreach (PC pc in PcCollection.GetList())
            {
                // Stops at the first PC that reports the atom. A null entry counts as not found.
                if (pc?.IsAtomExist(atomQuey) ?? false)
                    return true;
            }

            return (false);
        }

        public override bool IsFilesListCompleted()
        {
            int itemCount = 0;
            // A group with no PCs counts as complete.
            if (PcCollection.Count <= 0) return (true);

            foreach (PC pc in PcCollection.GetList())
            {
                // The lifted ! keeps null for a null PC, and ?? false turns that into "not
                // incomplete", so null entries never fail the check. Any PC returning false ends
                // the loop with false.
                if (!pc?.IsFilesListCompleted() ?? false)
                    return (false);
                itemCount++;
            }

            return (itemCount > 0);
        }

        public override bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType)
        {
            // A bit test, so Download may be combined with other selection flags.
            bool download = ((selectionType & SelectionType.Download) == SelectionType.Download);

            // With no PCs, the totals are cleared and false is returned. The downloaded and
            // not-downloaded counters are cleared only in download mode.
            if (PcCollection.Count <= 0)
            {
                Selected = false;
                SelectedFilesCount = decimal.Zero;
                SelectedFilesSizeInBytes = decimal.Zero;
                if (download)
                {
                    SelectedFilesDownloadedCount = decimal.Zero;
                    SelectedFilesDownloadedSizeInBytes = decimal.Zero;
                    SelectedFilesNotDownloadedCount = decimal.Zero;
                    SelectedFilesNotDownloadedSizeInBytes = decimal.Zero;
                }

                return false;
            }

            decimal selectedFilesSubCount = 0;
            decimal selectedFilesSubSizeInBytes = 0;
            decimal selectedFilesDownloadSubCount = 0;
            decimal selectedFilesDownloadSubSizeInBytes = 0;
            decimal selectedFilesNotDownloadSubCount = 0;
            decimal selectedFilesNotDownloadSubSizeInBytes = 0;
            foreach (PC pc in PcCollection.GetList())
            {
                if (pc != null)
                {
                    // The PC's return value is ignored; its totals are read from its properties
                    // after the call.
                    pc.Select(timePeriodCollection, selectionType);
                    selectedFilesSubCount += pc.SelectedFilesCount;
                    selectedFilesSubSizeInBytes += pc.SelectedFilesSizeInBytes;
                    if (download)
                    {
                        selectedFilesDownloadSubCount += pc.SelectedFilesDownloadedCount;
                        selectedFilesDownloadSubSizeInBytes += pc.SelectedFilesDownloadedSizeInBytes;
                        selectedFilesNotDownloadSubCount += pc.SelectedFilesNotDownloadedCount;
                        selectedFilesNotDownloadSubSizeInBytes += pc.SelectedFilesNotDownloadedSizeInBytes;
                    }
                }
            }

            SelectedFilesCount = selectedFilesSubCount;
            SelectedFilesSizeInBytes = selectedFilesSubSizeInBytes;
            // Outside download mode, the downloaded counters keep whatever values they already
            // held.
            if (download)
            {
                SelectedFilesDownloadedCount = selectedFilesDownloadSubCount;
                SelectedFilesDownloadedSizeInBytes = selectedFilesDownloadSubSizeInBytes;
                SelectedFilesNotDownloadedCount = selectedFilesNotDownloadSubCount;
                SelectedFilesNotDownloadedSizeInBytes = selectedFilesNotDownloadSubSizeInBytes;
                // For example, with 10 selected files: 10 downloaded gives false, 10 not
                // downloaded gives true, and 4 downloaded with 6 not gives null.
                if (selectedFilesSubCount == decimal.Zero || selectedFilesDownloadSubCount == selectedFilesSubCount)
                {
                    Selected = false;
                }
                else if (selectedFilesNotDownloadSubCount == selectedFilesSubCount)
                {
                    Selected = true;
                }
                else
                {
                    Selected = null;
                }
            }
            else
            {
                // For example, with TotalFiles at 20: 20 selected gives true, 5 gives null and 0
                // gives false.
                if (TotalFiles == selectedFilesSubCount)
                {
                    Selected = true;
                }
                else if (selectedFilesSubCount > decimal.Zero)
                {
                    Selected = null;
                }
                else
                {
                    Selected = false;
                }
            }

            return Selected;
        }

        public override bool? SelectAtom(TimePeriodCollection timePeriodCollection)
        {
            if (PcCollection.Count <= 0)
            {
                Selected = false;
                return (false);
            }

            bool isNull = false;
            decimal subSelectedCount = 0;
            foreach (PC pc in PcCollection.GetList())
            {
                if (pc != null)
                {
                    bool? subSelected = pc.SelectAtom(timePeriodCollection);
                    if (subSelected == true)
                        subSelectedCount++;
                    else if (subSelected == null) isNull = true;
                }
            }

            // The count of true results is compared with the full Count, so a null entry, which
            // adds nothing, keeps the result from being true. With two PCs, true plus null gives
            // null, and true plus false gives false.
            if (subSelectedCount == PcCollection.Count)
                Selected = true;
            else if (isNull)
                Selected = null;
            else
                Selected = false;

            return Selected;
        }

        public override void UnselectAtom()
        {
            // Only false short-circuits; a true or mixed (null) state still walks the children.
            if (Selected == false)
                return;
            foreach (PC pc in PcCollection.GetList())
            {
                if (pc != null)
                {
                    pc.UnselectAtom();
                }
            }

            Selected = false;
        }

        public override void Unselect(SelectionType selectionType)
        {
            // Work is skipped only when the group is already unselected and IsSelectionCountClear
            // reports true for this selection type.
            if (Selected == false && IsSelectionCountClear(selectionType))
                return;
            foreach (PC pc in PcCollection.GetList())
            {
                if (pc != null)
                {
                    pc.Unselect(selectionType);
                }
            }

            // Download counters are cleared only when the Download flag is set. The general counts
            // and Selected are always reset.
            if ((selectionType & SelectionType.Download) == SelectionType.Download)
            {
                SelectedFilesDownloadedCount = decimal.Zero;
                SelectedFilesDownloadedSizeInBytes = decimal.Zero;
                SelectedFilesNotDownloadedSizeInBytes = decimal.Zero;
                SelectedFilesNotDownloadedCount = decimal.Zero;
            }

            SelectedFilesCount = decimal.Zero;
            SelectedFilesSizeInBytes = decimal.Zero;
            Selected = false;
        }
    }
}
