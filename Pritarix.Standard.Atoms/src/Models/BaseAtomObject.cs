/*
 * Keeps the counters, status flags and speed figures for one node in a parent/child tree of
 * objects, where children are reached through GetChildrenCollection and the parent through Parent.
 * Completion and error flags set on a child are pushed up to the parent through Invoker.Invoke,
 * and the parent's value is worked out again from all of its children. That assignment runs the
 * same logic one level higher, so a change can climb to the root. Download status is derived from
 * TotalFiles, TotalFilesDownloaded and FilesListCommandCompleted. Network speed is bytes received
 * divided by a stopwatch's elapsed seconds.
 */
using Pritarix.Standard.Helpers;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.DatesTimes;
using Itenso.TimePeriod;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Pritarix.Standard.Atoms.Models
{
    /// <summary>
    /// Base for every node type in the tree. Selection and child-listing members return neutral
    /// defaults here and are meant to be overridden; the counters and flag propagation live in this
    /// class.
    /// </summary>
    public class BaseAtomObject : Marker
    {
        /// <summary>
        /// Per-instance stopwatch for the average speed. It stays null until
        /// RestartAverageNetworkSpeedMeasurement creates it or a caller assigns one.
        /// </summary>
        private Stopwatch _averageNetworkSpeedStopWatch;
        private bool _isCommandScheduled;
        private bool _isCommandInProgress;
        private bool _isCommandCanceled;
        private int _totalAtomGroups;
        private int _totalAtoms;
        private int _totalDirectories;
        private decimal _totalFiles;
        private decimal _totalValidFiles;
        protected decimal _selectedFilesCount;
        protected decimal _selectedFilesDownloadedCount;
        protected decimal _selectedFilesNotDownloadedCount;
        protected decimal _totalFilesSizeInBytes;
        private decimal _totalValidFilesSizeInBytes;
        protected decimal _selectedFilesSizeInBytes;
        protected decimal _selectedFilesDownloadedSizeInBytes;
        protected decimal _selectedFilesNotDownloadedSizeInBytes;
        protected decimal _totalBytesDownloaded;
        protected decimal _totalFilesDownloadedErrors;
        protected decimal _totalFilesDownloaded;
        protected decimal _totalBytesNotDownloaded;
        protected decimal _totalFilesNotDownloaded;
        private double _averageNetworkSpeedInBytesPerSecond;
        private double _realTimeNetworkSpeedInBytesPerSecond;
        private double _minNetworkSpeedInBytesPerSecond;
        private decimal _averageBytesReceived;
        private decimal _realTimeBytesReceived;
        private int _totalConnectedAtoms;
        /// <summary>
        /// Starts true, so disk commands are enabled until EnableDiskCommand(false) or the property
        /// turns them off.
        /// </summary>
        private bool _isDiskCommandEnabled = true;
        private bool _isDataDownloadFailure;
        private int _totalFilesWithDataDownloadFailure;
        private int _totalDirectoriesWithDataDownloadFailure;
        private int _totalAtomsWithDataDownloadFailure;
        private int _totalAtomsGroupsWithDataDownloadFailure;
        private int _totalNetworkInterfacesWithDataDownloadFailure;
        protected bool _directoriesListCommandCompleted;
        protected bool _filesListCommandCompleted;
        protected bool _filesDataCommandCompleted;
        /// <summary>
        /// Nullable on purpose: UpdateDownloadStatus sets this and _filesPartiallyDownloaded to
        /// null when the files list is incomplete and nothing has been downloaded yet, meaning the
        /// status is still unknown.
        /// </summary>
        private bool? _allfilesDownloaded;
        private bool? _filesPartiallyDownloaded;
        protected bool _directoriesListError;
        protected bool _filesListError;
        private BaseAtomObject _parent;
        private double _maxNetworkSpeedInBytesPerSecond = 153600d;

        public BaseAtomObject(BaseAtomObject parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Static, so one subscription receives completions from every instance. The sender is null
        /// and the completed object is passed as the event argument.
        /// </summary>
        public static event EventHandler<BaseAtomObject> CurrentDownloadCompleted;

        #region "Public Events"

        public BaseAtomObject Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        #endregion
        #region "Public Flags"

        /// <summary>
        /// Static and shared by all instances, unlike the average stopwatch. Restarting or
        /// resetting it from any object affects the real-time speed of every object, while the byte
        /// counts stay per instance.
        /// </summary>
        public static Stopwatch RealTimeNetworkSpeedStopWatch { get; set; }

        public Stopwatch AverageNetworkSpeedStopWatch
        {
            get { return _averageNetworkSpeedStopWatch; }
            set { _averageNetworkSpeedStopWatch = value; }
        }

        public bool IsAverageNetworkSpeedMeasurementStarted
        {
            // Reports true only while a stopwatch exists and is running. A stopwatch that was
            // Reset counts as not started.
            get { return AverageNetworkSpeedStopWatch != null && AverageNetworkSpeedStopWatch.IsRunning; }
        }

        public bool IsRealTimeNetworkSpeedMeasurementStarted
        {
            get { return RealTimeNetworkSpeedStopWatch != null && RealTimeNetworkSpeedStopWatch.IsRunning; }
        }

        #endregion
        #region "Class Properties"

        public virtual int TotalAtomGroups
        {
            get { return _totalAtomGroups; }
            set { SetProperty(ref _totalAtomGroups, value); }
        }

        public virtual int TotalAtoms
        {
            get { return _totalAtoms; }
            set { SetProperty(ref _totalAtoms, value); }
        }

        public virtual int TotalDirectories
        {
            get { return _totalDirectories; }
            set { SetProperty(ref _totalDirectories, value); }
        }

        public virtual decimal SelectedFilesCount
        {
            get { return _selectedFilesCount; }
            set { SetProperty(ref _selectedFilesCount, value); }
        }

        public virtual decimal SelectedFilesDownloadedCount
        {
            get { return _selectedFilesDownloadedCount; }
            set { SetProperty(ref _selectedFilesDownloadedCount, value); }
        }

        public virtual decimal SelectedFilesNotDownloadedCount
        {
            get { return _selectedFilesNotDownloadedCount; }
            set { SetProperty(ref _selectedFilesNotDownloadedCount, value); }
        }

        public virtual decimal SelectedFilesSizeInBytes
        {
            get { return _selectedFilesSizeInBytes; }
            set { SetProperty(ref _selectedFilesSizeInBytes, value); }
        }

        public virtual decimal SelectedFilesDownloadedSizeInBytes
        {
            get { return _selectedFilesDownloadedSizeInBytes; }
            set { SetProperty(ref _selectedFilesDownloadedSizeInBytes, value); }
        }

        public virtual decimal SelectedFilesNotDownloadedSizeInBytes
        {
            get { return _selectedFilesNotDownloadedSizeInBytes; }
            set { SetProperty(ref _selectedFilesNotDownloadedSizeInBytes, value); }
        }

        public virtual decimal TotalFiles
        {
            get { return _totalFiles; }
            set
            {
                // Download status is recomputed only when SetProperty returns true, so assigning
                // the same total again does not re-evaluate AllFilesDownloaded.
                if (SetProperty(ref _totalFiles, value))
                    UpdateDownloadStatus();
            }
        }

        public virtual decimal TotalFilesSizeInBytes
        {
            get { return _totalFilesSizeInBytes; }
            set { SetProperty(ref _totalFilesSizeInBytes, value); }
        }

        public virtual decimal TotalValidFiles
        {
            get { return _totalValidFiles; }
            set { SetProperty(ref _totalValidFiles, value); }
        }

        public virtual decimal TotalValidFilesSizeInBytes
        {
            get { return _totalValidFilesSizeInBytes; }
            set { SetProperty(ref _totalValidFilesSizeInBytes, value); }
        }

        public virtual decimal TotalBytesDownloaded
        {
            get { return _totalBytesDownloaded; }
            set { SetProperty(ref _totalBytesDownloaded, value); }
        }

        public virtual decimal TotalFilesDownloaded
        {
            get { return _totalFilesDownloaded; }
            set
            {
                // Each change to the downloaded count re-evaluates the all/partial flags. For
                // example, with 10 total files and a completed list, going from 9 to 10 flips
                // AllFilesDownloaded to true.
                if (SetProperty(ref _totalFilesDownloaded, value))
                    UpdateDownloadStatus();
            }
        }

        public virtual decimal TotalFilesDownloadedErrors
        {
            get { return _totalFilesDownloadedErrors; }
            set { SetProperty(ref _totalFilesDownloadedErrors, value); }
        }

        public virtual double AverageNetworkSpeedInBytesPerSecond
        {
            get { return _averageNetworkSpeedInBytesPerSecond; }
            set { SetProperty(ref _averageNetworkSpeedInBytesPerSecond, value); }
        }

        public virtual double RealTimeNetworkSpeedInBytesPerSecond
        {
            get { return _realTimeNetworkSpeedInBytesPerSecond; }
            set
            {
                SetProperty(ref _realTimeNetworkSpeedInBytesPerSecond, value);
            }
        }

        public virtual double MinNetworkSpeedInBytesPerSecond
        {
            get { return _minNetworkSpeedInBytesPerSecond; }
            set { SetProperty(ref _minNetworkSpeedInBytesPerSecond, value); }
        }

        public virtual double MaxNetworkSpeedInBytesPerSecond
        {
            get { return _maxNetworkSpeedInBytesPerSecond; }
            set { SetProperty(ref _maxNetworkSpeedInBytesPerSecond, value); }
        }

        public virtual decimal TotalBytesNotDownloaded
        {
            get { return _totalBytesNotDownloaded; }
            set { SetProperty(ref _totalBytesNotDownloaded, value); }
        }

        public virtual decimal TotalFilesNotDownloaded
        {
            get { return _totalFilesNotDownloaded; }
            set { SetProperty(ref _totalFilesNotDownloaded, value); }
        }

        public virtual decimal AverageBytesReceived
        {
            get { return _averageBytesReceived; }
            set
            {
                // Stored directly without SetProperty, then the speed is recomputed at once. For
                // example, 3,000,000 bytes after 2 elapsed seconds gives 1,500,000 bytes per
                // second. If the stopwatch is null, the null-conditional comparison is false, so
                // the speed becomes 0 rather than throwing.
                _averageBytesReceived = value;

                if (AverageNetworkSpeedStopWatch?.Elapsed.TotalSeconds > 0)
                    AverageNetworkSpeedInBytesPerSecond = (double) _averageBytesReceived /
                                                          AverageNetworkSpeedStopWatch.Elapsed.TotalSeconds;
                else
                    AverageNetworkSpeedInBytesPerSecond = 0d;
            }
        }

        public virtual decimal RealTimeBytesReceived
        {
            get { return _realTimeBytesReceived; }
            set
            {
                _realTimeBytesReceived = value;

                // Same calculation as AverageBytesReceived, but against the static shared
                // stopwatch. The elapsed time therefore runs from the last restart made by any
                // instance.
                if (RealTimeNetworkSpeedStopWatch?.Elapsed.TotalSeconds > 0)
                    RealTimeNetworkSpeedInBytesPerSecond = (double) _realTimeBytesReceived /
                                                           RealTimeNetworkSpeedStopWatch.Elapsed.TotalSeconds;
                else
                    RealTimeNetworkSpeedInBytesPerSecond = 0d;
            }
        }

        public virtual bool IsCommandInProgress
        {
            get { return _isCommandInProgress; }
            set { SetProperty(ref _isCommandInProgress, value); }
        }

        public virtual bool IsCommandCanceled
        {
            get { return _isCommandCanceled; }
            set { SetProperty(ref _isCommandCanceled, value); }
        }

        public virtual bool IsDataDownloadFailure
        {
            get { return _isDataDownloadFailure; }
            // Failure fields are assigned directly, with no SetProperty call, unlike most of the
            // properties above.
            set { _isDataDownloadFailure = value; }
        }

        public virtual int TotalFilesWithDataDownloadFailure
        {
            get { return _totalFilesWithDataDownloadFailure; }
            set { _totalFilesWithDataDownloadFailure = value; }
        }

        public virtual int TotalDirectoriesWithDataDownloadFailure
        {
            get { return _totalDirectoriesWithDataDownloadFailure; }
            set { _totalDirectoriesWithDataDownloadFailure = value; }
        }

        public virtual int TotalAtomsWithDataDownloadFailure
        {
            get { return _totalAtomsWithDataDownloadFailure; }
            set { _totalAtomsWithDataDownloadFailure = value; }
        }

        public virtual int TotalAtomsGroupsWithDataDownloadFailure
        {
            get { return _totalAtomsGroupsWithDataDownloadFailure; }
            set { _totalAtomsGroupsWithDataDownloadFailure = value; }
        }

        public virtual int TotalNetworkInterfacesWithDataDownloadFailure
        {
            get { return _totalNetworkInterfacesWithDataDownloadFailure; }
            set { _totalNetworkInterfacesWithDataDownloadFailure = value; }
        }

        public virtual bool IsCommandScheduled
        {
            get { return _isCommandScheduled; }
            set { SetProperty(ref _isCommandScheduled, value); }
        }

        public virtual int TotalConnectedAtoms
        {
            get { return _totalConnectedAtoms; }
            set { SetProperty(ref _totalConnectedAtoms, value); }
        }

        public virtual bool IsDiskCommandEnabled
        {
            get { return _isDiskCommandEnabled; }
            set { SetProperty(ref _isDiskCommandEnabled, value); }
        }

        public virtual bool DirectoriesListError
        {
            get { return _directoriesListError; }
            set
            {
                // SetProperty's result is not checked, so the parent update below is queued on
                // every assignment, even when the value does not change.
                SetProperty(ref _directoriesListError, value);

                // The parent becomes false when no child has an error and true when every child
                // has one. With a mix of children, for example [true, false], neither search
                // returns null and the parent keeps its current value. Assigning the parent runs
                // this same setter one level up.
                Invoker.Invoke(() =>
                {
                    if (Parent == null) return;

                    if (Parent.DirectoriesListError == DirectoriesListError) return;

                    // Skips children that are no longer in the parent's collection. This also
                    // covers a parent whose GetChildrenCollection returns null, so the
                    // FirstElement searches below never run on a null collection.
                    if (!IsObjectExistInParentCollection()) return;

                    var isDirectoriesListCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => x.DirectoriesListError);

                    if (isDirectoriesListCommandCompleted == null)
                        Parent.DirectoriesListError = false;

                    isDirectoriesListCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => !x.DirectoriesListError);

                    if (isDirectoriesListCommandCompleted == null)
                        Parent.DirectoriesListError = true;
                }, true);
            }
        }

        public virtual bool FilesListError
        {
            get { return _filesListError; }
            set
            {
                SetProperty(ref _filesListError, value);

                // Same rule as DirectoriesListError: the parent is cleared when no child has the
                // error, set when all children have it, and left alone for a mix.
                Invoker.Invoke(() =>
                {
                    if (Parent == null) return;

                    if (Parent.FilesListError == FilesListError) return;

                    if (!IsObjectExistInParentCollection()) return;

                    var isFilesListCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => x.FilesListError);

                    if (isFilesListCommandCompleted == null)
                        Parent.FilesListError = false;

                    isFilesListCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => !x.FilesListError);

                    if (isFilesListCommandCompleted == null)
                        Parent.FilesListError = true;
                }, true);
            }
        }

        public virtual bool DirectoriesListCommandCompleted
        {
            get { return _directoriesListCommandCompleted; }
            set
            {
                SetProperty(ref _directoriesListCommandCompleted, value);

                Invoker.Invoke(() =>
                {
                    if (Parent == null) return;

                    if (Parent.DirectoriesListCommandCompleted == DirectoriesListCommandCompleted) return;

                    if (!IsObjectExistInParentCollection()) return;

                    // A single incomplete child is enough to make the parent incomplete, so that
                    // case returns without scanning the siblings.
                    if (!DirectoriesListCommandCompleted)
                    {
                        Parent.DirectoriesListCommandCompleted = false;

                        return;
                    }

                    // The parent becomes complete only when no child is still incomplete. For
                    // example, with three children where two are complete, setting the third to
                    // true finds no incomplete child and marks the parent complete, which can then
                    // complete the grandparent.
                    var isDirectoriesListCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => !x.DirectoriesListCommandCompleted);

                    if (isDirectoriesListCommandCompleted == null)
                        Parent.DirectoriesListCommandCompleted = true;
                    else
                        Parent.DirectoriesListCommandCompleted = false;
                }, true);
            }
        }

        public virtual bool FilesListCommandCompleted
        {
            get { return _filesListCommandCompleted; }
            set
            {
                // The list flag is one input to UpdateDownloadStatus, so a change here
                // re-evaluates the all/partial flags before the value is pushed to the parent.
                if (SetProperty(ref _filesListCommandCompleted, value))
                    UpdateDownloadStatus();

                Invoker.Invoke(() =>
                {
                    if (Parent == null) return;

                    if (Parent.FilesListCommandCompleted == FilesListCommandCompleted) return;

                    if (!IsObjectExistInParentCollection()) return;

                    if (!FilesListCommandCompleted)
                    {
                        Parent.FilesListCommandCompleted = false;

                        return;
                    }

                    var isFilesListCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => !x.FilesListCommandCompleted);

                    if (isFilesListCommandCompleted == null)
                        Parent.FilesListCommandCompleted = true;
                    else
                        Parent.FilesListCommandCompleted = false;
                }, true);
            }
        }

        public virtual bool FilesDataCommandCompleted
        {
            get { return _filesDataCommandCompleted; }
            set
            {
                // The event fires only on a change to true, never on a reset to false or a
                // repeated true. A throwing handler is caught and traced, so the parent update
                // below still runs.
                if (SetProperty(ref _filesDataCommandCompleted, value))
                {
                    if (value)
                    {
                        try { CurrentDownloadCompleted?.Invoke(null, this); } catch (Exception e) { Trace.WriteLine($"CurrentDownloadCompleted: {e.Message}"); }
                    }
                }

                Invoker.Invoke(() =>
                {
                    if (Parent == null) return;

                    if (Parent.FilesDataCommandCompleted == FilesDataCommandCompleted) return;

                    if (!IsObjectExistInParentCollection()) return;

                    // Same shape as the other completion flags: a false child makes the parent
                    // false at once, and true needs every sibling to be complete. When the parent
                    // turns true, its own event fires too.
                    if (!FilesDataCommandCompleted)
                    {
                        Parent.FilesDataCommandCompleted = false;

                        return;
                    }

                    var isFilesDataCommandCompleted =
                        Parent.GetChildrenCollection().FirstElement(x => !x.FilesDataCommandCompleted);

                    if (isFilesDataCommandCompleted == null)
                        Parent.FilesDataCommandCompleted = true;
                    else
                        Parent.FilesDataCommandCompleted = false;
                }, true);
            }
        }

        public virtual bool? AllFilesDownloaded
        {
            get { return _allfilesDownloaded; }
            set { SetProperty(ref _allfilesDownloaded, value); }
        }

        public virtual bool? FilesPartiallyDownloaded
        {
            get { return _filesPartiallyDownloaded; }
            set { SetProperty(ref _filesPartiallyDownloaded, value); }
        }

        #endregion

        #region "Public Methods"

        public void EnableDiskCommand(bool enable)
        {
            IsDiskCommandEnabled = enable;
        }

        public void ScheduleCommand(bool enable)
        {
            IsCommandScheduled = enable;
        }

        /// <summary>
        /// Creates the stopwatch on first use. The byte count is zeroed before Restart, so the
        /// speed reads 0 rather than old bytes over the new, near-zero elapsed time.
        /// </summary>
        public void RestartAverageNetworkSpeedMeasurement()
        {
            if (AverageNetworkSpeedStopWatch == null)
                AverageNetworkSpeedStopWatch = new Stopwatch();

            AverageBytesReceived = Decimal.Zero;

            AverageNetworkSpeedStopWatch.Restart();
        }

        /// <summary>
        /// Stops the stopwatch and zeroes its elapsed time without starting it again, so
        /// IsAverageNetworkSpeedMeasurementStarted is false until the next restart.
        /// </summary>
        public void ResetAverageNetworkSpeedMeasurement()
        {
            AverageNetworkSpeedStopWatch?.Reset();

            AverageBytesReceived = Decimal.Zero;
        }

        /// <summary>
        /// Recomputes from the current elapsed time without changing the byte count. This lets the
        /// figure fall while no new bytes arrive; for example, 1,000 bytes reads 500 bytes per
        /// second at 2 seconds and 250 at 4 seconds.
        /// </summary>
        public void UpdateAverageNetworkSpeed()
        {
            if (AverageNetworkSpeedStopWatch?.Elapsed.TotalSeconds > 0)
                AverageNetworkSpeedInBytesPerSecond = (double) AverageBytesReceived /
                                                      AverageNetworkSpeedStopWatch.Elapsed.TotalSeconds;
            else
                AverageNetworkSpeedInBytesPerSecond = 0d;
        }

        /// <summary>
        /// Restarts the static stopwatch shared by all instances, so calling this on one object
        /// also moves the time base for every other object's real-time speed.
        /// </summary>
        public void RestartRealTimeNetworkSpeedMeasurement()
        {
            if (RealTimeNetworkSpeedStopWatch == null)
                RealTimeNetworkSpeedStopWatch = new Stopwatch();

            RealTimeBytesReceived = Decimal.Zero;

            RealTimeNetworkSpeedStopWatch.Restart();
        }

        public void ResetRealTimeNetworkSpeedMeasurement()
        {
            RealTimeNetworkSpeedStopWatch?.Reset();

            RealTimeBytesReceived = Decimal.Zero;
        }

        public void UpdateRealTimeNetworkSpeed()
        {
            if (RealTimeNetworkSpeedStopWatch?.Elapsed.TotalSeconds > 0)
                RealTimeNetworkSpeedInBytesPerSecond = (double) RealTimeBytesReceived /
                                                       RealTimeNetworkSpeedStopWatch.Elapsed.TotalSeconds;
            else
                RealTimeNetworkSpeedInBytesPerSecond = 0d;
        }

        /// <summary>
        /// Membership is checked with Equals against each child. It returns false for a missing
        /// parent, a null child collection, or a detached object, and those cases stop flag
        /// propagation.
        /// </summary>
        public virtual bool IsObjectExistInParentCollection()
        {
            if (Parent == null) return false;

            var children = Parent.GetChildrenCollection();

            if (children == null) return false;

            var child = children.FirstElement(x => x.Equals(this));

            if (child == null) return false;

            return true;
        }

        /// <summary>
        /// Reads the backing fields directly. While the list is incomplete, any downloaded file
        /// means partial, and otherwise both flags are null (unknown). Once the list is complete: 0
        /// total files means all downloaded; 10 of 10 means all; 4 of 10 means partial; 0 of 10
        /// sets both flags false.
        /// </summary>
        protected virtual void UpdateDownloadStatus()
        {
            if (!_filesListCommandCompleted)
            {
                if (_totalFilesDownloaded > Decimal.Zero)
                {
                    AllFilesDownloaded = false;
                    FilesPartiallyDownloaded = true;
                }
                else
                {
                    AllFilesDownloaded = null;
                    FilesPartiallyDownloaded = null;
                }
            }
            else
            {
                // An empty or non-positive file count is treated as fully downloaded once listing
                // has finished.
                if (_totalFiles <= Decimal.Zero)
                {
                    FilesPartiallyDownloaded = false;
                    AllFilesDownloaded = true;
                }
                else if (_totalFilesDownloaded > Decimal.Zero)
                {
                    // Uses >=, so a downloaded count above the total still counts as complete
                    // instead of partial.
                    if (_totalFilesDownloaded >= _totalFiles)
                    {
                        FilesPartiallyDownloaded = false;
                        AllFilesDownloaded = true;
                    }
                    else
                    {
                        AllFilesDownloaded = false;
                        FilesPartiallyDownloaded = true;
                    }
                }
                else
                {
                    FilesPartiallyDownloaded = false;
                    AllFilesDownloaded = false;
                }
            }
        }

        #endregion

        #region Virtual/Abstract Methods

        /// <summary>
        /// Bit flags that can be combined. AtomsAndAbove is Atoms | AtomsGroups | NetworkInterfaces
        /// | NetworkInterfaceGroups. All_Download covers every value from Files through Download
        /// but leaves out InvalidDirectories and InvalidFiles.
        /// </summary>
        [Flags]
        public enum SelectionType
        {
            None = 0,
            Files = 0b0000000001,
            Directories = 0b0000000010,
            Atoms = 0b0000000100,
            AtomsGroups = 0b0000001000,
            NetworkInterfaces = 0b0000010000,
            NetworkInterfaceGroups = 0b0000100000,
            Download = 0b0001000000,
            InvalidDirectories = 0b0010000000,
            InvalidFiles = 0b0100000000,

            AtomsAndAbove = 0b0000111100,
            All_Download = 0b0001111111,
        }

        public virtual bool IsAtomExist(Atom atomQuey)
        {
            return false;
        }

        /// <summary>
        /// The base returns false rather than null. Overrides can return null through the nullable
        /// result.
        /// </summary>
        public virtual bool? Select(TimePeriodCollection timePeriodCollection, SelectionType selectionType)
        {
            return false;
        }

        public virtual bool? SelectAtom(TimePeriodCollection timePeriodCollection)
        {
            return false;
        }

        public virtual void UnselectAtom()
        {
        }

        public virtual void Unselect(SelectionType selectionType)
        {
        }

        public virtual bool IsFilesListCompleted()
        {
            return false;
        }

        /// <summary>
        /// The base returns null, so a parent that does not override this never takes updates from
        /// its children: IsObjectExistInParentCollection returns false and the propagation lambdas
        /// exit early.
        /// </summary>
        public virtual IEnumerable<BaseAtomObject> GetChildrenCollection()
        {
            return null;
        }

        public virtual IEnumerable<Atom> GetAllDescendentAtoms()
        {
            return null;
        }

        /// <summary>
        /// The selected count and size must always be zero. The four downloaded and not-downloaded
        /// selection counters are checked only when the Download bit is set. For example, Files
        /// alone with SelectedFilesDownloadedCount = 5 still returns true, while Files | Download
        /// returns false.
        /// </summary>
        public virtual bool IsSelectionCountClear(SelectionType selectionType)
        {
            if (SelectedFilesCount != Decimal.Zero)
                return false;

            if (SelectedFilesSizeInBytes != Decimal.Zero)
                return false;

            if ((selectionType & SelectionType.Download) == SelectionType.Download)
            {
                if (SelectedFilesDownloadedCount != Decimal.Zero)
                    return false;

                if (SelectedFilesDownloadedSizeInBytes != Decimal.Zero)
                    return false;

                if (SelectedFilesNotDownloadedSizeInBytes != Decimal.Zero)
                    return false;

                if (SelectedFilesNotDownloadedCount != Decimal.Zero)
                    return false;
            }

            return true;
        }
        #endregion Virtual/Abstract Methods
    }
}
