/*
 * Represents a single atom file as a leaf tree item. The constructor copies the file's date, name
 * and size from the AtomFile model. On each timer tick, OnUpdateTimerChildren refreshes these
 * values and also computes a combined validity flag. Setting the size also recomputes its
 * formatted text. Selection and commands work as in the directory item, but they go through
 * AtomFile.Atom and pass the file itself to AtomsCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;



namespace Pritarix.Standard.Atoms.ViewModels
{
    public class AtomFileViewModel : AtomTreeViewItemViewModel
    {
        #region Properties
        private AtomFile _atomFile;

        public AtomFile AtomFile {
            get => _atomFile;
            set => SetProperty(ref _atomFile, value);
        }
        /// <summary>
        /// Each link up to the PC is null-propagated, so a file without a directory yields null at
        /// every level above it.
        /// </summary>
        public AtomDirectory AtomDirectory => (AtomFile?.AtomDirectory);
        public Atom Atom => (AtomDirectory?.Atom);
        public AtomsGroup AtomsGroup => (Atom?.AtomsGroup);
        public NetworkInterface NetworkInterface => (AtomsGroup?.NetworkInterface);
        public NetworkInterfacesGroup NetworkInterfacesGroup => (NetworkInterface?.NetworkInterfacesGroup);
        public PC PC => (NetworkInterfacesGroup?.PC);

        /// <summary>
        /// Always null, because both branches return null, so a file item exposes no typed
        /// children.
        /// </summary>
        public IEnumerable<AtomFileViewModel> ChildrenViewModel => (HasDummyChild) ? null : null;


        #region DataBinding

        private bool _showDownloadedFile;

        public bool ShowDownloadedFile {
            get => _showDownloadedFile;
            set => SetProperty(ref _showDownloadedFile, value);
        }

        private bool _showNotDownloadedFile;

        public bool ShowNotDownloadedFile {
            get => _showNotDownloadedFile;
            set => SetProperty(ref _showNotDownloadedFile, value);
        }

        private DateTime _fileUtcDateTime;

        public DateTime FileUtcDateTime {
            get => _fileUtcDateTime;
            private set => SetProperty(ref _fileUtcDateTime, value);
        }

        private DateTime _fileLocalDateTime;

        public DateTime FileLocalDateTime {
            get => _fileLocalDateTime;
            private set => SetProperty(ref _fileLocalDateTime, value);
        }

        private bool _displayFile;

        /// <summary>
        /// DisplayProperty
        /// </summary>
        public bool DisplayFile {
            get => _displayFile;
            set => SetProperty(ref _displayFile, value);
        }


        /// <summary>
        /// Starts as true, so a new item reads as valid until the first timer refresh computes the
        /// real value.
        /// </summary>
        private bool _isFileValid = true;

        public bool IsFileValid {
            get => _isFileValid;
            set => SetProperty(ref _isFileValid, value);
        }

        private string _displayName;

        /// <summary>
        /// It corresponds to the name of the file formatted
        /// </summary>
        public string DisplayName {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        private uint _fileSizeInBytes;
        /// <summary>
        /// NUmber of Bytes of the File
        /// </summary>
        public uint FileSizeInBytes {
            get => _fileSizeInBytes;
            // Every assignment, even of an unchanged value, also rebuilds FormattedTotalFilesSize.
            // The unit returned through the out parameter is discarded here.
            set {
                SetProperty(ref _fileSizeInBytes, value);
                FormattedTotalFilesSize = UnitFormat.FormatFilesSize(_fileSizeInBytes, out var unit);
            }
        }
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// atomFile must not be null, since its DateTime, DisplayName and FileSizeInBytes are read
        /// directly. Assigning FileSizeInBytes here also fills in the formatted size text.
        /// </summary>
        public AtomFileViewModel(AtomFile atomFile, AtomDirectoryViewModel parent, bool lazyLoadChildren = true)
            : base(atomFile, parent, lazyLoadChildren)
        {
            ItemName = nameof(AtomFileViewModel);
            AutoExpand = false;

            AtomFile = atomFile;
            // The file's DateTime is treated as UTC. If the conversion throws, the local time is
            // set equal to the UTC time.
            FileUtcDateTime = atomFile.DateTime;
            try {
                FileLocalDateTime = FileUtcDateTime.ToLocalTime();
            } catch (Exception) {
                FileLocalDateTime = FileUtcDateTime;
            }

            DisplayName = atomFile.DisplayName;
            FileSizeInBytes = atomFile.FileSizeInBytes;
        }
        #endregion

        /// <summary>
        /// Virtual factories, so a derived view model can replace either side view that is created
        /// on selection.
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
        /// Does nothing while _cleaning is set. It creates the side views on the first selection
        /// and afterwards reloads the existing ones for the file's atom.
        /// </summary>
        protected override void OnTreeViewItemSelected()
        {
            if (_cleaning) return;
            if (AllAtomsDescendantViewModel == null) {
                AllAtomsDescendantViewModel = CreateAllAtomsDescendantViewModel(AtomFile.Atom);
            } else {
                AllAtomsDescendantViewModel.LoadAtomViewModels(AtomFile.Atom);
            }
            if (AtomsCommonTimesViewModel == null) {
                AtomsCommonTimesViewModel = CreateAtomsCommonTimesViewModel(AtomFile.Atom);
            }
            else {
                AtomsCommonTimesViewModel.LoadCommonTimesViewModel(AtomFile.Atom);
            }
        }

        /// <summary>
        /// Nothing is refreshed when AtomFile is null. FileUtcDateTime is assigned before the local
        /// conversion, so the local value comes from the date just read.
        /// </summary>
        protected override void OnUpdateTimerChildren()
        {
            if (AtomFile == null) return;

            DisplayName = AtomFile.DisplayName;
            FileSizeInBytes = AtomFile.FileSizeInBytes;

            FileUtcDateTime = AtomFile.DateTime;

            // The item counts as valid only when all four model checks pass. For example, a valid
            // name with an invalid size gives false.
            IsFileValid = AtomFile.IsFileSizeValid && AtomFile.CanRetrieveFileData && AtomFile.IsFileValid &&
                          AtomFile.IsNameValid;

            try {
                FileLocalDateTime = FileUtcDateTime.ToLocalTime();
            } catch (Exception) {
                FileLocalDateTime = FileUtcDateTime;
            }
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to it fails to compile. Its mapping:
        /// a null AllFilesDownloaded gives a null FilesPartiallyDownloaded, and any other value
        /// gives false.
        /// </summary>
        [Obsolete("This method is obsolete. AllFilesDownloaded and FilesPartiallyDownloaded is now computed in Model whenever FileAlreadyDownloaded is changed for a file or for any other objects when TotalFilesDownloaded, TotalFiles, FilesListCommandCompleted is changed ", true)]
        protected override void UpdateDownloadStatus()
        {
            AllFilesDownloaded = AtomFile.FileAlreadyDownloaded;
            FilesPartiallyDownloaded = AllFilesDownloaded == null ? null : (bool?) false;
        }

        #endregion

        #region Commands

        protected override void ExecuteCancelCommand()
        {
            // Uses the null-safe Atom chain, so a file with no directory or no atom does nothing
            // here.
            Atom?.ScheduleCommand(false, false);
        }

        protected override async void ExecuteDownloadFiles()
        {
            // Unlike the cancel command, this command and the ones below dereference AtomFile
            // directly, so AtomFile must be set.
            await AtomsCommand.DownloadFileData(AtomFile.Atom, AtomFile, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        }

        protected override async void ExecuteDeleteFiles()
        {
            // The file delete request is sent only after CanDeleteWarning returns true.
            if (CanDeleteWarning()) {
                await AtomsCommand.DeleteFile(AtomFile.Atom, AtomFile, BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
            }
        }

        protected override async void ExecuteBeep()
        {
            await AtomsCommand.Beep(AtomFile.Atom, BaseAtomObject.SelectionType.None);
        }

        protected override async void ExecutePowerOff()
        {
            await AtomsCommand.PowerOff(AtomFile.Atom, BaseAtomObject.SelectionType.None);
        }

        protected override async void ExecuteResetWifi()
        {
            await AtomsCommand.ResetAtomWifi(AtomFile.Atom);
        }

        protected override async void ExecuteStopRecordingData()
        {
            await AtomsCommand.StopRecordingData(AtomFile.Atom, BaseAtomObject.SelectionType.None);
        }

        protected override async void ExecuteStartRecordingData()
        {
            await AtomsCommand.StartRecordingData(AtomFile.Atom, BaseAtomObject.SelectionType.None);
        }

        #endregion
    }
}
