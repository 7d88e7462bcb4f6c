/*
 * Models one directory of an Atom. The directory's byte name is read as an eight-character
 * yyMMddHH timestamp, which gives it a one-hour StartDate–EndDate range and a set of validity
 * flags. Each file added or removed updates the directory's own counters and the same counters on
 * every non-null level of the chain Atom, AtomsGroup, NetworkInterface, NetworkInterfacesGroup and
 * PC. The directory range is then recomputed from the valid file times, and the Atom is asked to
 * recompute its own. Selection walks the files against a set of time periods, sums their selected
 * counts and yields true, false or null for partial.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Helpers;
using Itenso.TimePeriod;

#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 1573
#pragma warning disable 1571

namespace Pritarix.Standard.Atoms.Models
{
    /// <summary>
    /// Counters (TotalFiles, sizes, download and selection counts), Selected, StartDate/EndDate and
    /// TimeRange come from BaseAtomObject. Each directory counts itself as one atom and one
    /// directory.
    /// </summary>
    public class AtomDirectory : BaseAtomObject
    {
        #region  Static and Constants Members

        /// <summary>
        /// Inclusive year bounds, checked only when the name is parsed. A parsed year outside them
        /// marks the date questionable but leaves the name and directory valid. Because they are
        /// static and writable, a change applies to every directory parsed afterwards and does not
        /// re-check directories already built.
        /// </summary>
        public static int OldestValidYear  = 2015;
        public static int NewestValidYear  = 2065;
        #endregion

        #region Private Members
        private Atom _atom;

        /// <summary>
        /// All three start true and are cleared by SetNameStartEndDateUsingDirectoryOriginalName.
        /// In this class only IsDateTimeValid is set back to true, by the file-based correction in
        /// UpdateStartEndDateUsingValidFilesTime.
        /// </summary>
        private bool _isDirectoryValid               = true;
        private bool _isNameValid                    = true;
        private bool _isDateTimeValid                = true;
        private bool? _isBogusNameHasValidAlternateName;
        private bool? _isInvalidDateTimeHasValidAlternateDateTime;

        /// <summary>
        /// _canRetrieveFilesList is cleared when the name cannot be parsed as a date. FileListError
        /// is reset to false by the bulk removals that dispose files.
        /// </summary>
        private bool _canRetrieveFilesList = true;
        private bool _isDirectoryContentValid = true;
        private bool _fileListError;

        private ObservableRangeCollection<AtomFile> _atomFiles;

        /// <summary>
        /// The raw bytes are kept so the name can be parsed again once no files remain.
        /// _originalNameAsString stays empty when the bytes are missing or fail to convert.
        /// _saveName always receives a yyMMddHH-shaped value, either the name itself or a formatted
        /// time.
        /// </summary>
        private byte[] _originalName;
        private string _saveName;
        private string _originalNameAsString;
        #endregion

        #region Constructors
        public AtomDirectory(byte[] originalName) : base(null)
		{
            TotalAtoms = 1;
			// A directory starts with its directory-list flag completed, while its file-list flag
			// is cleared by the bulk removal methods.
			_directoriesListCommandCompleted = true;
            TotalDirectories = 1;
            // The name is parsed before the empty AtomFiles collection is created inside
            // Invoker.Invoke. With no parent Atom, log messages written while parsing show an
            // empty serial number. Every ancestor property also resolves to null, so file adds and
            // removes change only this object's counters.
            SetNameStartEndDateUsingDirectoryOriginalName(originalName);
            
            Invoker.Invoke(() => { AtomFiles = new ObservableRangeCollection<AtomFile>(); });
        }

        public AtomDirectory(Atom atom, byte[] originalName) : base(atom)
        {
            TotalAtoms = 1;
			_directoriesListCommandCompleted = true;
			// _atom is assigned before the name is parsed, so parse failures are logged with the
			// Atom's serial number and the ancestor properties resolve through it.
			_atom = atom;
            TotalDirectories = 1;
            SetNameStartEndDateUsingDirectoryOriginalName(originalName);
            
            Invoker.Invoke(() => { AtomFiles = new ObservableRangeCollection<AtomFile>(); });
        }
        #endregion
        #region Public Helpers Properties
        public Atom            Atom               { get => _atom;       set => SetProperty(ref _atom,       value); }

        /// <summary>
        /// Each ancestor is reached through the one below it with null propagation, so a missing
        /// link makes every level above it null. The counter and selection updates in this class
        /// therefore test each level separately.
        /// </summary>
        public AtomsGroup      AtomsGroup         => Atom?.AtomsGroup;
        public NetworkInterface       NetworkInterface   => AtomsGroup?.NetworkInterface;
        public NetworkInterfacesGroup NetworkInterfacesGroup => NetworkInterface?.NetworkInterfacesGroup;
        public PC PC => NetworkInterfacesGroup?.PC;

        public ObservableRangeCollection<AtomFile> AtomFiles   { get => _atomFiles; set => SetProperty(ref _atomFiles, value); }

        /// <summary>
        /// Position of this directory in its Atom's AtomDirectories. It needs Atom to be set and
        /// searches the list on every read.
        /// </summary>
        public int             Index              => Atom.AtomDirectories.IndexOf(this);

        /// <summary>
        /// These are the first and last entries in collection order, not by time. Both are
        /// null-propagated when AtomFiles is null.
        /// </summary>
        public AtomFile            FirstFile          => AtomFiles?.FirstElement();
        public AtomFile            LastFile           => AtomFiles?.LastElement();

        /// <summary>
        /// These flag and name properties write their fields directly rather than through
        /// SetProperty, so assigning them raises no change notification from this class.
        /// </summary>
        public bool   IsDirectoryValid {get => _isDirectoryValid; set => _isDirectoryValid = value;}
        public bool? IsBogusNameHasValidAlternateName { get => _isBogusNameHasValidAlternateName; set => _isBogusNameHasValidAlternateName = value; }
        public bool IsNameValid {get => _isNameValid; set => _isNameValid = value;}
        public bool IsDateTimeValid {get => _isDateTimeValid; set => _isDateTimeValid = value;}
        public bool? IsInvalidDateTimeHasValidAlternateDateTime { get => _isInvalidDateTimeHasValidAlternateDateTime; set => _isInvalidDateTimeHasValidAlternateDateTime = value; }
        public bool CanRetrieveFilesList {get => _canRetrieveFilesList; set => _canRetrieveFilesList = value;}
        public bool IsDirectoryContentValid {get => _isDirectoryContentValid; set => _isDirectoryContentValid = value;}
        public byte[] OriginalName { get => _originalName; set => _originalName = value; }
        public string OriginalNameAsString { get => _originalNameAsString; set => _originalNameAsString = value; }
        public string DirectoryNameForCommand => OriginalNameAsString.Length > 0 ? OriginalNameAsString : "";
        
        public string SaveName
        {
            get => _saveName;
            set
            {
                // The loop runs only when SetProperty reports an actual change. Assigning the same
                // name again therefore leaves the files' download statistics untouched. Null
                // entries in the collection are skipped.
                if (SetProperty(ref _saveName, value))
                {
                    foreach (var file in AtomFiles.GetList())
                    {
                        file?.InitDownloadStatistics();
                    }
                }
            }
        }

        public bool FileListError { get => _fileListError; set => _fileListError = value; }

        #endregion

        #region From UIObject
        /// <summary>
        /// Command state and the connected-atom count come from the parent Atom. Without one, the
        /// directory reports no scheduled command, disabled disk commands and zero connected atoms.
        /// </summary>
        public override bool IsCommandScheduled => Atom?.IsCommandScheduled ?? false;
        public override bool IsDiskCommandEnabled => Atom?.IsDiskCommandEnabled ?? false;
        public override int TotalConnectedAtoms => Atom != null ? Atom.TotalConnectedAtoms : 0;
        #endregion

        #region From AtomUIObject

        #region Counts

        /// <summary>
        /// Remove all files and don't update Total files count.
        /// </summary>
        public void RemoveAllFilesFromParent()
        {
            // Unlike RemoveAllFiles, nothing is subtracted from Atom or any higher level.
            // ResetDataDownloadFailure(true) stops after the local flag, so ancestor totals and
            // failure counts are left as they are. This body runs directly rather than through
            // Invoker.
            IsDirectoryContentValid = true;

            ResetDataDownloadFailure(true);

            TotalFilesDownloaded           = 0;
            TotalFilesDownloadedErrors     = 0;
            TotalFilesNotDownloaded        = 0;
            TotalBytesNotDownloaded        = 0;

            TotalFilesSizeInBytes          = 0;
            TotalBytesDownloaded           = 0;
            TotalValidFiles                = 0;
            TotalValidFilesSizeInBytes     = 0;
            TotalFiles                     = 0;
            
            // The files are disposed before the collection is cleared, so the removed entries must
            // not be used after this call. FilesListCommandCompleted is then cleared, so the
            // directory no longer reports a completed file list.
            if (AtomFiles == null) AtomFiles = new ObservableRangeCollection<AtomFile>();
            else
            {
                AtomFiles.DisposeElements();
                AtomFiles?.Clear();
            }

            FilesListCommandCompleted       = false;
            FileListError                   = false;
        }
        /// <summary>
        /// Remove all files and update Total Files count.
        /// </summary>
        public void RemoveAllFiles()
        {
            // Runs entirely inside Invoker.Invoke. The order matters: ancestors are reduced by
            // this directory's current totals before those totals are zeroed, because zeroing
            // first would subtract nothing.
            Invoker.Invoke(() =>
            {
                IsDirectoryContentValid = true;

                ResetDataDownloadFailure();

                // hadFiles is captured before the collection is cleared. The date range is then
                // recomputed only when something was actually removed; an already empty directory
                // keeps its range and leaves its ancestors untouched.
                var hadFiles = AtomFiles != null && AtomFiles.Count > 0;
                if (AtomFiles != null && AtomFiles.Count > 0)
                {
                    if (Atom != null)
                    {
                        // Ancestor file counts drop by the number of entries in the collection,
                        // while every other figure drops by this directory's own totals. Example:
                        // 5 files, 3 of them valid and totalling 300 bytes, lower Atom.TotalFiles
                        // by 5, Atom.TotalValidFiles by 3 and Atom.TotalValidFilesSizeInBytes by
                        // 300. The same subtraction repeats for each non-null level up to PC.
                        Atom.TotalFiles                -= AtomFiles.Count;
                        Atom.TotalValidFiles           -= TotalValidFiles;

                        Atom.TotalFilesSizeInBytes     -= TotalFilesSizeInBytes;
                        Atom.TotalValidFilesSizeInBytes-= TotalValidFilesSizeInBytes;

                        Atom.TotalBytesDownloaded      -= TotalBytesDownloaded;
                        Atom.TotalFilesDownloaded      -= TotalFilesDownloaded;
                        Atom.TotalFilesDownloadedErrors-= TotalFilesDownloadedErrors;
                        Atom.TotalFilesNotDownloaded   -= TotalFilesNotDownloaded;
                        Atom.TotalBytesNotDownloaded   -= TotalBytesNotDownloaded;
                    }
                    if (AtomsGroup != null)
                    {
                        AtomsGroup.TotalFiles                   -= AtomFiles.Count;
                        AtomsGroup.TotalValidFiles              -= TotalValidFiles;

                        AtomsGroup.TotalFilesSizeInBytes        -= TotalFilesSizeInBytes;
                        AtomsGroup.TotalValidFilesSizeInBytes   -= TotalValidFilesSizeInBytes;

                        AtomsGroup.TotalBytesDownloaded         -= TotalBytesDownloaded;
                        AtomsGroup.TotalFilesDownloaded         -= TotalFilesDownloaded;
                        AtomsGroup.TotalFilesDownloadedErrors   -= TotalFilesDownloadedErrors;
                        AtomsGroup.TotalFilesNotDownloaded      -= TotalFilesNotDownloaded;
                        AtomsGroup.TotalBytesNotDownloaded      -= TotalBytesNotDownloaded;
                    }
                    if (NetworkInterface != null)
                    {
                        NetworkInterface.TotalFiles                   -= AtomFiles.Count;
                        NetworkInterface.TotalValidFiles              -= TotalValidFiles;

                        NetworkInterface.TotalFilesSizeInBytes        -= TotalFilesSizeInBytes;
                        NetworkInterface.TotalValidFilesSizeInBytes   -= TotalValidFilesSizeInBytes;

                        NetworkInterface.TotalBytesDownloaded         -= TotalBytesDownloaded;
                        NetworkInterface.TotalFilesDownloaded         -= TotalFilesDownloaded;
                        NetworkInterface.TotalFilesDownloadedErrors   -= TotalFilesDownloadedErrors;
                        NetworkInterface.TotalFilesNotDownloaded      -= TotalFilesNotDownloaded;
                        NetworkInterface.TotalBytesNotDownloaded      -= TotalBytesNotDownloaded;
                    }
                    if (NetworkInterfacesGroup != null)
                    {
                        NetworkInterfacesGroup.TotalFiles            -= AtomFiles.Count;
                        NetworkInterfacesGroup.TotalValidFiles       -= TotalValidFiles;

                        NetworkInterfacesGroup.TotalFilesSizeInBytes -= TotalFilesSizeInBytes;
                        NetworkInterfacesGroup.TotalValidFilesSizeInBytes -= TotalValidFilesSizeInBytes;

                        NetworkInterfacesGroup.TotalBytesDownloaded -= TotalBytesDownloaded;
                        NetworkInterfacesGroup.TotalFilesDownloaded -= TotalFilesDownloaded;
                        NetworkInterfacesGroup.TotalFilesDownloadedErrors -= TotalFilesDownloadedErrors;
                        NetworkInterfacesGroup.TotalFilesNotDownloaded -= TotalFilesNotDownloaded;
                        NetworkInterfacesGroup.TotalBytesNotDownloaded -= TotalBytesNotDownloaded;
                    }
                    if (PC != null)
                    {
                        PC.TotalFiles                -= AtomFiles.Count;
                        PC.TotalValidFiles           -= TotalValidFiles;

                        PC.TotalFilesSizeInBytes     -= TotalFilesSizeInBytes;
                        PC.TotalValidFilesSizeInBytes-= TotalValidFilesSizeInBytes;

                        PC.TotalBytesDownloaded      -= TotalBytesDownloaded;
                        PC.TotalFilesDownloaded      -= TotalFilesDownloaded;
                        PC.TotalFilesDownloadedErrors-= TotalFilesDownloadedErrors;
                        PC.TotalFilesNotDownloaded   -= TotalFilesNotDownloaded;
                        PC.TotalBytesNotDownloaded   -= TotalBytesNotDownloaded;
                    }
                }

                TotalFilesDownloaded           = 0;
                TotalFilesDownloadedErrors     = 0;
                TotalFilesNotDownloaded        = 0;
                TotalBytesNotDownloaded        = 0;

                TotalFilesSizeInBytes          = 0;
                TotalBytesDownloaded           = 0;
                TotalValidFiles                = 0;
                TotalValidFilesSizeInBytes     = 0;
                TotalFiles                     = 0;

                // Unlike RemoveAllFilesFromParent and RemoveFilesOld, the files are cleared
                // without DisposeElements. FilesListCommandCompleted and FileListError also keep
                // their values.
                if (AtomFiles == null) AtomFiles = new ObservableRangeCollection<AtomFile>();
                else {AtomFiles.Clear();}

                // With no files left, UpdateStartEndDateUsingValidFilesTime re-parses
                // OriginalName, which restores the name-based range, and then asks the Atom to
                // recompute its own range.
                if (hadFiles) UpdateStartEndDateUsingValidFilesTime();
            });
        }
        /// <summary>
        /// Clears this directory's failure state. Unless alreadyResetByParent is true, it then
        /// rebuilds the failure counters level by level from Atom up to NetworkInterfacesGroup; PC
        /// is not touched. The levels must go bottom-up, because each one sums the counters of the
        /// level just below, which must already reflect the cleared directory.
        /// </summary>
        public void ResetDataDownloadFailure(bool alreadyResetByParent = false)
        {
            TotalFilesWithDataDownloadFailure = 0;
            IsDataDownloadFailure = false;

            if (alreadyResetByParent) return;

            if (Atom != null)
            {
                // Each level follows the same steps. It counts the children still flagged and
                // clears the level if there are none. If the level is still flagged, it re-sums
                // the file and lower-level counts from its children, and it clears the level if
                // the file sum is zero. Example: an Atom holding this directory and one other
                // directory with 3 failed files ends with 1 directory and 3 files in failure and
                // stays flagged.
                Atom.TotalDirectoriesWithDataDownloadFailure = Atom.AtomDirectories.CountElements(f => f.IsDataDownloadFailure);

                if (Atom.TotalDirectoriesWithDataDownloadFailure <= 0)
                {
                    Atom.IsDataDownloadFailure = false;
                    Atom.TotalDirectoriesWithDataDownloadFailure = 0;
                    Atom.TotalFilesWithDataDownloadFailure = 0;
                }
                
                // The re-sum runs only while the level's flag is still set. A level whose flag was
                // already false keeps the file count it had, even if some children are flagged.
                if (Atom.IsDataDownloadFailure)
                {
                    int countFiles = 0;
                    foreach (var dir in Atom.AtomDirectories.GetList())
                    {
                        if (dir != null)
                        {
                            countFiles += dir.TotalFilesWithDataDownloadFailure;
                        }
                    }
                    Atom.TotalFilesWithDataDownloadFailure = countFiles;
                }

                // A level whose flagged children report zero failed files in total is cleared as
                // well, so a flag with no failed files behind it does not survive.
                if (Atom.TotalFilesWithDataDownloadFailure <= 0)
                {
                    Atom.IsDataDownloadFailure = false;
                    Atom.TotalDirectoriesWithDataDownloadFailure = 0;
                    Atom.TotalFilesWithDataDownloadFailure = 0;
                }
            }

            if(AtomsGroup != null)
            {
                // The group counts its Atoms by their flags, which the Atom block above has just
                // updated. It then sums both the file and directory failure counts from those
                // Atoms.
                AtomsGroup.TotalAtomsWithDataDownloadFailure = AtomsGroup.AtomsCollection.CountElements(f => f.IsDataDownloadFailure);

                if(AtomsGroup.TotalAtomsWithDataDownloadFailure <= 0)
                {
                    AtomsGroup.IsDataDownloadFailure = false;
                    AtomsGroup.TotalAtomsWithDataDownloadFailure = 0;
                    AtomsGroup.TotalDirectoriesWithDataDownloadFailure = 0;
                    AtomsGroup.TotalFilesWithDataDownloadFailure = 0;
                }

                if (AtomsGroup.IsDataDownloadFailure)
                {
                    int countFiles = 0;
                    int totalDirs = 0;
                    foreach (var atom in AtomsGroup.AtomsCollection.GetList())
                    {
                        if (atom != null)
                        {
                            countFiles += atom.TotalFilesWithDataDownloadFailure;
                            totalDirs += atom.TotalDirectoriesWithDataDownloadFailure;
                        }
                    }
                    AtomsGroup.TotalFilesWithDataDownloadFailure = countFiles;
                    AtomsGroup.TotalDirectoriesWithDataDownloadFailure = totalDirs;
                }

                if (AtomsGroup.TotalFilesWithDataDownloadFailure <= 0)
                {
                    AtomsGroup.IsDataDownloadFailure = false;
                    AtomsGroup.TotalFilesWithDataDownloadFailure = 0;
                    AtomsGroup.TotalDirectoriesWithDataDownloadFailure = 0;
                    AtomsGroup.TotalAtomsWithDataDownloadFailure = 0;
                }
            }

            if (NetworkInterface != null)
            {
                // Same pattern one level up: groups are counted by flag, and atom, directory and
                // file failure counts are summed from each group.
                NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = NetworkInterface.AtomsGroupsCollection.CountElements(f => f.IsDataDownloadFailure);

                if (NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure <= 0)
                {
                    NetworkInterface.IsDataDownloadFailure = false;
                    NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = 0;
                    NetworkInterface.TotalAtomsWithDataDownloadFailure = 0;
                    NetworkInterface.TotalDirectoriesWithDataDownloadFailure = 0;
                    NetworkInterface.TotalFilesWithDataDownloadFailure = 0;
                }

                if (NetworkInterface.IsDataDownloadFailure)
                {
                    int countFiles = 0;
                    int countDirs = 0;
                    int countAtoms = 0;
                    foreach (var group in NetworkInterface.AtomsGroupsCollection.GetList())
                    {
                        if (group != null)
                        {
                            countFiles += group.TotalFilesWithDataDownloadFailure;
                            countDirs += group.TotalDirectoriesWithDataDownloadFailure;
                            countAtoms += group.TotalAtomsWithDataDownloadFailure;
                        }
                    }
                    NetworkInterface.TotalAtomsWithDataDownloadFailure = countAtoms;
                    NetworkInterface.TotalDirectoriesWithDataDownloadFailure = countDirs;
                    NetworkInterface.TotalFilesWithDataDownloadFailure = countFiles;
                }

                if (NetworkInterface.TotalFilesWithDataDownloadFailure <= 0)
                {
                    NetworkInterface.IsDataDownloadFailure = false;
                    NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = 0;
                    NetworkInterface.TotalAtomsWithDataDownloadFailure = 0;
                    NetworkInterface.TotalDirectoriesWithDataDownloadFailure = 0;
                    NetworkInterface.TotalFilesWithDataDownloadFailure = 0;
                }
            }

            if (NetworkInterfacesGroup != null)
            {
                // The highest level handled here. Network interfaces are counted by flag, and all
                // four lower failure counts are summed from each interface.
                NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = NetworkInterfacesGroup.NetworkInterfacesCollection.CountElements(f => f.IsDataDownloadFailure);

                if (NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure <= 0)
                {
                    NetworkInterfacesGroup.IsDataDownloadFailure = false;
                    NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = 0;
                }

                if (NetworkInterfacesGroup.IsDataDownloadFailure)
                {
                    int countFiles = 0;
                    int countDirs = 0;
                    int countAtoms = 0;
                    int countAtomsGroups = 0;
                    foreach (var pc in NetworkInterfacesGroup.NetworkInterfacesCollection.GetList())
                    {
                        if (pc != null)
                        {
                            countFiles += pc.TotalFilesWithDataDownloadFailure;
                            countDirs += pc.TotalDirectoriesWithDataDownloadFailure;
                            countAtoms += pc.TotalAtomsWithDataDownloadFailure;
                            countAtomsGroups += pc.TotalAtomsGroupsWithDataDownloadFailure;
                        }
                    }

                    NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = countFiles;
                    NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = countDirs;
                    NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = countAtoms;
                    NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = countAtomsGroups;
                }

                if (NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure <= 0)
                {
                    NetworkInterfacesGroup.IsDataDownloadFailure = false;
                    NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = 0;
                }
            }
        }

        /// <summary>
        /// Marked [Obsolete]. With removeFromTotalFiles true, it subtracts from the ancestors like
        /// RemoveAllFiles and also disposes the files and resets the list state. With false,
        /// ancestor totals and this directory's own counters stay unchanged, but the files are
        /// still disposed and cleared. In neither case is the date range recomputed.
        /// </summary>
        [Obsolete]
        public void RemoveFilesOld(bool removeFromTotalFiles = true)
        {
            Invoker.Invoke(() =>
            {
                IsDirectoryContentValid = true;

                ResetDataDownloadFailure();

                if (removeFromTotalFiles)
                {
                    if(Atom != null)
                    {
                        Atom.TotalFiles                -= AtomFiles.Count;
                        Atom.TotalValidFiles           -= TotalValidFiles;

                        Atom.TotalFilesSizeInBytes     -= TotalFilesSizeInBytes;
                        Atom.TotalValidFilesSizeInBytes-= TotalValidFilesSizeInBytes;

                        Atom.TotalBytesDownloaded      -= TotalBytesDownloaded;
                        Atom.TotalFilesDownloaded      -= TotalFilesDownloaded;
                        Atom.TotalFilesDownloadedErrors-= TotalFilesDownloadedErrors;
                        Atom.TotalFilesNotDownloaded   -= TotalFilesNotDownloaded;
                        Atom.TotalBytesNotDownloaded   -= TotalBytesNotDownloaded;
                    }
                    if (AtomsGroup != null)
                    {
                        AtomsGroup.TotalFiles                   -= AtomFiles.Count;
                        AtomsGroup.TotalValidFiles              -= TotalValidFiles;

                        AtomsGroup.TotalFilesSizeInBytes        -= TotalFilesSizeInBytes;
                        AtomsGroup.TotalValidFilesSizeInBytes   -= TotalValidFilesSizeInBytes;

                        AtomsGroup.TotalBytesDownloaded         -= TotalBytesDownloaded;
                        AtomsGroup.TotalFilesDownloaded         -= TotalFilesDownloaded;
                        AtomsGroup.TotalFilesDownloadedErrors   -= TotalFilesDownloadedErrors;
                        AtomsGroup.TotalFilesNotDownloaded      -= TotalFilesNotDownloaded;
                        AtomsGroup.TotalBytesNotDownloaded      -= TotalBytesNotDownloaded;
                    }
                    if (NetworkInterface != null)
                    {
                        NetworkInterface.TotalFiles                   -= AtomFiles.Count;
                        NetworkInterface.TotalValidFiles              -= TotalValidFiles;

                        NetworkInterface.TotalFilesSizeInBytes        -= TotalFilesSizeInBytes;
                        NetworkInterface.TotalValidFilesSizeInBytes   -= TotalValidFilesSizeInBytes;

                        NetworkInterface.TotalBytesDownloaded         -= TotalBytesDownloaded;
                        NetworkInterface.TotalFilesDownloaded         -= TotalFilesDownloaded;
                        NetworkInterface.TotalFilesDownloadedErrors   -= TotalFilesDownloadedErrors;
                        NetworkInterface.TotalFilesNotDownloaded      -= TotalFilesNotDownloaded;
                        NetworkInterface.TotalBytesNotDownloaded      -= TotalBytesNotDownloaded;
                    }
                    if (NetworkInterfacesGroup != null)
                    {
                        NetworkInterfacesGroup.TotalFiles            -= AtomFiles.Count;
                        NetworkInterfacesGroup.TotalValidFiles       -= TotalValidFiles;

                        NetworkInterfacesGroup.TotalFilesSizeInBytes -= TotalFilesSizeInBytes;
                        NetworkInterfacesGroup.TotalValidFilesSizeInBytes -= TotalValidFilesSizeInBytes;

                        NetworkInterfacesGroup.TotalBytesDownloaded -= TotalBytesDownloaded;
                        NetworkInterfacesGroup.TotalFilesDownloaded -= TotalFilesDownloaded;
                        NetworkInterfacesGroup.TotalFilesDownloadedErrors -= TotalFilesDownloadedErrors;
                        NetworkInterfacesGroup.TotalFilesNotDownloaded -= TotalFilesNotDownloaded;
                        NetworkInterfacesGroup.TotalBytesNotDownloaded -= TotalBytesNotDownloaded;
                    }
                    if (PC != null)
                    {
                        PC.TotalFiles                -= AtomFiles.Count;
                        PC.TotalValidFiles           -= TotalValidFiles;

                        PC.TotalFilesSizeInBytes     -= TotalFilesSizeInBytes;
                        PC.TotalValidFilesSizeInBytes-= TotalValidFilesSizeInBytes;

                        PC.TotalBytesDownloaded      -= TotalBytesDownloaded;
                        PC.TotalFilesDownloaded      -= TotalFilesDownloaded;
                        PC.TotalFilesDownloadedErrors-= TotalFilesDownloadedErrors;
                        PC.TotalFilesNotDownloaded   -= TotalFilesNotDownloaded;
                        PC.TotalBytesNotDownloaded   -= TotalBytesNotDownloaded;
                    }


                    // Own counters are zeroed only inside the removeFromTotalFiles branch, after
                    // the ancestors have been reduced by them.
                    TotalFilesDownloaded           = 0;
                    TotalFilesDownloadedErrors     = 0;
                    TotalFilesNotDownloaded        = 0;
                    TotalBytesNotDownloaded        = 0;

                    TotalFilesSizeInBytes          = 0;
                    TotalBytesDownloaded           = 0;
                    TotalValidFiles                = 0;
                    TotalValidFilesSizeInBytes     = 0;
                    TotalFiles                     = 0;

                    
                }

                if (AtomFiles == null) AtomFiles = new ObservableRangeCollection<AtomFile>();
                else
                {
                    AtomFiles.DisposeElements();
                    AtomFiles?.Clear();
                }

                FilesListCommandCompleted       = false;
                FileListError                   = false;
            });
        }

        #endregion
        /// <summary>
        /// Stores the raw bytes and derives OriginalNameAsString, DisplayName, SaveName, StartDate,
        /// EndDate and the validity flags from them. Only an eight-character string is tried as
        /// yyMMddHH in the invariant culture. Missing bytes, a conversion exception or any other
        /// length skip parsing and take the invalid branch. Example: "23051714" gives StartDate
        /// 2023-05-17 14:00 and EndDate 15:00.
        /// </summary>
        public void SetNameStartEndDateUsingDirectoryOriginalName(byte[] originalName)
        {
            bool canDoDateTime = false;
            OriginalName = originalName;

            string originalNameAsString;
            string msg;
            
            if (originalName == null || originalName.Length == 0)
            {
                // The local string holds display text for the failure case, while the
                // OriginalNameAsString property is left empty. DirectoryNameForCommand therefore
                // returns an empty string for such a directory.
                originalNameAsString = "Directory Name Not Valid";
                OriginalNameAsString = "";
                msg = $"Directory name in Atom {Atom?.SerialNumber} Directory {originalName} is not valid";
                LogManager.WriteAll(msg);
            }
            else
            {
                try
                {
                    originalNameAsString = originalName.BytesToString() ?? "";
                    OriginalNameAsString = originalNameAsString;
                    // Length is checked before any parsing. A string of another length leaves
                    // canDoDateTime false even if part of it looks like a date; for example,
                    // "2305171400" is never parsed.
                    if (originalNameAsString.Length == 8)
                    {
                        canDoDateTime = true;
                    }
                }
                catch (Exception e)
                {
                    originalNameAsString = "Directory Name Not Valid";
                    OriginalNameAsString = "";
                    msg = $"Exception when converting directory name to string in Atom {Atom?.SerialNumber} Directory {originalName}: {e.Message}";
                    LogManager.WriteAll(msg, e.StackTrace);
                }
            }

            // TryParseExact needs the whole string to match yyMMddHH. So "2305AB14" fails and
            // lands in the else branch with the "Date Time Not Valid" display name. A successful
            // parse gives a one-hour range starting at the parsed hour.
            if (canDoDateTime && DateTime.TryParseExact(originalNameAsString, "yyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var directoryDate))
            {
                DisplayName                        = originalNameAsString;
                SaveName                           = originalNameAsString;
                StartDate                          = directoryDate;
                EndDate                            = StartDate + new TimeSpan(1, 0, 0);

                // A year outside the static bounds only clears the date flag and prefixes the
                // display name. The name stays valid, CanRetrieveFilesList stays true and SaveName
                // keeps the raw name. Example: "12031510" parses to year 2012, which is below
                // 2015, so it is flagged as questionable.
                if (StartDate.Year < OldestValidYear || StartDate.Year > NewestValidYear)
                {
                    _isDateTimeValid   = false;
                    DisplayName = "Directory Name Date Time Questionable: " + originalNameAsString;
                }
            }
            else
            {
                // An unparseable name marks the directory fully invalid and blocks file-list
                // retrieval. The range becomes a 1 ms slot at the current UTC time. SaveName is
                // formatted from that time in yyMMddHH, so it never holds the unparsed name.
                IsNameValid               = false;
                IsDirectoryValid           = false;
                IsDateTimeValid            = false;
                CanRetrieveFilesList      = false;
                StartDate                 = DateTime.UtcNow;
                EndDate                   = StartDate + new TimeSpan(0, 0, 0, 0, 1);
                // canDoDateTime separates two cases. An eight-character name that failed to parse
                // gets an explanatory prefix. Names of other lengths are shown as they are, and
                // missing or unconvertible bytes show "Directory Name Not Valid".
                if (canDoDateTime)
                {
                    DisplayName = "Directory Name Date Time Not Valid: " + originalNameAsString;
                }
                else
                {
                    DisplayName = originalNameAsString;
                }
                SaveName = StartDate.ToString("yyMMddHH");
            }
            
        }

        /// <summary>
        /// Marked [Obsolete]. It takes StartDate from the first file and EndDate from the last (or
        /// first) file in collection order, ignores date validity and never calls up to the Atom. A
        /// null AtomFiles makes the lifted comparison false, so the early return is not taken.
        /// </summary>
        [Obsolete]
        public void UpdateStartEndDateUsingFilesTime()
        {
            if (AtomFiles?.Count <= 0) return;
            if (FirstFile != null)
            {
                StartDate = FirstFile.StartDate;
            }
            if (LastFile != null)
            {
                EndDate = LastFile.EndDate;
            }
            else if (FirstFile != null)
            {
                EndDate = FirstFile.EndDate;
            }
        }

        /// <summary>
        /// Recomputes StartDate and EndDate from the files whose times are valid, then asks the
        /// Atom to recompute its range from its directories. Any exception is logged rather than
        /// thrown. With no files, the name is re-parsed, which restores either the one-hour name
        /// range or the invalid-name defaults.
        /// </summary>
        public void UpdateStartEndDateUsingValidFilesTime()
        {
            try
            {
                if (AtomFiles?.Count > 0)
                {
                    var firstFile = AtomFiles?.FirstElement();
                    // A null first entry counts as no usable file. The name-based range is
                    // restored and the Atom updated before returning, so the Atom call at the end
                    // is not repeated.
                    if (firstFile is null)
                    {
                        SetNameStartEndDateUsingDirectoryOriginalName(OriginalName);
                        Atom.UpdateStartEndDateUsingValidDirectoriesTime();
                        return;
                    }
                    // When the first file's time is invalid, the range changes only if the
                    // directory's own date is also invalid. A valid name-based range is kept as it
                    // is.
                    if (!firstFile.IsDateTimeValid)
                    {
                        if (!IsDateTimeValid)
                        {
                            // Correction from files: the first valid file gives StartDate, and the
                            // last valid file gives EndDate, falling back to the first valid
                            // file's EndDate. When no file is valid, nothing changes.
                            firstFile = AtomFiles?.FirstElement(x => x.IsDateTimeValid);
                            if (firstFile != null)
                            {
                                var date = (AtomFiles?.LastElement(x => x.IsDateTimeValid))?.EndDate ?? firstFile.EndDate;
                                // The assignment order depends on where the new start falls
                                // relative to the current EndDate. This way, for a file range that
                                // ends after it starts, StartDate is never later than EndDate
                                // between the two assignments. Example: for a current 1 ms range
                                // at today's time and valid files from yesterday 09:00–10:00,
                                // 09:00 is before the current end, so StartDate is set first.
                                if (firstFile.StartDate <= EndDate)
                                {
                                    StartDate = firstFile.StartDate;
                                    EndDate = date;
                                }
                                else
                                {
                                    EndDate = date;
                                    StartDate = firstFile.StartDate;
                                }
                                // After a correction, SaveName and the display name come from the
                                // file-based start; StartDate 2023-05-17 14:05 gives SaveName
                                // "23051714". The date is marked valid, so later calls take the
                                // intersection path below using the corrected range.
                                SaveName = StartDate.ToString("yyMMddHH");
                                DisplayName = $"Corrected Name= {SaveName} (Old Name={OriginalNameAsString})";
                                IsDateTimeValid = true;
                            }
                        }
                    }
                    else
                    {
                        // When both the first file and the directory date are valid, the range
                        // only moves to files that overlap it. The first file must intersect the
                        // current TimeRange for anything to change. The last file must be valid
                        // and intersect it to move EndDate.
                        if (IsDateTimeValid)
                        {
                            var collection = new TimePeriodCollection();
                            collection?.Add(TimeRange);
                            // Example: a directory at 14:00–15:00 whose first file is 14:05–14:10
                            // and last file 14:50–14:58 ends as 14:05–14:58. A first file at 16:00
                            // leaves the range unchanged, and a last file with an invalid time
                            // leaves EndDate at 15:00.
                            if (collection?.HasIntersectionPeriods(firstFile.TimeRange) ?? true)
                            {
                                StartDate = firstFile.StartDate;
                                var lastFile = AtomFiles?.LastElement();
                                if (lastFile != null)
                                {
                                    if (lastFile.IsDateTimeValid)
                                    {
                                        if (collection?.HasIntersectionPeriods(lastFile.TimeRange) ?? true)
                                        {
                                            EndDate = lastFile.EndDate;
                                        }
                                    }
                                }
                                else
                                {
                                    // A null last entry makes EndDate fall back to the first
                                    // file's end.
                                    EndDate = firstFile.EndDate;
                                }
                            }
                        }
                        else
                        {
                            // Directory date invalid but first file valid: the same correction as
                            // above, starting from the first file itself.
                            var date = (AtomFiles?.LastElement(x => x.IsDateTimeValid))?.EndDate ?? firstFile.EndDate;
                            if (firstFile.StartDate <= EndDate)
                            {
                                StartDate = firstFile.StartDate;
                                EndDate = date;
                            }
                            else
                            {
                                EndDate = date;
                                StartDate = firstFile.StartDate;
                            }
                            SaveName = StartDate.ToString("yyMMddHH");
                            DisplayName = $"Corrected Name= {SaveName} (Old Name={OriginalNameAsString})";
                            IsDateTimeValid = true;
                        }
                    }
                }
                else
                {
                    SetNameStartEndDateUsingDirectoryOriginalName(OriginalName);
                }

                // Runs after every path that did not return early, including the empty one, so
                // each file change also updates the Atom's range.
                Atom.UpdateStartEndDateUsingValidDirectoriesTime();
            }
            catch (Exception e)
            {
                var msg = $"Exception while Updating directory Start and End date using valid files Time in Atom {Atom?.SerialNumber} Directory {DisplayName}: {e.Message}";
                LogManager.WriteAll(msg, e.StackTrace);
            }
        }

        #endregion

        #region Files methods
        /// <summary>
        /// Null files are ignored. The file's size is added to this directory and every non-null
        /// ancestor, and its count and size also go into the valid totals when IsFileValid is true.
        /// Download counters are not touched. Example: a valid 1,000-byte file raises TotalFiles by
        /// 1 and both size totals by 1,000 at every level.
        /// </summary>
        public void AddFile(AtomFile file)
        {
            if (file == null) return;

            Invoker.Invoke(() =>
            {
                TotalFilesSizeInBytes           += file.FileSizeInBytes;
                TotalFiles++;

                if (Atom != null)
                {
                    Atom.TotalFiles++;
                    Atom.TotalFilesSizeInBytes += file.FileSizeInBytes;

                    if (file.IsFileValid)
                    {
                        Atom.TotalValidFiles++;
                        Atom.TotalValidFilesSizeInBytes    += file.FileSizeInBytes;
                    }
                }
                if(AtomsGroup != null)
                {
                    AtomsGroup.TotalFiles++;
                    AtomsGroup.TotalFilesSizeInBytes += file.FileSizeInBytes;

                    if (file.IsFileValid)
                    {
                        AtomsGroup.TotalValidFiles++;
                        AtomsGroup.TotalValidFilesSizeInBytes += file.FileSizeInBytes;
                    }
                }
                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFiles++;
                    NetworkInterface.TotalFilesSizeInBytes += file.FileSizeInBytes;

                    if (file.IsFileValid)
                    {
                        NetworkInterface.TotalValidFiles++;
                        NetworkInterface.TotalValidFilesSizeInBytes += file.FileSizeInBytes;
                    }
                }
                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFiles++;
                    NetworkInterfacesGroup.TotalFilesSizeInBytes += file.FileSizeInBytes;

                    if (file.IsFileValid)
                    {
                        NetworkInterfacesGroup.TotalValidFiles++;
                        NetworkInterfacesGroup.TotalValidFilesSizeInBytes += file.FileSizeInBytes;
                    }
                }
                if (PC != null)
                {
                    PC.TotalFiles++;
                    PC.TotalFilesSizeInBytes += file.FileSizeInBytes;

                    if (file.IsFileValid)
                    {
                        PC.TotalValidFiles++;
                        PC.TotalValidFilesSizeInBytes += file.FileSizeInBytes;
                    }
                }


                if (file.IsFileValid)
                {
                    TotalValidFiles++;
                    TotalValidFilesSizeInBytes         += file.FileSizeInBytes;
                }

                // The file joins the collection only after the counters are updated. The date
                // range is then recomputed, so every single add also triggers an Atom range
                // update; AddFiles does this once per batch.
                AtomFiles?.Add(file);
                
                UpdateStartEndDateUsingValidFilesTime();
            });
            
        }
        /// <summary>
        /// Reverses AddFile and also removes the file's download counters at every level. Selection
        /// counters are subtracted only while this directory's Selected is true or null.
        /// </summary>
        public void RemoveFile(AtomFile file)
        {
            if (file == null) return;

            Invoker.Invoke(() =>
            {
                TotalFilesSizeInBytes           -= file.FileSizeInBytes;
                TotalFiles--;
                TotalBytesDownloaded            -= file.TotalBytesDownloaded;
                TotalFilesDownloaded            -= file.TotalFilesDownloaded;
                TotalFilesDownloadedErrors      -= file.TotalFilesDownloadedErrors;
                TotalFilesNotDownloaded         -= file.TotalFilesNotDownloaded;
                TotalBytesNotDownloaded         -= file.TotalBytesNotDownloaded;

                if (Atom != null)
                {
                    Atom.TotalFiles--;
                    Atom.TotalFilesSizeInBytes      -= file.FileSizeInBytes;

                    Atom.TotalBytesDownloaded       -= file.TotalBytesDownloaded;
                    Atom.TotalFilesDownloaded       -= file.TotalFilesDownloaded;
                    Atom.TotalFilesDownloadedErrors -= file.TotalFilesDownloadedErrors;
                    Atom.TotalFilesNotDownloaded    -= file.TotalFilesNotDownloaded;
                    Atom.TotalBytesNotDownloaded    -= file.TotalBytesNotDownloaded;

                    if (Selected != false)
                    {
                        Atom.SelectedFilesDownloadedCount       -= file.SelectedFilesDownloadedCount;
                        Atom.SelectedFilesNotDownloadedCount    -= file.SelectedFilesNotDownloadedCount;

                        Atom.SelectedFilesDownloadedSizeInBytes -= file.SelectedFilesDownloadedSizeInBytes;
                        Atom.SelectedFilesNotDownloadedSizeInBytes -= file.SelectedFilesNotDownloadedSizeInBytes;
                    }
                    if (file.IsFileValid)
                    {
                        Atom.TotalValidFiles--;
                        Atom.TotalValidFilesSizeInBytes -= file.FileSizeInBytes;
                    }
                }
                if (AtomsGroup!= null)
                {
                    AtomsGroup.TotalFiles--;
                    AtomsGroup.TotalFilesSizeInBytes -= file.FileSizeInBytes;

                    AtomsGroup.TotalBytesDownloaded -= file.TotalBytesDownloaded;
                    AtomsGroup.TotalFilesDownloaded -= file.TotalFilesDownloaded;
                    AtomsGroup.TotalFilesDownloadedErrors -= file.TotalFilesDownloadedErrors;
                    AtomsGroup.TotalFilesNotDownloaded -= file.TotalFilesNotDownloaded;
                    AtomsGroup.TotalBytesNotDownloaded -= file.TotalBytesNotDownloaded;

                    if (Selected != false)
                    {
                        AtomsGroup.SelectedFilesDownloadedCount -= file.SelectedFilesDownloadedCount;
                        AtomsGroup.SelectedFilesNotDownloadedCount -= file.SelectedFilesNotDownloadedCount;

                        AtomsGroup.SelectedFilesDownloadedSizeInBytes -= file.SelectedFilesDownloadedSizeInBytes;
                        AtomsGroup.SelectedFilesNotDownloadedSizeInBytes -= file.SelectedFilesNotDownloadedSizeInBytes;
                    }

                    if (file.IsFileValid)
                    {
                        AtomsGroup.TotalValidFiles--;
                        AtomsGroup.TotalValidFilesSizeInBytes -= file.FileSizeInBytes;
                    }
                }
                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFiles--;
                    NetworkInterface.TotalFilesSizeInBytes -= file.FileSizeInBytes;

                    NetworkInterface.TotalBytesDownloaded -= file.TotalBytesDownloaded;
                    NetworkInterface.TotalFilesDownloaded -= file.TotalFilesDownloaded;
                    NetworkInterface.TotalFilesDownloadedErrors -= file.TotalFilesDownloadedErrors;
                    NetworkInterface.TotalFilesNotDownloaded -= file.TotalFilesNotDownloaded;
                    NetworkInterface.TotalBytesNotDownloaded -= file.TotalBytesNotDownloaded;

                    if (Selected != false)
                    {
                        NetworkInterface.SelectedFilesDownloadedCount -= file.SelectedFilesDownloadedCount;
                        NetworkInterface.SelectedFilesNotDownloadedCount -= file.SelectedFilesNotDownloadedCount;

                        NetworkInterface.SelectedFilesDownloadedSizeInBytes -= file.SelectedFilesDownloadedSizeInBytes;
                        NetworkInterface.SelectedFilesNotDownloadedSizeInBytes -= file.SelectedFilesNotDownloadedSizeInBytes;
                    }

                    if (file.IsFileValid)
                    {
                        NetworkInterface.TotalValidFiles--;
                        NetworkInterface.TotalValidFilesSizeInBytes -= file.FileSizeInBytes;
                    }
                }
                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFiles--;
                    NetworkInterfacesGroup.TotalFilesSizeInBytes -= file.FileSizeInBytes;

                    NetworkInterfacesGroup.TotalBytesDownloaded -= file.TotalBytesDownloaded;
                    NetworkInterfacesGroup.TotalFilesDownloaded -= file.TotalFilesDownloaded;
                    NetworkInterfacesGroup.TotalFilesDownloadedErrors -= file.TotalFilesDownloadedErrors;
                    NetworkInterfacesGroup.TotalFilesNotDownloaded -= file.TotalFilesNotDownloaded;
                    NetworkInterfacesGroup.TotalBytesNotDownloaded -= file.TotalBytesNotDownloaded;

                    if (Selected != false)
                    {
                        NetworkInterfacesGroup.SelectedFilesDownloadedCount -= file.SelectedFilesDownloadedCount;
                        NetworkInterfacesGroup.SelectedFilesNotDownloadedCount -= file.SelectedFilesNotDownloadedCount;

                        NetworkInterfacesGroup.SelectedFilesDownloadedSizeInBytes -= file.SelectedFilesDownloadedSizeInBytes;
                        NetworkInterfacesGroup.SelectedFilesNotDownloadedSizeInBytes -= file.SelectedFilesNotDownloadedSizeInBytes;
                    }

                    if (file.IsFileValid)
                    {
                        NetworkInterfacesGroup.TotalValidFiles--;
                        NetworkInterfacesGroup.TotalValidFilesSizeInBytes -= file.FileSizeInBytes;
                    }
                }
                if (PC != null)
                {
                    PC.TotalFiles--;
                    PC.TotalFilesSizeInBytes -= file.FileSizeInBytes;

                    PC.TotalBytesDownloaded -= file.TotalBytesDownloaded;
                    PC.TotalFilesDownloaded -= file.TotalFilesDownloaded;
                    PC.TotalFilesDownloadedErrors -= file.TotalFilesDownloadedErrors;
                    PC.TotalFilesNotDownloaded -= file.TotalFilesNotDownloaded;
                    PC.TotalBytesNotDownloaded -= file.TotalBytesNotDownloaded;

                    if (Selected != false)
                    {
                        PC.SelectedFilesDownloadedCount -= file.SelectedFilesDownloadedCount;
                        PC.SelectedFilesNotDownloadedCount -= file.SelectedFilesNotDownloadedCount;

                        PC.SelectedFilesDownloadedSizeInBytes -= file.SelectedFilesDownloadedSizeInBytes;
                        PC.SelectedFilesNotDownloadedSizeInBytes -= file.SelectedFilesNotDownloadedSizeInBytes;
                    }

                    if (file.IsFileValid)
                    {
                        PC.TotalValidFiles--;
                        PC.TotalValidFilesSizeInBytes -= file.FileSizeInBytes;
                    }
                }

                if (Selected != false)
                {
                    SelectedFilesDownloadedCount -= file.SelectedFilesDownloadedCount;
                    SelectedFilesNotDownloadedCount -= file.SelectedFilesNotDownloadedCount;

                    SelectedFilesDownloadedSizeInBytes -= file.SelectedFilesDownloadedSizeInBytes;
                    SelectedFilesNotDownloadedSizeInBytes -= file.SelectedFilesNotDownloadedSizeInBytes;
                }
                

                if (file.IsFileValid)
                {
                    TotalValidFiles--;
                    TotalValidFilesSizeInBytes -= file.FileSizeInBytes;
                }

                // The file's failure state is reset before it is taken out of the collection.
                if (file.IsDataDownloadFailure)
                {
                    file.ResetDataDownloadFailure();
                }

                // Removal is by reference. The date range is recomputed afterwards and falls back
                // to the name when this was the last file.
                AtomFiles?.Remove(file);

                UpdateStartEndDateUsingValidFilesTime();
            });
        }
        /// <summary>
        /// Batch form of AddFile. It does nothing for a null or empty list or when AtomFiles is
        /// null. Sizes and valid counts are summed once, skipping null entries, and then added to
        /// each non-null level before a single AddRange and one date recomputation. Example: files
        /// of 100, 200 and 300 bytes, the last one invalid, add 3 files, 600 bytes, 2 valid files
        /// and 300 valid bytes.
        /// </summary>
        public void AddFiles(List<AtomFile> atomFilesList)
        {
            if (atomFilesList == null || atomFilesList.Count <= 0 || AtomFiles == null) return;

            Invoker.Invoke(() =>
            {
                decimal totalBytes = 0;
                decimal totalCount = 0;
                decimal totalBytesValid = 0;
                foreach (var file in atomFilesList)
                {
                    if (file != null)
                    {
                        totalBytes += file.FileSizeInBytes;
                        if (file.IsFileValid)
                        {
                            totalCount++;
                            totalBytesValid += file.FileSizeInBytes;
                        }
                    }
                }

                if (Atom != null)
                {
                    Atom.TotalFiles += atomFilesList.Count;
                    Atom.TotalFilesSizeInBytes += totalBytes;
                    Atom.TotalValidFiles += totalCount;
                    Atom.TotalValidFilesSizeInBytes += totalBytesValid;
                }
                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalFiles += atomFilesList.Count;
                    AtomsGroup.TotalFilesSizeInBytes += totalBytes;
                    AtomsGroup.TotalValidFiles += totalCount;
                    AtomsGroup.TotalValidFilesSizeInBytes += totalBytesValid;
                }
                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFiles += atomFilesList.Count;
                    NetworkInterface.TotalFilesSizeInBytes += totalBytes;
                    NetworkInterface.TotalValidFiles += totalCount;
                    NetworkInterface.TotalValidFilesSizeInBytes += totalBytesValid;
                }
                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFiles += atomFilesList.Count;
                    NetworkInterfacesGroup.TotalFilesSizeInBytes += totalBytes;
                    NetworkInterfacesGroup.TotalValidFiles += totalCount;
                    NetworkInterfacesGroup.TotalValidFilesSizeInBytes += totalBytesValid;
                }
                if (PC != null)
                {
                    PC.TotalFiles += atomFilesList.Count;
                    PC.TotalFilesSizeInBytes += totalBytes;
                    PC.TotalValidFiles += totalCount;
                    PC.TotalValidFilesSizeInBytes += totalBytesValid;
                }


                TotalFiles += atomFilesList.Count;
                TotalFilesSizeInBytes += totalBytes;
                TotalValidFiles += totalCount;
                TotalValidFilesSizeInBytes += totalBytesValid;

                // The whole list is added in one AddRange call, with Add as the reported change
                // action.
                AtomFiles.AddRange(atomFilesList, NotifyCollectionChangedAction.Add);

                UpdateStartEndDateUsingValidFilesTime();
            });
        }
        /// <summary>
        /// Delegates to the parent Atom, which owns the directory list, so Atom must be set.
        /// </summary>
        public void RemoveFromParent() => Atom.RemoveDirectory(this);

        /// <summary>
        /// Returns the first file whose SaveFileName equals fileName by exact, case-sensitive
        /// string comparison.
        /// </summary>
        public AtomFile GetAtomFile(string fileName) => AtomFiles.FirstElement(a => a.SaveFileName == fileName);
        #endregion

        #region Public Methods Group
        /// <summary>
        /// The files are the children used for generic walks over the tree.
        /// </summary>
        public override IEnumerable<BaseAtomObject> GetChildrenCollection() => AtomFiles;


        public override bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType)
        {
            // Download switches to downloaded/not-downloaded bookkeeping. InvalidDirectories
            // allows an invalid directory to be selected. Directories without Files selects the
            // directory as a whole by time, without visiting its files.
            bool downloaded = (selectionType & SelectionType.Download) == SelectionType.Download;
            bool invalids = (selectionType & SelectionType.InvalidDirectories) == SelectionType.InvalidDirectories;
            bool directoriesOnly = (selectionType & SelectionType.Directories) == SelectionType.Directories;
            bool files = (selectionType & SelectionType.Files) == SelectionType.Files;

            var dirOnly = directoriesOnly && !files;

            var valid = true;
            // valid becomes false only for an invalid directory when InvalidDirectories was not
            // requested; such a directory is unselected below.
            if(!invalids && !IsDirectoryValid)
            {
                valid = false;
            }
           
            // In file mode, an empty directory is cleared and reported as unselected. A null
            // AtomFiles does not take this exit, because the lifted comparison null <= 0 is false.
            if (!dirOnly && AtomFiles?.Count <= 0)
            {
                Selected                          = false;
                SelectedFilesCount                = 0;
                SelectedFilesSizeInBytes           = 0;

                if (downloaded)
                {
                    SelectedFilesDownloadedCount        = 0;
                    SelectedFilesDownloadedSizeInBytes  = 0;
                    SelectedFilesNotDownloadedCount     = 0;
                    SelectedFilesNotDownloadedSizeInBytes = 0;
                }

                return false;
            }

            decimal filesCount = 0;
            decimal filesSize = 0;
            decimal filesCountDownloaded = 0;
            decimal filesSizeDownloaded = 0;
            decimal filesCountNotDownloaded = 0;
            decimal filesSizeNotDownloaded = 0;

            if (valid)
            {
                // A null period collection counts as intersecting everything. Otherwise the
                // directory must overlap at least one period, or it is unselected.
                if (timePeriodCollection?.HasIntersectionPeriods(TimeRange) ?? true)
                {

                    // Directory-only mode needs a period that fully covers TimeRange, checked by
                    // comparing the intersection with TimeRange itself. Example: a directory at
                    // 14:00–15:00 is selected by a 13:00–16:00 period but not by 14:30–16:00. In
                    // the latter case Selected keeps its previous value.
                    if (dirOnly)
                    {
                        if (timePeriodCollection == null)
                        {
                            Selected = true;
                        }
                        else foreach (var period in timePeriodCollection)
                        {
                            var intersection = TimeRange.GetIntersection(period);
                            if (intersection != null && intersection.IsSamePeriod(TimeRange))
                            {
                                Selected = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var file in AtomFiles.GetList())
                        {
                            if (file != null)
                            {
                                // Each file selects itself against the same periods and flags. The
                                // directory then reads back that file's selected counts, so its
                                // totals are sums over its files.
                                file.Select(timePeriodCollection, selectionType);
                                filesCount += file.SelectedFilesCount;
                                filesSize += file.SelectedFilesSizeInBytes;

                                if (downloaded)
                                {
                                    filesCountDownloaded += file.SelectedFilesDownloadedCount;
                                    filesSizeDownloaded += file.SelectedFilesDownloadedSizeInBytes;
                                    filesCountNotDownloaded += file.SelectedFilesNotDownloadedCount;
                                    filesSizeNotDownloaded += file.SelectedFilesNotDownloadedSizeInBytes;
                                }
                            }
                        }

                        SelectedFilesCount   = filesCount;
                        SelectedFilesSizeInBytes = filesSize;

                        if (downloaded)
                        {
                            SelectedFilesDownloadedCount        = filesCountDownloaded;
                            SelectedFilesDownloadedSizeInBytes  = filesSizeDownloaded;
                            SelectedFilesNotDownloadedCount     = filesCountNotDownloaded;
                            SelectedFilesNotDownloadedSizeInBytes = filesSizeNotDownloaded;

                            // Download mode: nothing selected, or everything selected already
                            // downloaded, leaves the directory unchecked. All selected not yet
                            // downloaded checks it, and a mix makes it partial. Example: 4
                            // selected files with 1 downloaded and 3 not gives null.
                            if (filesCount == 0 || filesCountDownloaded == filesCount)
                            {
                                Selected = false;
                            }
                            else if (filesCountNotDownloaded == filesCount)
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
                            // Normal mode compares the selected count with the number of files: 10
                            // of 10 gives true, 4 of 10 gives null, and 0 gives false.
                            if (AtomFiles?.Count == filesCount)
                            {
                                Selected = true;
                            }
                            else if (filesCount > 0)
                            {
                                Selected = null;
                            }
                            else
                            {
                                Selected = false;
                            }
                        }
                    }
                }
                else
                {
                    Unselect(selectionType);
                }
            }
            else
            {
                Unselect(selectionType);
            }

            // Any selection here, full or partial, marks the Atom and the levels above it up to
            // NetworkInterfacesGroup as partial; PC is not touched. A false result leaves the
            // ancestors as they are.
            if(Selected != false)
            {
                if(Atom != null)
                {
                    Atom.Selected = null;
                    if(Atom.AtomsGroup != null)
                    {
                        Atom.AtomsGroup.Selected = null;
                        if (Atom.AtomsGroup.NetworkInterface != null)
                        {
                            Atom.AtomsGroup.NetworkInterface.Selected = null;
                            if (Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null)
                            {
                                Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
                            }
                        }
                    }
                }
            }

            return Selected;
        }

        public override bool? SelectAtom(TimePeriodCollection timePeriodCollection)
        {
            // Returns false only when a period collection is given and none of its periods
            // overlaps this directory. With a null collection or an overlap, it marks the parent
            // Atom fully selected and its ancestors partial. It returns true even when there is no
            // Atom.
            if (timePeriodCollection?.HasIntersectionPeriods(TimeRange) == false) return false;

            if(Atom != null)
            {
                Atom.Selected = true;
                if (Atom.AtomsGroup != null)
                {
                    Atom.AtomsGroup.Selected = null;
                    if (Atom.AtomsGroup.NetworkInterface != null)
                    {
                        Atom.AtomsGroup.NetworkInterface.Selected = null;
                        if (Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null)
                        {
                            Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Clears only the parent Atom's selection flag and requires Atom to be set.
        /// </summary>
        public override void      UnselectAtom() => Atom.Selected = false;


        public override void Unselect(SelectionType selectionType)
        {
            // Skips all work when the directory is already unselected and the base class reports
            // its counts clear for these flags. Otherwise each file is unselected first and then
            // the directory counts are zeroed. The downloaded/not-downloaded counts are zeroed
            // only when the Download flag is set.
            if (Selected == false && IsSelectionCountClear(selectionType)) return;
            
            foreach (var file in AtomFiles.GetList())
            {
                file?.Unselect(selectionType);
            }

            if ((selectionType & SelectionType.Download) == SelectionType.Download)
            {
                SelectedFilesDownloadedCount        = 0;
                SelectedFilesDownloadedSizeInBytes  = 0;
                SelectedFilesNotDownloadedSizeInBytes = 0;
                SelectedFilesNotDownloadedCount     = 0;
            }
            SelectedFilesCount   = 0;
            SelectedFilesSizeInBytes = 0;
            Selected             = false;
        }
        #endregion
        #region FreeMembers
        protected override void FreeManagedResources()
        {
            // Adds nothing to the base class clean-up.
            base.FreeManagedResources();
        }

        /// <summary>
        /// Empty: there is nothing beyond the base class to release here.
        /// </summary>
        protected override void FreeUnmanagedRessources()
        {
        }
        #endregion
    }
}
