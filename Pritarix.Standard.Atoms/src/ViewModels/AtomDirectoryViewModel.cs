/*
 * Represents one atom directory as a tree item whose children are AtomFileViewModel entries. The
 * constructor copies the directory's start date and listens to its AtomFiles collection. On each
 * OnUpdateTimerChildren refresh, the name, dates, file count and command text are copied from the
 * model. Selecting the item creates or reloads the descendant and common-times views for the
 * directory's atom. Each command passes the atom and the directory to AtomsCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;


using Array = System.Array;



// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable LocalizableElement

namespace Pritarix.Standard.Atoms.ViewModels
{
    public class AtomDirectoryViewModel : AtomTreeViewItemViewModel
    {
        #region Properties

        private AtomDirectory _atomDirectory;

        public AtomDirectory AtomDirectory {
            get => _atomDirectory;
            set => SetProperty(ref _atomDirectory, value);
        }

        /// <summary>
        /// Each property walks one step up the model chain from the directory to the PC. A null
        /// link anywhere yields null instead of throwing.
        /// </summary>
        public Atom Atom => (AtomDirectory?.Atom);
        public AtomsGroup AtomsGroup => (Atom?.AtomsGroup);
        public NetworkInterface NetworkInterface => (AtomsGroup?.NetworkInterface);
        public NetworkInterfacesGroup NetworkInterfacesGroup => (NetworkInterface?.NetworkInterfacesGroup);
        public PC PC => (NetworkInterfacesGroup?.PC);

        /// <summary>
        /// Returns null while the lazy-loading placeholder child is present, so the placeholder is
        /// never cast. Otherwise every child is cast to AtomFileViewModel, which holds as long as
        /// the children come from CreateChildViewModel.
        /// </summary>
        public IEnumerable<AtomFileViewModel> ChildrenViewModel => (HasDummyChild) ? null : Children?.Cast<AtomFileViewModel>();


        #region DataBinding

        private string _displayName;

        /// <summary>
        /// It corresponds to the name of the directory formatted
        /// </summary>
        public string DisplayName {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        private DateTime _directoryUtcDateTime;


        public DateTime DirectoryUtcDateTime {
            get => _directoryUtcDateTime;
            private set => SetProperty(ref _directoryUtcDateTime, value);
        }

        private DateTime _directoryLocalDateTime;

        public DateTime DirectoryLocalDateTime {
            get => _directoryLocalDateTime;
            private set => SetProperty(ref _directoryLocalDateTime, value);
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// atomDirectory must not be null, because its StartDate and AtomFiles are read here. This
        /// class first sets DisplayName in OnUpdateTimerChildren, not in the constructor.
        /// </summary>
        public AtomDirectoryViewModel(AtomDirectory atomDirectory, AtomViewModel parent, bool lazyLoadChildren = true)
            : base(atomDirectory, parent, lazyLoadChildren)
        {
            ItemName = nameof(AtomDirectoryViewModel);
            AutoExpand = false;
            FilesListCommandDescription = "Get List of every Files from this Atom Directory";

            AtomDirectory = atomDirectory;

            DirectoryUtcDateTime = AtomDirectory.StartDate;
            try {
                // StartDate is treated as UTC. If the conversion throws, the local value falls
                // back to the UTC value, so both properties are always set.
                DirectoryLocalDateTime = DirectoryUtcDateTime.ToLocalTime();
            } catch (Exception) {
                DirectoryLocalDateTime = DirectoryUtcDateTime;
            }

            // Changes to the model's file collection after construction are routed to
            // OnAtomObjectsCollectionChanged.
            AtomDirectory.AtomFiles.CollectionChanged += OnAtomObjectsCollectionChanged;

        }
        #endregion
        /// <summary>
        /// Builds one child for each non-null file returned by GetList, going through
        /// CreateChildViewModel so the child type is decided in one place. It returns with no
        /// children when the directory or its file collection is null.
        /// </summary>
        protected override void LoadChildren()
        {
            if (AtomDirectory == null) return;
            if (AtomDirectory.AtomFiles == null) return;

            foreach (var atomFile in AtomDirectory.AtomFiles.GetList()) {
                if (atomFile == null) continue;
                var atomFileViewModel = CreateChildViewModel(atomFile);
                Children.Add(atomFileViewModel);
            }
        }

        /// <summary>
        /// Virtual, so a derived view model can supply its own AtomsCommonTimesViewModel when the
        /// item is selected.
        /// </summary>
        public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(Atom atom)
        {
          return new AtomsCommonTimesViewModel(atom);
        }

        public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(Atom atom)
        {
            return new AllAtomsDescendantViewModel(atom);
        }

        #region Private Methods

        /// <summary>
        /// Does nothing while _cleaning is set. The first selection creates both side views for the
        /// directory's atom. Later selections reload the existing instances with the atom, so the
        /// same objects are kept across selections.
        /// </summary>
        protected override void OnTreeViewItemSelected()
        {
            if (_cleaning) return;
            if (AllAtomsDescendantViewModel == null) {
                AllAtomsDescendantViewModel = CreateAllAtomsDescendantViewModel(AtomDirectory.Atom);
            } else {
                AllAtomsDescendantViewModel.LoadAtomViewModels(AtomDirectory.Atom);
            }
            if (AtomsCommonTimesViewModel == null) {
                AtomsCommonTimesViewModel = CreateAtomsCommonTimesViewModel(AtomDirectory.Atom);
            }
            else {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(AtomDirectory.Atom);
            }

        }

        /// <summary>
        /// Runs on the update timer, and all refresh work is skipped when AtomDirectory is null.
        /// For example, once FilesListCommandCompleted becomes true, the command text switches from
        /// "Download" to "Re-download" the file list.
        /// </summary>
        protected override void OnUpdateTimerChildren()
        {
            if (AtomDirectory != null) {
                DisplayName = AtomDirectory.DisplayName;

                DirectoryUtcDateTime = AtomDirectory.StartDate;
                try {
                    DirectoryLocalDateTime = DirectoryUtcDateTime.ToLocalTime();
                } catch (Exception) {
                    DirectoryLocalDateTime = DirectoryUtcDateTime;
                }

                if (AtomDirectory.AtomFiles != null) {
                    TotalFiles = AtomDirectory.AtomFiles.Count;
                }

                if (AtomDirectory?.FilesListCommandCompleted ?? false) {
                    FilesListCommandDescription = "Re-download the File List from this Atom Directory";
                }
                else {
                    FilesListCommandDescription = "Download the File List from this Atom Directory";
                }
            }

        }

        #endregion


        #region Commands

        protected override void ExecuteCancelCommand()
        {
            // Calls ScheduleCommand on the directory's atom with both flags false. Nothing happens
            // when Atom is null.
            Atom?.ScheduleCommand(false, false);
        }

        /// <summary>
        /// The test forceFilesList == true turns a null argument into false, so only an explicit
        /// true forces the file list request.
        /// </summary>
        protected override async void ExecuteFilesList(bool? forceFilesList = false)
        {
            await AtomsCommand.FilesList(Atom, AtomDirectory, BaseAtomObject.SelectionType.None, forceFilesList == true);
        }

        protected override async void ExecuteDownloadFiles()
        {
            // The selection flags are combined with |, so InvalidDirectories and InvalidFiles are
            // passed together in one value.
            await AtomsCommand.DownloadFilesData(Atom, AtomDirectory, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        }
        protected override async void ExecuteDeleteDirectories()
        {
            // The delete request is sent only when CanDeleteWarning returns true.
            if (CanDeleteWarning()) {
                await AtomsCommand.DeleteDirectory(Atom, AtomDirectory, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }
        protected override async void ExecuteBeep()
        {
            await AtomsCommand.Beep(Atom, BaseAtomObject.SelectionType.None);
        }
        protected override async void ExecutePowerOff()
        {
            await AtomsCommand.PowerOff(Atom, BaseAtomObject.SelectionType.None);
        }
        protected override async void ExecuteResetWifi()
        {
            await AtomsCommand.ResetAtomWifi(Atom);
        }
        protected override async void ExecuteStopRecordingData()
        {
            await AtomsCommand.StopRecordingData(Atom, BaseAtomObject.SelectionType.None);
        }
        protected override async void ExecuteStartRecordingData()
        {
            await AtomsCommand.StartRecordingData(Atom, BaseAtomObject.SelectionType.None);
        }
        #endregion

        #region Region
        /// <summary>
        /// Create a new child <see cref="TreeViewItemViewModel"/> using
        /// information in <paramref name="atomObject"/>
        /// </summary>
        /// <param name="atomObject">The <see cref="BaseAtomObject"/> that contains
        /// information of the new child</param>
        /// <returns>New child view model</returns>
        public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
        {
            // Only AtomFile instances give a usable child. The `as` cast turns any other object
            // into null, and the AtomFileViewModel constructor reads DateTime from that argument.
            return new AtomFileViewModel(atomObject as AtomFile, this);
        }
        #endregion


    }
}
