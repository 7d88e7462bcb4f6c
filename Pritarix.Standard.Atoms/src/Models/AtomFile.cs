/*
 * Models one file inside an atom directory. It validates the file's reported name, timestamp and
 * size, keeps a mirror copy on the PC under a root directory, and holds download and selection
 * counters that it pushes into each ancestor: directory, atom, atoms group, network interface,
 * network interfaces group and, for most counters, the PC. The constructor sets the validity flags
 * and builds SaveFileName, then calls InitDownloadStatistics, which checks the local copy and sets
 * DownloadedSucceed. DownloadedSucceed drives the per-file counters, whose setters take the old
 * value out of every ancestor and add the new one back, so ancestor totals stay sums over their
 * files. Each disk path is built from a PC root, the directory SaveName and SaveFileName, and is
 * checked with IsInsideRoot before it is used.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Pritarix.Standard.Atoms.Events;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.Models
{
    /// <summary>
    /// A leaf of the atom tree: TotalAtoms and TotalFiles are fixed at 1, and this class only ever
    /// sets each file counter to 0 or 1 and each byte counter to 0 or the file size, so an ancestor
    /// total is a plain sum over its files.
    /// </summary>
    public class AtomFile : BaseAtomObject
    {
        #region Private Members

        /// <summary>
        /// Parent directory. Every ancestor property (Atom, AtomsGroup, NetworkInterface,
        /// NetworkInterfacesGroup, PC) is reached through it, so when it is null all of them are
        /// null and every ancestor update in this class is skipped.
        /// </summary>
        private AtomDirectory _atomDirectory;

        /// <summary>
        /// Root part of the local name. The constructor sets it to DisplayName, so an invalid name
        /// yields the placeholder root built from "Invalid File Name_" and the timestamp.
        /// </summary>
        private string _saveRootName;
        private string _saveExtension;
        /// <summary>
        /// Root plus "." plus extension, rebuilt by the SaveRootName and SaveExtension setters. It
        /// is the last part of every local path this class builds.
        /// </summary>
        private string _saveFileName;
        /// <summary>
        /// Full path of the last WriteFile target, recorded before the write.
        /// CopyFileToAlternateDirectory uses it as the copy source and returns null while it is
        /// empty.
        /// </summary>
        private string _saveFullPathFileName;

        /// <summary>
        /// File timestamp. It is also stamped onto local copies and newly created directories, and
        /// it anchors the one-minute selection window.
        /// </summary>
        private DateTime _dateTime;
        /// <summary>
        /// Expected size in bytes. It stays 0 when the reported size was missing or out of range.
        /// </summary>
        private uint _fileSizeInBytes;
        /// <summary>
        /// Starts true and is cleared only when DownloadedSucceed is set to true.
        /// </summary>
        private bool _markFileForDownload;
        private bool _fileAlreadyDownloaded;
        /// <summary>
        /// Tri-state download result: true means downloaded, false means failed and null means not
        /// known yet. Each state moves the counters differently.
        /// </summary>
        private bool? _downloadedSucceed;
        /// <summary>
        /// Overall validity. It is cleared by a missing timestamp or by any name problem, but not
        /// by an out-of-range year or size.
        /// </summary>
        private bool _isFileValid;
        private bool _isNameValid;
        private bool _isFileSizeValid;
        private bool _isDateTimeValid;
        /// <summary>
        /// The constructor leaves this null, and only its public setter changes it in this class.
        /// </summary>
        private bool? _isBogusNameHasValidAlternateName;
        private bool? _isInvalidDateTimeHasValidAlternateDateTime;
        /// <summary>
        /// False when the name is empty, too long or failed to convert, or when the size is out of
        /// range. InitDownloadStatistics then treats the file as downloaded.
        /// </summary>
        private bool _canRetrieveFileData;

        /// <summary>
        /// Raw name bytes as received, kept even when they fail validation.
        /// </summary>
        private byte[] _originalRootName;
        /// <summary>
        /// String form of the raw name. It stays empty for placeholder names, which makes
        /// FileNameForCommand return an empty string.
        /// </summary>
        private string _originalRootNameAsString;

        private string _errorMessage;

        /// <summary>
        /// Inclusive bounds on the reported size. Exactly 512 or exactly 3840512 passes the
        /// constructor's check; one byte outside either bound fails it.
        /// </summary>
        private const uint _maxFileSizeInBytes = 3840512;
        private const uint _minFileSizeInBytes = 512;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// A null dateTime or a null fileSizeInBytes means the value could not be read. Each null
        /// clears the matching validity flag instead of throwing.
        /// </summary>
        public AtomFile(AtomDirectory atomDirectory, byte[] originalRootFileName, string extension, DateTime? dateTime, uint? fileSizeInBytes)
            : base(atomDirectory)
        {
            // Every flag starts true and each check below only clears flags, so no check can undo
            // another check's result.
            _markFileForDownload = true;
            _isFileValid = true;
            _isNameValid = true;
            _isFileSizeValid = true;
            _isDateTimeValid = true;
            _canRetrieveFileData = true;
            // The file counts itself once in the atom totals and the file totals.
            TotalAtoms = 1;
            // Both listing flags start out complete, and nothing in this class sets them later.
            _directoriesListCommandCompleted = true;
            _filesListCommandCompleted = true;

            //****************************************************************
            AtomDirectory = atomDirectory;
            OriginalRootName = originalRootFileName;
            TotalFiles = 1;
            //****************************************************************

            if (dateTime == null)
            {
                // A missing timestamp falls back to the current UTC time, so the placeholder name
                // and the time window still get a value. It also marks both the file and its date
                // as invalid.
                DateTime = DateTime.UtcNow;
                _isFileValid = false;
                _isDateTimeValid = false;
            }
            else
            {
                DateTime = (DateTime) dateTime;
                // A year outside the directory's OldestValidYear to NewestValidYear range clears
                // only the date flag. The file stays valid and retrievable.
                if (_dateTime.Year < AtomDirectory.OldestValidYear || _dateTime.Year > AtomDirectory.NewestValidYear)
                {
                    _isDateTimeValid = false;
                }
            }

            // The timestamp is assigned before this check because every placeholder name embeds
            // it, formatted to milliseconds with the invariant culture.
            if (originalRootFileName == null || originalRootFileName.Length == 0)
            {
                _isFileValid = false;
                _isNameValid = false;
                _canRetrieveFileData = false;
                DisplayName = "Invalid File Name_" + _dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                _originalRootNameAsString = "";
            }
            else
            {
                try
                {
                    // A null result from the conversion becomes an empty string, which the length
                    // check then rejects, just like an empty array.
                    string stringToValidate = originalRootFileName.BytesToString() ?? "";
                    // A name of 256 or more characters is handled like a missing one: it gets a
                    // placeholder name, an empty string form and no retrieval.
                    if (stringToValidate.Length <= 0 || stringToValidate.Length >= 256)
                    {
                        _isFileValid = false;
                        _isNameValid = false;
                        _canRetrieveFileData = false;
                        DisplayName = "Invalid File Name_" + _dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                        _originalRootNameAsString = "";
                    }
                    else
                    {
                        // Only a length of exactly 8 counts as a valid name. A 12-character name,
                        // for example, is kept as DisplayName and can still be retrieved, but the
                        // file and name flags are cleared.
                        if (stringToValidate.Length == 8)
                        {
                            DisplayName = stringToValidate;
                            _originalRootNameAsString = stringToValidate;
                        }
                        else
                        {
                            _isFileValid = false;
                            _isNameValid = false;
                            DisplayName = stringToValidate;
                            _originalRootNameAsString = stringToValidate;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A conversion exception is handled like a missing name, and the error is
                    // logged with the atom serial number and directory name.
                    _isFileValid = false;
                    _isNameValid = false;
                    _canRetrieveFileData = false;
                    DisplayName = "Invalid File Name_" + _dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    _originalRootNameAsString = "";
                    string error = $"Exception when converting file name to string in Atom {atomDirectory?.Atom?.SerialNumber} Directory {atomDirectory?.DisplayName} File {originalRootFileName}: {e.Message}";
                    LogManager.WriteAll(error, e.StackTrace, LogMessageType.Error);
                }
            }

            // The root is assigned before the extension. SaveExtension is still null at this
            // point, so SaveFileName is built only by the next line: "ABCDEFGH" and "dat" give
            // "ABCDEFGH.dat".
            SaveRootName = DisplayName;
            SaveExtension = extension;

            // Null is tested first because a lifted comparison with null is false. A size of 400,
            // for example, is below the minimum, so it becomes 0 and retrieval is disabled.
            if ((fileSizeInBytes == null) || (fileSizeInBytes > MaxFileSizeInBytes) || (fileSizeInBytes < MinFileSizeInBytes))
            {
                _isFileSizeValid = false;
                _canRetrieveFileData = false;
                fileSizeInBytes = 0;
            }

            // The cast never sees null, because every null path above set the size to 0.
            FileSizeInBytes = (uint) fileSizeInBytes;
            // These calls run last because InitDownloadStatistics reads SaveFileName and
            // FileSizeInBytes to check the local copy and to fill the byte counters.
            UpdateStartEndDate();
            InitDownloadStatistics();
        }

        #endregion Constructors

        #region Properties

        //***************************************************************
        public AtomDirectory AtomDirectory
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _atomDirectory;
            // Reassigning the parent moves no counters: values already added to the old ancestors
            // stay there.
            set => SetProperty(ref _atomDirectory, value);
        }

        //***************************************************************
        public Atom Atom => AtomDirectory?.Atom;

        //***************************************************************
        public AtomsGroup AtomsGroup => Atom?.AtomsGroup;

        //***************************************************************
        public NetworkInterface NetworkInterface => AtomsGroup?.NetworkInterface;

        //***************************************************************
        public NetworkInterfacesGroup NetworkInterfacesGroup => NetworkInterface?.NetworkInterfacesGroup;

        //***************************************************************
        public PC PC => NetworkInterfacesGroup?.PC;

        //*************************************************************** ALL FILE NAMES INCLUDING EXTENSION
        public string SaveRootName
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _saveRootName;

            set
            {
                // SaveFileName is built only once both parts are known, so a root set before any
                // extension leaves it unset.
                SetProperty(ref _saveRootName, value);
                if (SaveExtension != null)
                {
                    SaveFileName = _saveRootName + "." + SaveExtension;
                }
            }
        }

        public string SaveExtension
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _saveExtension;

            set
            {
                // Setting the extension to null after the root still rebuilds the name. C#
                // concatenation treats null as empty, so the name becomes "ABCDEFGH." with a bare
                // dot.
                SetProperty(ref _saveExtension, value);
                if (SaveRootName != null)
                {
                    SaveFileName = SaveRootName + "." + _saveExtension;
                }
            }
        }

        public string SaveFileName
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _saveFileName;
            // Private; only the two setters above rebuild it.
            private set => SetProperty(ref _saveFileName, value);
        }

        public string SaveFullPathFileName
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _saveFullPathFileName;
            // Private; set only by WriteFile.
            private set => SetProperty(ref _saveFullPathFileName, value);
        }

        //***************************************************************
        public byte[] OriginalRootName
        {
            get => _originalRootName;
            // Plain field setters with no change notification, unlike the properties that go
            // through SetProperty.
            set => _originalRootName = value;
        }

        public string OriginalRootNameAsString
        {
            get => _originalRootNameAsString;
            set => _originalRootNameAsString = value;
        }

        public string FileNameForCommand
        {
            get
            {
                // Uses the raw name rather than SaveRootName, so a placeholder name yields an
                // empty command name instead of the display text. "ABCDEFGH" with extension "dat"
                // gives "ABCDEFGH.dat".
                if (OriginalRootNameAsString.Length > 0)
                {
                    return OriginalRootNameAsString + "." + SaveExtension;
                }

                return "";
            }
        }

        //***************************************************************
        public int Index => AtomDirectory.AtomFiles.IndexOf(this);

        //***************************************************************
        public uint FileSizeInBytes
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _fileSizeInBytes;
            // Private and fixed by the constructor, so the byte counters derived from it stay
            // consistent.
            private set => SetProperty(ref _fileSizeInBytes, value);
        }

        //***************************************************************
        public DateTime DateTime
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _dateTime;
            // This setter does not move the StartDate/EndDate window; call UpdateStartEndDate
            // after changing the timestamp.
            set => SetProperty(ref _dateTime, value);
        }

        //***************************************************************
        public bool IsFileValid
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _isFileValid;
            //***************************************************************
            set => _isFileValid = value;
        }

        /// <summary>
        /// This flag and IsInvalidDateTimeHasValidAlternateDateTime start null and change only
        /// through their setters. The other validity flags are filled by the constructor, and none
        /// of them raises a change notification.
        /// </summary>
        public bool? IsBogusNameHasValidAlternateName
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _isBogusNameHasValidAlternateName;
            //***************************************************************
            set => _isBogusNameHasValidAlternateName = value;
        }

        public bool IsNameValid
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _isNameValid;
            //***************************************************************
            set => _isNameValid = value;
        }

        public bool IsDateTimeValid
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _isDateTimeValid;
            //***************************************************************
            set => _isDateTimeValid = value;
        }

        public bool? IsInvalidDateTimeHasValidAlternateDateTime
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _isInvalidDateTimeHasValidAlternateDateTime;
            //***************************************************************
            set => _isInvalidDateTimeHasValidAlternateDateTime = value;
        }

        /// <summary>
        /// Read by InitDownloadStatistics. Changing it later does not rerun that method.
        /// </summary>
        public bool CanRetrieveFileData
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _canRetrieveFileData;
            //***************************************************************
            set => _canRetrieveFileData = value;
        }

        //***************************************************************
        public bool? DownloadedSucceed
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _downloadedSucceed;

            // The whole update runs inside Invoker.Invoke, and the field is stored last, so
            // anything reacting to its change sees counters that are already updated.
            set => Invoker.Invoke(() =>
            {
                // True: the file and all its bytes count as downloaded, and the selected counters
                // move the same way if the file is selected. For example, a 2048-byte file ends
                // with 1 file and 2048 bytes downloaded and 0 not downloaded.
                if (value == true)
                {
                    TotalFilesDownloaded = 1;
                    TotalFilesNotDownloaded = 0;

                    // Setting TotalBytesDownloaded also sets TotalBytesNotDownloaded to size minus
                    // downloaded, which is 0 here; the next line repeats that value.
                    TotalBytesDownloaded = FileSizeInBytes;
                    TotalBytesNotDownloaded = 0;
                    if (Selected == true)
                    {
                        SelectedFilesDownloadedCount = 1;
                        SelectedFilesNotDownloadedCount = 0;
                        SelectedFilesDownloadedSizeInBytes = FileSizeInBytes;
                        SelectedFilesNotDownloadedSizeInBytes = 0;
                    }

                    // FileAlreadyDownloaded's setter runs UpdateDownloadStatus when its value
                    // changes.
                    MarkFileForDownload = false;
                    FileAlreadyDownloaded = true;
                    // The flag is cleared only if it is set, so the full ancestor recount in
                    // ResetDataDownloadFailure runs only when needed.
                    if (IsDataDownloadFailure)
                    {
                        ResetDataDownloadFailure();
                    }
                }
                else
                {
                    // False: a failed download. Each ancestor's error count is incremented, not
                    // replaced, so every false assignment adds one, including a repeated one.
                    if (value == false)
                    {
                        if (AtomDirectory != null)
                        {
                            AtomDirectory.TotalFilesDownloadedErrors++;
                        }

                        if (Atom != null)
                        {
                            Atom.TotalFilesDownloadedErrors++;
                        }

                        if (AtomsGroup != null)
                        {
                            AtomsGroup.TotalFilesDownloadedErrors++;
                        }

                        if (NetworkInterface != null)
                        {
                            NetworkInterface.TotalFilesDownloadedErrors++;
                        }

                        if (NetworkInterfacesGroup != null)
                        {
                            NetworkInterfacesGroup.TotalFilesDownloadedErrors++;
                        }

                        if (PC != null)
                        {
                            PC.TotalFilesDownloadedErrors++;
                        }

                        // The counters then mark the file as wholly not downloaded, the reverse of
                        // the true branch, and the file is marked for download again.
                        TotalFilesNotDownloaded = 1;
                        TotalFilesDownloaded = 0;
                        TotalBytesDownloaded = 0;
                        TotalBytesNotDownloaded = FileSizeInBytes;
                        if (Selected == true)
                        {
                            SelectedFilesDownloadedCount = 0;
                            SelectedFilesNotDownloadedCount = 1;
                            SelectedFilesDownloadedSizeInBytes = 0;
                            SelectedFilesNotDownloadedSizeInBytes = FileSizeInBytes;
                        }

                        MarkFileForDownload = true;
                        FileAlreadyDownloaded = false;
                        // Failure flags are raised only if they are not already set, which avoids
                        // repeating the ancestor recount.
                        if (IsDataDownloadFailure == false)
                        {
                            SetDataDownloadFailure();
                        }
                    }
                    else
                    {
                        // Null: the state is not known. The counters end up as in the false
                        // branch, but no error is counted and no failure flag is raised.
                        TotalFilesNotDownloaded = 1;
                        TotalFilesDownloaded = 0;
                        TotalBytesDownloaded = 0;
                        TotalBytesNotDownloaded = FileSizeInBytes;
                        if (Selected == true)
                        {
                            SelectedFilesDownloadedCount = 0;
                            SelectedFilesNotDownloadedCount = 1;
                            SelectedFilesDownloadedSizeInBytes = 0;
                            SelectedFilesNotDownloadedSizeInBytes = FileSizeInBytes;
                        }

                        MarkFileForDownload = true;
                        FileAlreadyDownloaded = false;
                    }
                }

                SetProperty(ref _downloadedSucceed, value);
            });
        }

        public bool FileAlreadyDownloaded
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _fileAlreadyDownloaded;

            set
            {
                // UpdateDownloadStatus runs only when SetProperty returns true.
                if (SetProperty(ref _fileAlreadyDownloaded, value))
                {
                    UpdateDownloadStatus();
                }
            }
        }

        //***************************************************************
        public bool MarkFileForDownload
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _markFileForDownload;
            set => SetProperty(ref _markFileForDownload, value);
        }


        public bool IsFileSizeValid
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _isFileSizeValid;
            //***************************************************************
            set => _isFileSizeValid = value;
        }

        public string ErrorMessage
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _errorMessage;
            //***************************************************************
            set => _errorMessage = value;
        }

        //***************************************************************
        public override bool IsCommandScheduled => Atom?.IsCommandScheduled ?? false;

        //***************************************************************
        public override bool IsDiskCommandEnabled => Atom?.IsDiskCommandEnabled ?? false;

        //***************************************************************
        public override int TotalConnectedAtoms
        {
            // Delegates to the atom; a file with no atom reports 0.
            get
            {
                if (Atom != null)
                {
                    return Atom.TotalConnectedAtoms;
                }

                return 0;
            }
        }

        //***************************************************************
        public decimal TotalBytesDownloaded
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _totalBytesDownloaded;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // Every counter setter from here on follows one pattern: take the old value out of
                // each ancestor, store the new value, then add it to each ancestor. Going from 0
                // to 2048 adds 2048 to every ancestor, going from 2048 back to 0 subtracts 2048,
                // and setting the same value cancels out.
                decimal prev = _totalBytesDownloaded;

                // Ancestors are read fresh on each access. All of them are null when AtomDirectory
                // is null, so a detached file changes only its own value.
                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalBytesDownloaded -= prev;
                }

                if (Atom != null)
                {
                    Atom.TotalBytesDownloaded -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalBytesDownloaded -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalBytesDownloaded -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalBytesDownloaded -= prev;
                }

                if (PC != null)
                {
                    PC.TotalBytesDownloaded -= prev;
                }

                // The old value was captured before this line, so the subtraction removes exactly
                // what an earlier call added.
                SetProperty(ref _totalBytesDownloaded, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalBytesDownloaded += _totalBytesDownloaded;
                }

                if (Atom != null)
                {
                    Atom.TotalBytesDownloaded += _totalBytesDownloaded;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalBytesDownloaded += _totalBytesDownloaded;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalBytesDownloaded += _totalBytesDownloaded;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalBytesDownloaded += _totalBytesDownloaded;
                }

                if (PC != null)
                {
                    PC.TotalBytesDownloaded += _totalBytesDownloaded;
                }

                // Keeps the two byte counters summing to the file size. A 2048-byte file with 1024
                // downloaded gets 1024 not downloaded, and that setter pushes the value up the
                // tree in turn.
                TotalBytesNotDownloaded = FileSizeInBytes - _totalBytesDownloaded;
            });
        }

        public decimal SelectedFilesDownloadedSizeInBytes
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _selectedFilesDownloadedSizeInBytes;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The same subtract, store and add pattern, applied to the downloaded share of the
                // selection.
                decimal prev = _selectedFilesDownloadedSizeInBytes;

                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesDownloadedSizeInBytes -= prev;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesDownloadedSizeInBytes -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesDownloadedSizeInBytes -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesDownloadedSizeInBytes -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesDownloadedSizeInBytes -= prev;
                }

                if (PC != null)
                {
                    PC.SelectedFilesDownloadedSizeInBytes -= prev;
                }

                SetProperty(ref _selectedFilesDownloadedSizeInBytes, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesDownloadedSizeInBytes += _selectedFilesDownloadedSizeInBytes;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesDownloadedSizeInBytes += _selectedFilesDownloadedSizeInBytes;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesDownloadedSizeInBytes += _selectedFilesDownloadedSizeInBytes;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesDownloadedSizeInBytes += _selectedFilesDownloadedSizeInBytes;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesDownloadedSizeInBytes += _selectedFilesDownloadedSizeInBytes;
                }

                if (PC != null)
                {
                    PC.SelectedFilesDownloadedSizeInBytes += _selectedFilesDownloadedSizeInBytes;
                }

                // Only a selected file derives its not-downloaded share from
                // SelectedFilesSizeInBytes: 2048 selected and 0 downloaded give 2048. An
                // unselected file leaves the other counter unchanged.
                if (Selected == true)
                {
                    SelectedFilesNotDownloadedSizeInBytes = SelectedFilesSizeInBytes - _selectedFilesDownloadedSizeInBytes;
                }
            });
        }

        public decimal TotalBytesNotDownloaded
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _totalBytesNotDownloaded;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The same pattern again, but this setter derives no other counter, so it ends the
                // chain started by TotalBytesDownloaded.
                decimal prev = _totalBytesNotDownloaded;

                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalBytesNotDownloaded -= prev;
                }

                if (Atom != null)
                {
                    Atom.TotalBytesNotDownloaded -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalBytesNotDownloaded -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalBytesNotDownloaded -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalBytesNotDownloaded -= prev;
                }

                if (PC != null)
                {
                    PC.TotalBytesNotDownloaded -= prev;
                }

                SetProperty(ref _totalBytesNotDownloaded, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalBytesNotDownloaded += _totalBytesNotDownloaded;
                }

                if (Atom != null)
                {
                    Atom.TotalBytesNotDownloaded += _totalBytesNotDownloaded;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalBytesNotDownloaded += _totalBytesNotDownloaded;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalBytesNotDownloaded += _totalBytesNotDownloaded;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalBytesNotDownloaded += _totalBytesNotDownloaded;
                }

                if (PC != null)
                {
                    PC.TotalBytesNotDownloaded += _totalBytesNotDownloaded;
                }
            });
        }

        public decimal SelectedFilesNotDownloadedSizeInBytes
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _selectedFilesNotDownloadedSizeInBytes;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The same pattern, for the not-downloaded share of the selection. It also derives
                // nothing further.
                decimal prev = _selectedFilesNotDownloadedSizeInBytes;

                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesNotDownloadedSizeInBytes -= prev;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesNotDownloadedSizeInBytes -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesNotDownloadedSizeInBytes -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesNotDownloadedSizeInBytes -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesNotDownloadedSizeInBytes -= prev;
                }

                if (PC != null)
                {
                    PC.SelectedFilesNotDownloadedSizeInBytes -= prev;
                }

                SetProperty(ref _selectedFilesNotDownloadedSizeInBytes, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesNotDownloadedSizeInBytes += _selectedFilesNotDownloadedSizeInBytes;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesNotDownloadedSizeInBytes += _selectedFilesNotDownloadedSizeInBytes;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesNotDownloadedSizeInBytes += _selectedFilesNotDownloadedSizeInBytes;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesNotDownloadedSizeInBytes += _selectedFilesNotDownloadedSizeInBytes;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesNotDownloadedSizeInBytes += _selectedFilesNotDownloadedSizeInBytes;
                }

                if (PC != null)
                {
                    PC.SelectedFilesNotDownloadedSizeInBytes += _selectedFilesNotDownloadedSizeInBytes;
                }
            });
        }

        //***************************************************************
        public decimal TotalFilesDownloaded
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _totalFilesDownloaded;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The file-count version of the pattern. This class sets it only to 0 or 1, so
                // each ancestor's total equals its number of downloaded files.
                decimal prev = _totalFilesDownloaded;

                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalFilesDownloaded -= prev;
                }

                if (Atom != null)
                {
                    Atom.TotalFilesDownloaded -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalFilesDownloaded -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFilesDownloaded -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFilesDownloaded -= prev;
                }

                if (PC != null)
                {
                    PC.TotalFilesDownloaded -= prev;
                }

                SetProperty(ref _totalFilesDownloaded, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalFilesDownloaded += _totalFilesDownloaded;
                }

                if (Atom != null)
                {
                    Atom.TotalFilesDownloaded += _totalFilesDownloaded;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalFilesDownloaded += _totalFilesDownloaded;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFilesDownloaded += _totalFilesDownloaded;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFilesDownloaded += _totalFilesDownloaded;
                }

                if (PC != null)
                {
                    PC.TotalFilesDownloaded += _totalFilesDownloaded;
                }
            });
        }

        public decimal SelectedFilesDownloadedCount
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _selectedFilesDownloadedCount;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The same pattern, counting selected files that are already downloaded.
                decimal prev = _selectedFilesDownloadedCount;

                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesDownloadedCount -= prev;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesDownloadedCount -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesDownloadedCount -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesDownloadedCount -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesDownloadedCount -= prev;
                }

                if (PC != null)
                {
                    PC.SelectedFilesDownloadedCount -= prev;
                }

                SetProperty(ref _selectedFilesDownloadedCount, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesDownloadedCount += _selectedFilesDownloadedCount;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesDownloadedCount += _selectedFilesDownloadedCount;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesDownloadedCount += _selectedFilesDownloadedCount;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesDownloadedCount += _selectedFilesDownloadedCount;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesDownloadedCount += _selectedFilesDownloadedCount;
                }

                if (PC != null)
                {
                    PC.SelectedFilesDownloadedCount += _selectedFilesDownloadedCount;
                }
            });
        }

        public decimal TotalFilesNotDownloaded
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _totalFilesNotDownloaded;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The same pattern, counting files that are not downloaded.
                decimal prev = _totalFilesNotDownloaded;

                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalFilesNotDownloaded -= prev;
                }

                if (Atom != null)
                {
                    Atom.TotalFilesNotDownloaded -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalFilesNotDownloaded -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFilesNotDownloaded -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFilesNotDownloaded -= prev;
                }

                if (PC != null)
                {
                    PC.TotalFilesNotDownloaded -= prev;
                }

                SetProperty(ref _totalFilesNotDownloaded, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.TotalFilesNotDownloaded += _totalFilesNotDownloaded;
                }

                if (Atom != null)
                {
                    Atom.TotalFilesNotDownloaded += _totalFilesNotDownloaded;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.TotalFilesNotDownloaded += _totalFilesNotDownloaded;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.TotalFilesNotDownloaded += _totalFilesNotDownloaded;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.TotalFilesNotDownloaded += _totalFilesNotDownloaded;
                }

                if (PC != null)
                {
                    PC.TotalFilesNotDownloaded += _totalFilesNotDownloaded;
                }
            });
        }

        public decimal SelectedFilesNotDownloadedCount
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get => _selectedFilesNotDownloadedCount;

            //***************************************************************
            set => Invoker.Invoke(() =>
            {
                // The same pattern, counting selected files that are still to be downloaded.
                decimal prev = _selectedFilesNotDownloadedCount;

                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesNotDownloadedCount -= prev;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesNotDownloadedCount -= prev;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesNotDownloadedCount -= prev;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesNotDownloadedCount -= prev;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesNotDownloadedCount -= prev;
                }

                if (PC != null)
                {
                    PC.SelectedFilesNotDownloadedCount -= prev;
                }

                SetProperty(ref _selectedFilesNotDownloadedCount, value);
                if (AtomDirectory != null)
                {
                    AtomDirectory.SelectedFilesNotDownloadedCount += _selectedFilesNotDownloadedCount;
                }

                if (Atom != null)
                {
                    Atom.SelectedFilesNotDownloadedCount += _selectedFilesNotDownloadedCount;
                }

                if (AtomsGroup != null)
                {
                    AtomsGroup.SelectedFilesNotDownloadedCount += _selectedFilesNotDownloadedCount;
                }

                if (NetworkInterface != null)
                {
                    NetworkInterface.SelectedFilesNotDownloadedCount += _selectedFilesNotDownloadedCount;
                }

                if (NetworkInterfacesGroup != null)
                {
                    NetworkInterfacesGroup.SelectedFilesNotDownloadedCount += _selectedFilesNotDownloadedCount;
                }

                if (PC != null)
                {
                    PC.SelectedFilesNotDownloadedCount += _selectedFilesNotDownloadedCount;
                }
            });
        }
        //***************************************************************

        public static uint MaxFileSizeInBytes => _maxFileSizeInBytes;

        /// <summary>
        /// Public read-only views of the size bounds used by the constructor.
        /// </summary>
        public static uint MinFileSizeInBytes => _minFileSizeInBytes;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears this file's failure flag, then recomputes each ancestor from the bottom up so
        /// every level counts children that are already updated. Each level counts its flagged
        /// children and clears itself when none remain; otherwise it re-sums the lower totals. For
        /// example, if a directory has two failed files, resetting one leaves a count of 1 and the
        /// directory stays flagged. Resetting the second clears the directory, and also its atom if
        /// no other directory is flagged.
        /// </summary>
        public void ResetDataDownloadFailure()
        {
            IsDataDownloadFailure = false;
            if (AtomDirectory != null)
            {
                // Refreshed by CountElements with a predicate on the file flag being exactly true.
                AtomDirectory.TotalFilesWithDataDownloadFailure = AtomDirectory.AtomFiles.CountElements(f => f.IsDataDownloadFailure == true);
                if (AtomDirectory.TotalFilesWithDataDownloadFailure <= 0)
                {
                    AtomDirectory.IsDataDownloadFailure = false;
                    AtomDirectory.TotalFilesWithDataDownloadFailure = 0;
                }
            }

            if (Atom != null)
            {
                // At the atom level, directories are counted first, and file totals are re-summed
                // only if the atom is still flagged.
                Atom.TotalDirectoriesWithDataDownloadFailure = Atom.AtomDirectories.CountElements(f => f.IsDataDownloadFailure == true);
                if (Atom.TotalDirectoriesWithDataDownloadFailure <= 0)
                {
                    Atom.IsDataDownloadFailure = false;
                    Atom.TotalDirectoriesWithDataDownloadFailure = 0;
                    Atom.TotalFilesWithDataDownloadFailure = 0;
                }

                if (Atom.IsDataDownloadFailure == true)
                {
                    int totalFilesWithDataDownloadFailure = 0;
                    foreach (AtomDirectory atomDirectory in Atom.AtomDirectories.GetList())
                    {
                        if (atomDirectory != null)
                        {
                            totalFilesWithDataDownloadFailure += atomDirectory.TotalFilesWithDataDownloadFailure;
                        }
                    }

                    Atom.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
                }

                // A second check: even with flagged directories, a file sum of zero clears the
                // atom and all its totals.
                if (Atom.TotalFilesWithDataDownloadFailure <= 0)
                {
                    Atom.IsDataDownloadFailure = false;
                    Atom.TotalDirectoriesWithDataDownloadFailure = 0;
                    Atom.TotalFilesWithDataDownloadFailure = 0;
                }
            }

            if (AtomsGroup != null)
            {
                // The same two-step rule at the atoms group, summing each atom's file and
                // directory totals.
                AtomsGroup.TotalAtomsWithDataDownloadFailure = AtomsGroup.AtomsCollection.CountElements(f => f.IsDataDownloadFailure == true);
                if (AtomsGroup.TotalAtomsWithDataDownloadFailure <= 0)
                {
                    AtomsGroup.IsDataDownloadFailure = false;
                    AtomsGroup.TotalAtomsWithDataDownloadFailure = 0;
                    AtomsGroup.TotalDirectoriesWithDataDownloadFailure = 0;
                    AtomsGroup.TotalFilesWithDataDownloadFailure = 0;
                }

                if (AtomsGroup.IsDataDownloadFailure == true)
                {
                    int totalFilesWithDataDownloadFailure = 0;
                    int totalDirectoriesWithDataDownloadFailure = 0;
                    foreach (Atom atom in AtomsGroup.AtomsCollection.GetList())
                    {
                        if (atom != null)
                        {
                            totalFilesWithDataDownloadFailure += atom.TotalFilesWithDataDownloadFailure;
                            totalDirectoriesWithDataDownloadFailure += atom.TotalDirectoriesWithDataDownloadFailure;
                        }
                    }

                    AtomsGroup.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
                    AtomsGroup.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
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
                // The same rule at the network interface, summing each group's totals.
                NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = NetworkInterface.AtomsGroupsCollection.CountElements(f => f.IsDataDownloadFailure == true);
                if (NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure <= 0)
                {
                    NetworkInterface.IsDataDownloadFailure = false;
                    NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = 0;
                    NetworkInterface.TotalAtomsWithDataDownloadFailure = 0;
                    NetworkInterface.TotalDirectoriesWithDataDownloadFailure = 0;
                    NetworkInterface.TotalFilesWithDataDownloadFailure = 0;
                }

                if (NetworkInterface.IsDataDownloadFailure == true)
                {
                    int totalFilesWithDataDownloadFailure = 0;
                    int totalDirectoriesWithDataDownloadFailure = 0;
                    int totalAtomsWithDataDownloadFailure = 0;
                    foreach (AtomsGroup atomsGroup in NetworkInterface.AtomsGroupsCollection.GetList())
                    {
                        if (atomsGroup != null)
                        {
                            totalFilesWithDataDownloadFailure += atomsGroup.TotalFilesWithDataDownloadFailure;
                            totalDirectoriesWithDataDownloadFailure += atomsGroup.TotalDirectoriesWithDataDownloadFailure;
                            totalAtomsWithDataDownloadFailure += atomsGroup.TotalAtomsWithDataDownloadFailure;
                        }
                    }

                    NetworkInterface.TotalAtomsWithDataDownloadFailure = totalAtomsWithDataDownloadFailure;
                    NetworkInterface.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
                    NetworkInterface.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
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
                // Top level of failure tracking; the PC takes no part in it.
                NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = NetworkInterfacesGroup.NetworkInterfacesCollection.CountElements(f => f.IsDataDownloadFailure == true);
                if (NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure <= 0)
                {
                    NetworkInterfacesGroup.IsDataDownloadFailure = false;
                    NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = 0;
                    NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = 0;
                }

                if (NetworkInterfacesGroup.IsDataDownloadFailure == true)
                {
                    int totalFilesWithDataDownloadFailure = 0;
                    int totalDirectoriesWithDataDownloadFailure = 0;
                    int totalAtomsWithDataDownloadFailure = 0;
                    int totalAtomsGroupsWithDataDownloadFailure = 0;
                    foreach (NetworkInterface networkInterface in NetworkInterfacesGroup.NetworkInterfacesCollection.GetList())
                    {
                        if (networkInterface != null)
                        {
                            totalFilesWithDataDownloadFailure += networkInterface.TotalFilesWithDataDownloadFailure;
                            totalDirectoriesWithDataDownloadFailure += networkInterface.TotalDirectoriesWithDataDownloadFailure;
                            totalAtomsWithDataDownloadFailure += networkInterface.TotalAtomsWithDataDownloadFailure;
                            totalAtomsGroupsWithDataDownloadFailure += networkInterface.TotalAtomsGroupsWithDataDownloadFailure;
                        }
                    }

                    NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
                    NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
                    NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = totalAtomsWithDataDownloadFailure;
                    NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = totalAtomsGroupsWithDataDownloadFailure;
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
        /// Raises the flag on this file and on every ancestor up to the network interfaces group,
        /// then recounts flagged children at each level, then re-sums the totals from the bottom
        /// up. The flags must all be set before the counts so that each count includes the
        /// ancestors just flagged.
        /// </summary>
        public void SetDataDownloadFailure()
        {
            IsDataDownloadFailure = true;

            if (AtomDirectory != null)
            {
                AtomDirectory.IsDataDownloadFailure = true;
            }

            if (Atom != null)
            {
                Atom.IsDataDownloadFailure = true;
            }

            if (AtomsGroup != null)
            {
                AtomsGroup.IsDataDownloadFailure = true;
            }

            if (NetworkInterface != null)
            {
                NetworkInterface.IsDataDownloadFailure = true;
            }

            if (NetworkInterfacesGroup != null)
            {
                NetworkInterfacesGroup.IsDataDownloadFailure = true;
            }

            if (AtomDirectory != null)
            {
                // Because this count runs after all the flags are set, it already includes this
                // file.
                AtomDirectory.TotalFilesWithDataDownloadFailure = AtomDirectory.AtomFiles.CountElements(f => f.IsDataDownloadFailure == true);
            }

            if (Atom != null)
            {
                Atom.TotalDirectoriesWithDataDownloadFailure = Atom.AtomDirectories.CountElements(f => f.IsDataDownloadFailure == true);
            }

            if (AtomsGroup != null)
            {
                AtomsGroup.TotalAtomsWithDataDownloadFailure = AtomsGroup.AtomsCollection.CountElements(f => f.IsDataDownloadFailure == true);
            }

            if (NetworkInterface != null)
            {
                NetworkInterface.TotalAtomsGroupsWithDataDownloadFailure = NetworkInterface.AtomsGroupsCollection.CountElements(f => f.IsDataDownloadFailure == true);
            }

            if (NetworkInterfacesGroup != null)
            {
                NetworkInterfacesGroup.TotalNetworkInterfacesWithDataDownloadFailure = NetworkInterfacesGroup.NetworkInterfacesCollection.CountElements(f => f.IsDataDownloadFailure == true);
            }

            // The running sums are reset at each level below, so one level's totals never carry
            // into the next.
            int totalFilesWithDataDownloadFailure = 0;
            int totalDirectoriesWithDataDownloadFailure = 0;
            int totalAtomsWithDataDownloadFailure = 0;
            int totalAtomsGroupsWithDataDownloadFailure = 0;

            // Order matters: the atom sums directory totals, the group sums atom totals, the
            // interface sums group totals and the interfaces group sums interface totals, each
            // level using values just written for the level below.
            if (Atom != null)
            {
                totalFilesWithDataDownloadFailure = 0;
                foreach (AtomDirectory atomDirectory in Atom.AtomDirectories.GetList())
                {
                    if (atomDirectory != null)
                    {
                        totalFilesWithDataDownloadFailure += atomDirectory.TotalFilesWithDataDownloadFailure;
                    }
                }

                Atom.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
            }

            if (AtomsGroup != null)
            {
                totalFilesWithDataDownloadFailure = 0;
                totalDirectoriesWithDataDownloadFailure = 0;
                foreach (Atom atom in AtomsGroup.AtomsCollection.GetList())
                {
                    if (atom != null)
                    {
                        totalFilesWithDataDownloadFailure += atom.TotalFilesWithDataDownloadFailure;
                        totalDirectoriesWithDataDownloadFailure += atom.TotalDirectoriesWithDataDownloadFailure;
                    }
                }

                AtomsGroup.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
                AtomsGroup.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
            }

            if (NetworkInterface != null)
            {
                totalFilesWithDataDownloadFailure = 0;
                totalDirectoriesWithDataDownloadFailure = 0;
                totalAtomsWithDataDownloadFailure = 0;
                foreach (AtomsGroup atomsGroup in NetworkInterface.AtomsGroupsCollection.GetList())
                {
                    if (atomsGroup != null)
                    {
                        totalFilesWithDataDownloadFailure += atomsGroup.TotalFilesWithDataDownloadFailure;
                        totalDirectoriesWithDataDownloadFailure += atomsGroup.TotalDirectoriesWithDataDownloadFailure;
                        totalAtomsWithDataDownloadFailure += atomsGroup.TotalAtomsWithDataDownloadFailure;
                    }
                }

                NetworkInterface.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
                NetworkInterface.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
                NetworkInterface.TotalAtomsWithDataDownloadFailure = totalAtomsWithDataDownloadFailure;
            }

            if (NetworkInterfacesGroup != null)
            {
                totalFilesWithDataDownloadFailure = 0;
                totalDirectoriesWithDataDownloadFailure = 0;
                totalAtomsWithDataDownloadFailure = 0;
                totalAtomsGroupsWithDataDownloadFailure = 0;
                foreach (NetworkInterface networkInterface in NetworkInterfacesGroup.NetworkInterfacesCollection.GetList())
                {
                    if (networkInterface != null)
                    {
                        totalFilesWithDataDownloadFailure += networkInterface.TotalFilesWithDataDownloadFailure;
                        totalDirectoriesWithDataDownloadFailure += networkInterface.TotalDirectoriesWithDataDownloadFailure;
                        totalAtomsWithDataDownloadFailure += networkInterface.TotalAtomsWithDataDownloadFailure;
                        totalAtomsGroupsWithDataDownloadFailure += networkInterface.TotalAtomsGroupsWithDataDownloadFailure;
                    }
                }

                NetworkInterfacesGroup.TotalFilesWithDataDownloadFailure = totalFilesWithDataDownloadFailure;
                NetworkInterfacesGroup.TotalDirectoriesWithDataDownloadFailure = totalDirectoriesWithDataDownloadFailure;
                NetworkInterfacesGroup.TotalAtomsWithDataDownloadFailure = totalAtomsWithDataDownloadFailure;
                NetworkInterfacesGroup.TotalAtomsGroupsWithDataDownloadFailure = totalAtomsGroupsWithDataDownloadFailure;
            }
        }

        public void InitDownloadStatistics()
        {
            // A valid local copy, or a file that cannot be fetched at all, counts as downloaded.
            // Anything else becomes unknown (null) rather than failed, so no error is counted.
            Invoker.Invoke(() =>
            {
                // The disk check always runs first, and CanRetrieveFileData is read only when no
                // valid copy exists. With an out-of-range size, for example, CanRetrieveFileData
                // is false and the file is marked downloaded either way.
                if (IsFileValidOnPC() || !CanRetrieveFileData)
                {
                    DownloadedSucceed = true;
                }
                else
                {
                    DownloadedSucceed = null;
                }
            });
        }

        /// <summary>
        /// Both paths are made absolute with Path.GetFullPath, which resolves ".." segments, and
        /// both get a trailing separator so a sibling sharing a prefix is rejected. Root "/m" with
        /// path "/m2/f" gives "/m/" and "/m2/f/", which fails; the path "/m" itself gives "/m/",
        /// which passes. An empty root means the current directory, and any normalization exception
        /// returns false.
        /// </summary>
        private static bool IsInsideRoot(string root, string path)
        {
            try
            {
                string separator = Path.DirectorySeparatorChar.ToString();
                string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
                if (!fullRoot.EndsWith(separator, StringComparison.Ordinal))
                {
                    fullRoot += separator;
                }

                string fullPath = Path.GetFullPath(path) + separator;
                // The comparison is ordinal, so letter case must match exactly.
                return fullPath.StartsWith(fullRoot, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsFileExistOnPC()
        {
            // Path.Combine drops the earlier parts when a later part is rooted, so a rooted
            // SaveName or file name would leave the mirror root. The containment check returns
            // false for that case and for ".." escapes.
            string path = Path.Combine(PC.MirrorRootDirectoryInPC, AtomDirectory.SaveName, SaveFileName);
            bool fileExist = false;
            if (!IsInsideRoot(PC.MirrorRootDirectoryInPC, path))
            {
                return fileExist;
            }

            try
            {
                // File.Exists reports false instead of throwing for most bad paths, and the catch
                // logs anything else.
                fileExist = File.Exists(path);
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace);
            }

            return fileExist;
        }

        /// <summary>
        /// A local copy is valid only if it exists inside the root and its length equals
        /// FileSizeInBytes. For example, 4000 bytes on disk against an expected 4096 gives false,
        /// so the file is not counted as downloaded.
        /// </summary>
        public bool IsFileValidOnPC()
        {
            bool fileIsValid = false;
            if (!IsFileExistOnPC())
            {
                return fileIsValid;
            }

            // The path is rebuilt from the same parts IsFileExistOnPC used, so both checks look at
            // the same file.
            string path = Path.Combine(PC.MirrorRootDirectoryInPC, AtomDirectory.SaveName, SaveFileName);
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Length == FileSizeInBytes)
                {
                    return true;
                }

                return fileIsValid;
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace);
            }

            return fileIsValid;
        }

        private void OnMirrorRootDirectoryChanged(object sender, string e)
        {
            // The mirror root changed, so the local check and the counters are redone.
            InitDownloadStatistics();
        }

        public void RemoveHandlers()
        {
        }

        private void OnAtomDirectorySaveNameChanged(object sender, DirectoryNameChangedEventArgs e)
        {
            // Equal names only log and return, because the local path would not change.
            if (e.OldName == e.NewName)
            {
                LogManager.WriteAll($"Atom {Atom?.SerialNumber} Directory {AtomDirectory?.DisplayName} File {DisplayName} Same OldName={e.OldName} and NewName={e.NewName}");
                return;
            }

            LogManager.WriteAll($"Atom {Atom?.SerialNumber} Directory {AtomDirectory?.DisplayName} File {DisplayName} Same OldName={e.OldName} and NewName={e.NewName}");
            // A new SaveName changes the local path, so the download state is rechecked against
            // the new location.
            InitDownloadStatistics();
        }

        /// <summary>
        /// Writes the first length bytes of buffer to the mirror copy. It returns false when a path
        /// leaves the mirror root or the write throws, null when the directory cannot be created,
        /// and true otherwise.
        /// </summary>
        public bool? WriteFile(byte[] buffer, int length)
        {
            string path = Path.Combine(PC.MirrorRootDirectoryInPC, AtomDirectory.SaveName);
            string fileName = Path.Combine(path, SaveFileName);
            // Both the directory and the full name are checked, because either SaveName or
            // SaveFileName could be rooted or contain "..".
            if (!IsInsideRoot(PC.MirrorRootDirectoryInPC, path) || !IsInsideRoot(PC.MirrorRootDirectoryInPC, fileName))
            {
                LogManager.WriteAll($"The file {fileName} is outside the directory {PC.MirrorRootDirectoryInPC}", "", LogMessageType.Error);
                return false;
            }

            // Recorded before the write, so it holds this path even if the write below fails.
            SaveFullPathFileName = fileName;

            // Only a directory created here gets its times set, to this file's DateTime; an
            // existing directory keeps its own times.
            if (!Directory.Exists(path))
            {
                try
                {
                    DirectoryInfo di = Directory.CreateDirectory(path);
                    string message;
                    // Reading the creation time for the log line may fail, in which case the
                    // message leaves it out.
                    try
                    {
                        message = $"The directory {di?.Name} was created successfully at {Directory.GetCreationTime(path)}";
                    }
                    catch (Exception)
                    {
                        message = $"The directory {di?.Name} was created successfully";
                    }

                    LogManager.WriteAll(message);
                }
                catch (Exception)
                {
                    string message = $"Could not create the directory {path}";
                    LogManager.WriteAll(message, "", LogMessageType.Error);
                    return null;
                }

                // Failures to set timestamps are ignored; the directory is usable without them.
                try
                {
                    Directory.SetCreationTimeUtc(path, DateTime);
                }
                catch (Exception)
                {
                }

                try
                {
                    Directory.SetLastAccessTimeUtc(path, DateTime);
                }
                catch (Exception)
                {
                }

                try
                {
                    Directory.SetLastWriteTimeUtc(path, DateTime);
                }
                catch (Exception)
                {
                }
            }
            
            try
            {
                // FileMode.Create truncates any existing file, so writing again replaces the old
                // content.
                using (FileStream largeFileStream = File.Open(fileName, FileMode.Create))
                {
                    // A negative length leaves an empty file and still returns true. A length
                    // larger than the buffer makes Write throw, which returns false.
                    if (length >= 0)
                    {
                        largeFileStream.Seek(0, SeekOrigin.Begin);
                        largeFileStream.Write(buffer, 0, length);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
                return false;
            }
            try
            {
                // Times are stamped after the using block has closed the stream, so no later write
                // through the stream changes them.
                File.SetCreationTimeUtc(fileName, DateTime);
            }
            catch (Exception)
            {
            }

            try
            {
                File.SetLastAccessTimeUtc(fileName, DateTime);
            }
            catch (Exception)
            {
            }

            try
            {
                File.SetLastWriteTimeUtc(fileName, DateTime);
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Copies the file last written by WriteFile into the same directory layout under the
        /// alternate root. It returns null when no alternate root is set or nothing has been
        /// written yet, false on a containment or copy failure, and true otherwise.
        /// </summary>
        public bool? CopyFileToAlternateDirectory()
        {
            if (string.IsNullOrWhiteSpace(PC.AlternateRootDirectoryInPC) || string.IsNullOrWhiteSpace(SaveFullPathFileName))
            {
                return null;
            }

            string path = Path.Combine(PC.AlternateRootDirectoryInPC, AtomDirectory.SaveName);
            string fileName = Path.Combine(path, SaveFileName);
            // The same containment check as in WriteFile, made against the alternate root.
            if (!IsInsideRoot(PC.AlternateRootDirectoryInPC, path) || !IsInsideRoot(PC.AlternateRootDirectoryInPC, fileName))
            {
                LogManager.WriteAll($"The file {fileName} is outside the directory {PC.AlternateRootDirectoryInPC}", "", LogMessageType.Error);
                return false;
            }

            // As in WriteFile, only a directory created here gets this file's timestamps, and
            // failures to set them are ignored.
            if (!Directory.Exists(path))
            {
                try
                {
                    DirectoryInfo di = Directory.CreateDirectory(path);
                    string message;
                    try
                    {
                        message = $"The directory {di?.Name} was created successfully at {Directory.GetCreationTime(path)}";
                    }
                    catch (Exception)
                    {
                        message = $"The directory {di?.Name} was created successfully";
                    }

                    LogManager.WriteAll(message);
                }
                catch (Exception)
                {
                    string message = $"Could not create the directory {path}";
                    LogManager.WriteAll(message, "", LogMessageType.Error);
                    return null;
                }

                try
                {
                    Directory.SetCreationTimeUtc(path, DateTime);
                }
                catch (Exception)
                {
                }

                try
                {
                    Directory.SetLastAccessTimeUtc(path, DateTime);
                }
                catch (Exception)
                {
                }

                try
                {
                    Directory.SetLastWriteTimeUtc(path, DateTime);
                }
                catch (Exception)
                {
                }
            }
            
            try
            {
                // File.Copy without the overwrite argument throws when the target already exists,
                // so a second copy returns false and leaves the earlier copy in place.
                File.Copy(SaveFullPathFileName, fileName);
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
                return false;
            }

            try
            {
                // The copy gets the file's own timestamp rather than the time of copying.
                File.SetCreationTimeUtc(fileName, DateTime);
            }
            catch (Exception)
            {
            }

            try
            {
                File.SetLastAccessTimeUtc(fileName, DateTime);
            }
            catch (Exception)
            {
            }

            try
            {
                File.SetLastWriteTimeUtc(fileName, DateTime);
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Deletes the mirror copy, checking only the full name against the root. File.Delete does
        /// not throw for a missing file in an existing directory, so that case returns true; a
        /// missing directory throws and returns false after logging.
        /// </summary>
        public bool DeleteFileInPC()
        {
            try
            {
                string directory = Path.Combine(PC.MirrorRootDirectoryInPC, AtomDirectory.SaveName);
                string fileName = Path.Combine(directory, SaveFileName);
                if (!IsInsideRoot(PC.MirrorRootDirectoryInPC, fileName))
                {
                    LogManager.WriteAll($"The file {fileName} is outside the directory {PC.MirrorRootDirectoryInPC}", "", LogMessageType.Error);
                    return false;
                }

                File.Delete(fileName);
                return true;
            }
            catch (Exception e)
            {
                LogManager.WriteAll(e.Message, e.StackTrace);
            }

            return false;
        }
        //***************************************************************
        public void RemoveFromParent()
        {
            // Removal is left to the directory's RemoveFile; with no directory nothing happens.
            AtomDirectory?.RemoveFile(this);
        }

        //***************************************************************
        public void UpdateStartEndDate()
        {
            // The selection window is one minute from the file's timestamp: a file at 10:00:00
            // covers 10:00:00 to 10:01:00.
            StartDate = DateTime;
            EndDate = (StartDate + new TimeSpan(0, 1, 0));
        }

        //***************************************************************
        protected override void UpdateDownloadStatus()
        {
            // A single file is either downloaded or not, so its partial-download state is never
            // true.
            AllFilesDownloaded = FileAlreadyDownloaded;
            if (AllFilesDownloaded == null)
            {
                FilesPartiallyDownloaded = null;
            }
            else
            {
                FilesPartiallyDownloaded = false;
            }
        }

        /// <summary>
        /// Decides selection from the SelectionType bits and the time window, fills the per-file
        /// selected counters, and returns Selected. With the Download bit, an already downloaded
        /// file is counted but left unselected, so only files still to fetch end up selected.
        /// </summary>
        public override bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType)
        {
            bool download = (selectionType & SelectionType.Download) == SelectionType.Download;
            bool invalid = (selectionType & SelectionType.InvalidFiles) == SelectionType.InvalidFiles;

            bool continueContinue = true;

            // Invalid files are skipped unless the InvalidFiles bit is set.
            if (!invalid)
            {
                if (IsFileValid == false)
                {
                    continueContinue = false;
                }
            }

            if (continueContinue)
            {
                // A null collection selects the file by default; otherwise the one-minute window
                // must overlap some period.
                if (timePeriodCollection?.HasIntersectionPeriods(TimeRange)??true)
                {
                    // Count and size are set first because the download branch copies
                    // SelectedFilesSizeInBytes into the other counters.
                    SelectedFilesCount = 1;
                    SelectedFilesSizeInBytes = FileSizeInBytes;
                    if (download)
                    {
                        if (FileAlreadyDownloaded == true)
                        {
                            // Selected is cleared before the size counter is set, so that setter
                            // does not derive a not-downloaded share.
                            Selected = false;
                            SelectedFilesDownloadedCount = 1;
                            SelectedFilesDownloadedSizeInBytes = SelectedFilesSizeInBytes;
                            SelectedFilesNotDownloadedCount = 0;
                            SelectedFilesNotDownloadedSizeInBytes = 0;
                        }
                        else
                        {
                            // Selected is set first, so SelectedFilesDownloadedSizeInBytes = 0
                            // derives a not-downloaded share equal to the selected size, and the
                            // last line sets that value again. A 2048-byte file ends with 2048 not
                            // downloaded.
                            Selected = true;
                            SelectedFilesDownloadedCount = 0;
                            SelectedFilesDownloadedSizeInBytes = 0;
                            SelectedFilesNotDownloadedCount = 1;
                            SelectedFilesNotDownloadedSizeInBytes = SelectedFilesSizeInBytes;
                        }
                    }
                    else
                    {
                        Selected = true;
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

            // A true or null result sets every ancestor's Selected to null. A false result leaves
            // the ancestors unchanged here.
            if (Selected != false)
            {
                if (AtomDirectory != null)
                {
                    AtomDirectory.Selected = null;
                    if (AtomDirectory.Atom != null)
                    {
                        AtomDirectory.Atom.Selected = null;
                        if (AtomDirectory.Atom.AtomsGroup != null)
                        {
                            AtomDirectory.Atom.AtomsGroup.Selected = null;
                            if (AtomDirectory.Atom.AtomsGroup.NetworkInterface != null)
                            {
                                AtomDirectory.Atom.AtomsGroup.NetworkInterface.Selected = null;
                                if (AtomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null)
                                {
                                    AtomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
                                }
                            }
                        }
                    }
                }
            }

            return Selected;
        }

        public override bool? SelectAtom(TimePeriodCollection timePeriodCollection)
        {
            // Selects this file's atom (true) when the window overlaps, sets the atom's ancestors
            // to null, and reports whether there was an overlap. AtomDirectory is read without a
            // null check.
            if (timePeriodCollection?.HasIntersectionPeriods(TimeRange)??true)
            {
                if (AtomDirectory.Atom != null)
                {
                    AtomDirectory.Atom.Selected = true;
                    if (AtomDirectory.Atom.AtomsGroup != null)
                    {
                        AtomDirectory.Atom.AtomsGroup.Selected = null;
                        if (AtomDirectory.Atom.AtomsGroup.NetworkInterface != null)
                        {
                            AtomDirectory.Atom.AtomsGroup.NetworkInterface.Selected = null;
                            if (AtomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup != null)
                            {
                                AtomDirectory.Atom.AtomsGroup.NetworkInterface.NetworkInterfacesGroup.Selected = null;
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public override void UnselectAtom()
        {
            // Only the atom is cleared; its ancestors keep their Selected values.
            AtomDirectory.Atom.Selected = false;
        }

        /// <summary>
        /// Resets the count and size. The download counters are reset only when the Download bit is
        /// set, matching what Select filled.
        /// </summary>
        public override void Unselect(SelectionType selectionType)
        {
            Selected = false;
            SelectedFilesCount = 0;
            SelectedFilesSizeInBytes = 0;
            if ((selectionType & SelectionType.Download) == SelectionType.Download)
            {
                SelectedFilesDownloadedCount = 0;
                SelectedFilesDownloadedSizeInBytes = 0;
                SelectedFilesNotDownloadedCount = 0;
                SelectedFilesNotDownloadedSizeInBytes = 0;
            }
        }
        #endregion Methods

        #region Free Memory Management

        protected override void FreeManagedResources()
        {
            // Base cleanup runs first, then this file's handler removal.
            base.FreeManagedResources();
            RemoveHandlers();
        }

        protected override void FreeUnmanagedRessources()
        {
        }
        #endregion Free Memory Management
    }
}
