/*
 * Builds the view's time markers from the date ranges of the selected atoms' directories or files,
 * clipped to the displayed or full range. When one atom is selected the markers are the union of
 * its periods; when several are selected they are the spans every atom covers.
 * ComputeTimeWindowsAsync drives a run: it sets atom selection from each row's ignore flag,
 * fetches file lists through AtomsFilesListRange when files are the unit, then calls
 * ComputeTimeWindows. Markers can also come from AddMarkersRange or from a text file through
 * ImportAndSetTimeRanges, and these paths then call SelectAllFilesInMarkers when
 * SelectFilesWhenMarkersUpdated is on. The CheckAndUpdate methods turn command, atom and marker
 * state into the flags that enable commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Itenso.TimePeriod;
using Pritarix.Standard;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Models.DatesTimes;

namespace Pritarix.Standard.Atoms.ViewModels
{
    public partial class AtomsCommonTimesViewModel : BaseViewModel
    {
        #region MF-Public-Methods

        public void AddDemoMarkers()
        {
            if (MarkersRangeCollection?.Markers?.Count > 0)
            {
                return;
            }

            return;
        }

        /// <summary>
        /// Removes every marker; the compute and import paths call it before rebuilding the marker
        /// set.
        /// </summary>
        public void ClearMarkersRangeCollection()
        {
            MarkersRangeCollection.RemoveAllMarkers();
        }

        /// <summary>
        /// Merges a new range into the existing markers. The new range and every current marker go
        /// into one collection, and TimePeriodCombiner reduces it to the union of overlapping
        /// spans. For example, markers 10:00–11:00 and 13:00–14:00 plus a new range 10:30–13:30
        /// become a single marker 10:00–14:00.
        /// </summary>
        public void AddMarkersRange(DateTime startDateTime, DateTime endDateTime)
        {

            var addPeriodsCollection = new TimePeriodCollection() {
                new TimeRange(startDateTime, endDateTime)
            };


            if (MarkersRangeCollection?.Markers != null)
            {
                if (MarkersRangeCollection?.Markers?.Count > 0)
                {
                    foreach (var markerToAdd in MarkersRangeCollection?.Markers?.GetList() )
                    {
                        if (markerToAdd != null && addPeriodsCollection != null)
                        {
                            addPeriodsCollection.Add(new TimeRange(markerToAdd.StartDate, markerToAdd.EndDate));
                        }
                    }
                }
            }

            var timePeriodCombiner = new TimePeriodCombiner<TimeRange>();
            ITimePeriodCollection combinedPeriods = timePeriodCombiner.CombinePeriods(addPeriodsCollection);

            // Old markers are removed only after combining, so they are replaced by the merged set
            // rather than kept beside it.
            MarkersRangeCollection.RemoveAllMarkers();
            foreach (var period in combinedPeriods)
            {
                if (period != null)
                {
                    var marker = new Marker(period.Start, period.End);
                    MarkersRangeCollection.AddMarker(marker);
                }
            }

            // Applies the updated markers to the file download selection when the view option asks
            // for it.
            if (SelectFilesWhenMarkersUpdated)
            {
                SelectAllFilesInMarkers();
            }


        }

        /// <summary>
        /// Passes the flag on to the network interfaces group; nothing happens when that group is
        /// null.
        /// </summary>
        public void EnableDiskCommand(bool enable)
        {
            NetworkInterfacesGroup?.EnableDiskCommand(enable);
        }

        /// <summary>
        /// Runs one full time-window computation. The in-progress flag makes a second call return
        /// at once while a run is active. Disk commands stay disabled for the run, and both the
        /// flag and the disk commands are restored at its end.
        /// </summary>
        public async Task ComputeTimeWindowsAsync()
        {
            if (IsComputeCommonTimeWindowsInProgress)
            {
                return;
            }

            EnableDiskCommand(false);
            IsComputeCommonTimeWindowsInProgress = true;


            // Markers are cleared first, so a markers-based mode would have no range to work on
            // and is switched to the displayed range.
            ClearMarkersRangeCollection();

            if (ComputeTimeWindowMode == OperationRange.MarkersRange)
            {
                ComputeTimeWindowMode = OperationRange.DisplayedRange;
            }

            var fileListSuccess = true;

            // Selection mirrors the ignore flags: ignored atoms are unselected and the rest are
            // selected. ComputeTimeWindows and the selection-based file listing both read this
            // selection.
            foreach (var a in CommonTimesViewModelCollection.GetList())
            {
                if (a != null)
                {
                    if (a.IgnoreInComputeTimeWindow)
                    {
                        a.Atom.UnselectAtom();
                    } else
                    {
                        a.Atom.SelectAtom();
                    }

                }
            }

            // File-level windows need file lists, which are fetched for the current mode's range
            // using the atom selection just set. Directory mode skips this and keeps
            // fileListSuccess true.
            if (ComputeTimeWindowsObjectType == ObjectType.File)
            {
                fileListSuccess = await AtomsFilesListRange(false,ComputeTimeWindowMode,useSelection: true);
            }

            // When the listing fails, the markers stay empty because they were cleared above.
            if (fileListSuccess)
            {
                ComputeTimeWindows();
            }


            // The temporary selection is undone for every atom, whether or not the computation
            // ran.
            foreach (var a in CommonTimesViewModelCollection.GetList())
            {
                a?.Atom?.UnselectAtom();
            }

            IsComputeCommonTimeWindowsInProgress = false;
            EnableDiskCommand(true);


        }

        /// <summary>
        /// Compute common multi-date ranges for a range according to the <paramref name="computeTimeWindowMode"/>
        /// </summary>
        /// <param name="computeTimeWindowMode"></param>
        private void ComputeTimeWindows(OperationRange? computeTimeWindowMode = null)
        {

            // Markers are about to be cleared, so a markers-based mode is turned into the
            // displayed range.
            if (ComputeTimeWindowMode == OperationRange.MarkersRange)
            {
                ComputeTimeWindowMode = OperationRange.DisplayedRange;
            }


            // A null argument falls back to the property; the full-range check below reads the
            // property itself.
            if (computeTimeWindowMode == null)
            {
                computeTimeWindowMode = ComputeTimeWindowMode;
            }

            // The window defaults to MinDate..MaxDate. FullRange widens it to every representable
            // DateTime, so no directory or file is clipped.
            var computeEndDateTime = MaxDate;
            var computeStartDateTime = MinDate;

            if (ComputeTimeWindowMode == OperationRange.FullRange)
            {
                computeStartDateTime = DateTime.MinValue;
                computeEndDateTime = DateTime.MaxValue;
            }

            ClearMarkersRangeCollection();


            TimeSpan totalSpan;

            // A reversed window (MaxDate before MinDate) yields no markers. File selection is
            // still refreshed so that it follows the now empty marker set.
            if (computeEndDateTime >= computeStartDateTime)
            {
                totalSpan = computeEndDateTime - computeStartDateTime;
            } else
            {
                if (SelectFilesWhenMarkersUpdated)
                {
                    SelectAllFilesInMarkers();
                }

                return;
            }

            var tp = new TimePeriodCollection();
            DateTime intersectStartDateTime, intersectEndDateTime;

            // Counts selected atoms that own at least one directory. This count, not the number of
            // periods, chooses between the union path and the intersection path below.
            var totalSelectedAtoms = 0;

            foreach (var a in CommonTimesViewModelCollection.GetList())
            {
                if (a != null && a.Atom.Selected != false)
                {

                    var allAtomDirectories = a.Atom.AtomDirectories?.GetList();

                    if (allAtomDirectories != null && allAtomDirectories.Count > 0)
                    {
                        totalSelectedAtoms += 1;

                        foreach (var dir in allAtomDirectories)
                        {
                            // The overlap test is inclusive at both ends. A directory ending
                            // exactly at the window start still contributes a zero-length range at
                            // that instant.
                            if (dir != null && dir.StartDate <= computeEndDateTime && dir.EndDate >= computeStartDateTime)
                            {
                                // Directory mode uses each directory's span. File mode uses the
                                // directory only for this overlap test and then adds each valid
                                // file inside it.
                                if (ComputeTimeWindowsObjectType == ObjectType.Directory)
                                {
                                    // Clips the span to the window: a window of 09:00–17:00 and a
                                    // directory of 07:00–10:00 give 09:00–10:00.
                                    intersectStartDateTime = dir.StartDate;
                                    intersectEndDateTime = dir.EndDate;
                                    if (dir.StartDate <= computeStartDateTime)
                                    {
                                        intersectStartDateTime = computeStartDateTime;
                                    }

                                    if (dir.EndDate >= computeEndDateTime)
                                    {
                                        intersectEndDateTime = computeEndDateTime;

                                    }
                                    tp?.Add(new TimeRange(intersectStartDateTime, intersectEndDateTime));
                                }
                                else   // File Objects
                                {
                                    foreach (var file in dir.AtomFiles.GetList())
                                    {
                                        // Files not marked valid are skipped, so their time does
                                        // not count as covered.
                                        if (file != null && file.StartDate <= computeEndDateTime && file.EndDate >= computeStartDateTime && file.IsFileValid)
                                        {
                                            intersectStartDateTime = file.StartDate;
                                            intersectEndDateTime = file.EndDate;
                                            if (file.StartDate <= computeStartDateTime)
                                            {
                                                intersectStartDateTime = computeStartDateTime;
                                            }

                                            if (file.EndDate >= computeEndDateTime)
                                            {
                                                intersectEndDateTime = computeEndDateTime;
                                            }

                                            tp?.Add(new TimeRange(intersectStartDateTime, intersectEndDateTime));
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // With one atom there is nothing to intersect against, so its periods are merged into
            // their union. For example, files 08:00–09:00 and 08:30–10:00 become one marker
            // 08:00–10:00.
            if (totalSelectedAtoms == 1)
            {
                var combiner = new TimePeriodCombiner<TimeRange>();
                ITimePeriodCollection p3 = combiner.CombinePeriods(tp);
                foreach (ITimePeriod period in p3)
                {
                    if (period != null)
                    {
                        var marker = new Marker(period.Start, period.End);
                        MarkersRangeCollection.AddMarker(marker);
                    }
                }

                if (SelectFilesWhenMarkersUpdated)
                {
                    SelectAllFilesInMarkers();
                }

                return;
            }

            // When no selected atom has directories, the markers stay empty and file selection is
            // not touched.
            if (totalSelectedAtoms == 0)
            {
                return;
            }

            // First pass over every atom's periods together: the intersector keeps the spans where
            // at least two periods overlap, whichever atoms they come from. These spans are the
            // starting set for the per-atom narrowing below.
            var a1 = new TimePeriodIntersector<TimeRange>();
            ITimePeriodCollection p2 = a1.IntersectPeriods(tp);

            TimePeriodCollection sumPeriodsCollection = new TimePeriodCollection();

            foreach (var period in p2)
            {
                if (period != null && sumPeriodsCollection != null) 
                {
                    sumPeriodsCollection.Add(new TimeRange(period.Start, period.End));
                }

            }

            // Narrows the running result atom by atom by intersecting each atom's clipped periods
            // with it. Example: A 08:00–12:00, B 10:00–14:00 and C 11:00–13:00 give 10:00–13:00
            // from the first pass. A narrows it to 10:00–12:00, B keeps 10:00–12:00, and C leaves
            // 11:00–12:00, the time all three share.
            foreach (var a in CommonTimesViewModelCollection.GetList())
            {
                if (a != null && a.Atom.Selected != false)
                {
                    List<AtomDirectory> allDirectories = a.Atom.AtomDirectories?.GetList();

                    if (allDirectories != null && allDirectories.Count > 0)
                    {

                        // tp is reused as this atom's scratch collection, so the periods gathered
                        // for the previous pass are dropped here.
                        tp.Clear();

                        foreach (var dir in allDirectories)
                        {
                            if (dir != null && dir.StartDate <= computeEndDateTime && dir.EndDate >= computeStartDateTime)
                            {
                                if (ComputeTimeWindowsObjectType == ObjectType.Directory)
                                {
                                    intersectStartDateTime = dir.StartDate;
                                    intersectEndDateTime = dir.EndDate;
                                    if (dir.StartDate <= computeStartDateTime)
                                    {
                                        intersectStartDateTime = computeStartDateTime;
                                    }

                                    if (dir.EndDate >= computeEndDateTime)
                                    {
                                        intersectEndDateTime = computeEndDateTime;

                                    }
                                    tp?.Add(new TimeRange(intersectStartDateTime, intersectEndDateTime));
                                }
                                else   // File Objects
                                {
                                    foreach (var file in dir.AtomFiles.GetList())
                                    {
                                        if (file != null && file.StartDate <= computeEndDateTime && file.EndDate >= computeStartDateTime && file.IsFileValid)
                                        {
                                            intersectStartDateTime = file.StartDate;
                                            intersectEndDateTime = file.EndDate;
                                            if (file.StartDate <= computeStartDateTime)
                                            {
                                                intersectStartDateTime = computeStartDateTime;
                                            }

                                            if (file.EndDate >= computeEndDateTime)
                                            {
                                                intersectEndDateTime = computeEndDateTime;
                                            }

                                            tp?.Add(new TimeRange(intersectStartDateTime, intersectEndDateTime));
                                        }
                                    }
                                }
                            }
                        }


                        // Placing the running result next to this atom's periods makes the
                        // intersector return the spans they share.
                        tp?.AddAll(sumPeriodsCollection);
                        var b = new TimePeriodIntersector<TimeRange>();
                        ITimePeriodCollection p21 = b.IntersectPeriods(tp);
                        // The result is replaced rather than appended to, so each atom's pass
                        // works on the output of the previous one.
                        sumPeriodsCollection?.Clear();
                        foreach (var period in p21)
                        {

                            if (period != null && sumPeriodsCollection != null)
                            {
                                sumPeriodsCollection.Add(new TimeRange(period.Start, period.End));
                            }
                        }


                    }
                }
            }



            // Each remaining span becomes a marker; the markers were cleared near the start of
            // this method.
            foreach (ITimePeriod period in sumPeriodsCollection)
            {
                if (period != null)
                {
                    var marker = new Marker(period.Start, period.End);
                    MarkersRangeCollection.AddMarker(marker);
                }
            }

            if (SelectFilesWhenMarkersUpdated)
            {
                SelectAllFilesInMarkers();
            }


            return;
        }

        /// <summary>
        /// Hands the marker spans to the network interfaces group as a Download selection. Without
        /// that group, nothing is selected.
        /// </summary>
        public void SelectAllFilesInMarkers()
        {
            var tp = MarkersRangeCollection.GetTimePeriodCollection();
            if (NetworkInterfacesGroup != null)
            {
                NetworkInterfacesGroup.Select(tp, BaseAtomObject.SelectionType.Download);
            }
        }

        /// <summary>
        /// Older variant that uses the directories of every atom, with no selection, ignore or file
        /// handling. It clips them to MinDate..MaxDate and runs a single intersection, so a span
        /// becomes a marker wherever at least two directories overlap.
        /// </summary>
        [Obsolete]
        public void ComputeTimeWindowsForAtLeastTwoDateRangeIntersecting()
        {

            ClearMarkersRangeCollection();

            var tp = new TimePeriodCollection();
            DateTime intersectStartDateTime, intersectEndDateTime;

            foreach (var a in CommonTimesViewModelCollection.GetList())
            {
                var allDirectories = a.Atom.AtomDirectories.GetList();

                foreach (var dir in allDirectories)
                {
                    if (dir != null && dir.StartDate <= MaxDate && dir.EndDate >= MinDate)
                    {
                        intersectStartDateTime = dir.StartDate;
                        intersectEndDateTime = dir.EndDate;
                        if (dir.StartDate <= MinDate)
                        {
                            intersectStartDateTime = MinDate;
                        }

                        if (dir.EndDate >= MaxDate)
                        {
                            intersectEndDateTime = MaxDate;
                        }
                        tp?.Add(new TimeRange(intersectStartDateTime, intersectEndDateTime));
                    }
                }
            }

            var a1 = new TimePeriodIntersector<TimeRange>();
            ITimePeriodCollection p2 = a1.IntersectPeriods(tp);

            foreach (ITimePeriod period in p2)
            {
                if (period != null)
                {
                    var marker = new Marker(period.Start, period.End);
                    MarkersRangeCollection.AddMarker(marker);
                }
            }
        }

        /// <summary>
        /// Requests file lists for the atoms under the node this view shows and reports success.
        /// The time filter tp depends on the mode: MinDate..MaxDate, the current markers, or null
        /// for any other mode. If there is nothing to list (a reversed displayed range or no
        /// markers), it returns true without running the command, which lets
        /// ComputeTimeWindowsAsync carry on.
        /// </summary>
        public async Task<bool> AtomsFilesListRange(bool? forceFilesList = false, OperationRange? fileListType = null, bool? selectFilesWhenMarkersUpdated = null, bool useSelection = false)
        {
            TimePeriodCollection tp = null;
            if (fileListType == null)
            {
                fileListType = FileListMode;
            }

            if (fileListType == OperationRange.DisplayedRange)
            {
                tp = new TimePeriodCollection();
                if (MaxDate < MinDate)
                {
                    return true;
                }
                tp?.Add(new TimeRange(MinDate, MaxDate));

            }
            else if (fileListType == OperationRange.MarkersRange)
            {
                if (MarkersRangeCollection.IsAnyMarker())
                {
                    tp = MarkersRangeCollection.GetTimePeriodCollection();
                    if (tp == null)
                    {
                        return true;
                    }
                } else
                {
                    return true;
                }
            }

            var success = false;

            // A null argument falls back to the view's SelectFilesWhenMarkersUpdated setting.
            if (selectFilesWhenMarkersUpdated == null)
            {
                selectFilesWhenMarkersUpdated = SelectFilesWhenMarkersUpdated;
            }

            // Nodes are tried in a fixed order and the first non-null one is used; when none is
            // set, success stays false. With useSelection, the selection type covers the node's
            // own level and the levels below it; without it, None is passed.
            var selectionType = BaseAtomObject.SelectionType.None;

            if (NetworkInterfacesGroupNode != null)
            {
                if (useSelection)
                {
                    selectionType = BaseAtomObject.SelectionType.AtomsAndAbove;
                }
                success = await AtomsCommand.FilesList(NetworkInterfacesGroupNode, selectionType, forceFilesList == true, tp);
            } else if (NetworkInterfaceNode != null)
            {
                if (useSelection)
                {
                    selectionType = BaseAtomObject.SelectionType.Atoms | BaseAtomObject.SelectionType.AtomsGroups | BaseAtomObject.SelectionType.NetworkInterfaces;
                }
                success = await AtomsCommand.FilesList(NetworkInterfaceNode, selectionType, forceFilesList == true, tp); 
            } else if ( AtomsGroupNode != null)
            {
                if (useSelection)
                {
                    selectionType = BaseAtomObject.SelectionType.Atoms | BaseAtomObject.SelectionType.AtomsGroups;
                }
                success = await AtomsCommand.FilesList(AtomsGroupNode, selectionType, forceFilesList == true, tp);
            } else if (AtomNode != null)
            {
                if (useSelection)
                {
                    selectionType = BaseAtomObject.SelectionType.Atoms;
                }
                success = await AtomsCommand.FilesList(AtomNode, selectionType, forceFilesList == true, tp);
            }

            // Files are selected from the markers only after a successful listing.
            if (success)
            {

                if (selectFilesWhenMarkersUpdated == true)
                {
                    SelectAllFilesInMarkers(); 
                }
    
            }

            return success;

        }


        /// <summary>
        /// Replaces the markers with ranges read from a text file. Each line holds a date-time and
        /// a whole number of seconds separated by a comma or tab, so a start time with 90 gives a
        /// range ending 90 seconds later. Lines that don't split into exactly two parts, or whose
        /// parts don't parse, add to totalErrors and are skipped. The parsed ranges are merged into
        /// their union before becoming markers.
        /// </summary>
        public bool ImportAndSetTimeRanges(string fullFileName, out int totalTimeRangeImported, out int totalErrors)
        {

            totalTimeRangeImported = 0;
            totalErrors = 0;
            try
            {
                TimePeriodCollection addTimePeriods;

                using (var reader = new StreamReader(fullFileName))
                {
                    string line;
                    char[] rgtab = { ',', '\t' };

                    // Markers are cleared only after the file has opened, so a file that cannot be
                    // opened leaves them untouched. Once it is open, they are cleared even if no
                    // line parses.
                    ClearMarkersRangeCollection();

                    addTimePeriods = new TimePeriodCollection();

                    while ((line = reader.ReadLine()) != null)
                    {

                        Console.WriteLine(line);
                        // A comma or tab inside the date part produces more than two tokens, so
                        // such a line counts as an error.
                        string[] token = line.Split(rgtab);

                        if (token == null || token.Length != 2)
                        {
                            totalErrors += 1;
                        }
                        else
                        {
                            // DateTime.TryParse uses the current culture, so the accepted date
                            // format follows the machine's settings.
                            if (DateTime.TryParse(token[0], out DateTime result))
                            {
                                int totalSecondsParsed;

                                if (int.TryParse(token[1].Trim(), out totalSecondsParsed))
                                {
                                    addTimePeriods?.Add(new TimeRange(result, result.AddSeconds(totalSecondsParsed)));
                                    totalTimeRangeImported += 1;
                                }
                                else
                                {
                                    totalErrors += 1;
                                }

                            }
                            else
                            {
                                totalErrors += 1;
                            }



                        }
                    }
                }

                // When no line was valid, the result is false if any line failed and true for an
                // empty file.
                if (addTimePeriods == null || addTimePeriods.Count <= 0)
                {
                    if (totalErrors > 0)
                    {
                        return false;
                    } else
                    {
                        return true;
                    }
                }

                // Overlapping imported ranges are merged, so for example 10:00 for 3600 s and
                // 10:30 for 3600 s become one marker 10:00–11:30.
                var timePeriodCombiner = new TimePeriodCombiner<TimeRange>();
                ITimePeriodCollection combinedPeriods = timePeriodCombiner?.CombinePeriods(addTimePeriods);

                if (combinedPeriods == null)
                {
                    return false;
                }

                foreach (var period in combinedPeriods)
                {
                    if (period != null)
                    {
                        var marker = new Marker(period.Start, period.End);
                        MarkersRangeCollection.AddMarker(marker);
                    }
                }

                // The view adopts the imported span, from the earliest start to the latest end,
                // only if its range has been neither initialized nor changed by the user.
                if (!DateInitialized && !TimeRangeChangedByUser)
                {
                    MaxDate = combinedPeriods.End;
                    MinDate = combinedPeriods.Start;

                    MaxDate = combinedPeriods.End;
                    MinDate = combinedPeriods.Start;
                }

                if ( SelectFilesWhenMarkersUpdated )
                {
                    SelectAllFilesInMarkers();
                }

            }
            catch (Exception)
            {
                // Any exception, including a file that cannot be opened, returns false; the out
                // counts keep the values reached before it.
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only when a node is present and reports its file list as complete.
        /// </summary>
        public bool IsFileListCompleted()
        {
            if (AtomObjectNode?.IsFilesListCompleted() == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the file-list command's description to match FileListMode; modes other than
        /// displayed and markers get the unrestricted wording.
        /// </summary>
        public void UpdateFilesListRangeCommandDescription()
        {
            if (FileListMode == OperationRange.DisplayedRange)
            {
                FilesListRangeCommandDescription = "Download the file list within the displayed time range from all Atom displayed in rows";
            }
            else if (FileListMode == OperationRange.MarkersRange)
            {
                FilesListRangeCommandDescription = "Download the file list in the selected time periods from all Atom displayed in rows";
            }
            else
            {
                FilesListRangeCommandDescription = "Download the file list from all Atom displayed in rows";
            }
        }

        /// <summary>
        /// Recomputes the command-enabling flags and IsAnyMarker from the current command, atom and
        /// marker state.
        /// </summary>
        public void CheckAndUpdateStates()
        {
            CheckAndUpdateIfComputeTimeWindowsAllowed();
            CheckAndUpdateIfClearMarkersAllowed();
            CheckAndUpdateIfMarkCurrentTimeRangeAllowed();
            UpdateFilesListRangeCommandDescription();
            IsAnyMarker = MarkersRangeCollection?.IsAnyMarker() ?? false;
        }

        /// <summary>
        /// Clearing is allowed only while no command is running or scheduled at either level and at
        /// least one marker exists.
        /// </summary>
        public void CheckAndUpdateIfClearMarkersAllowed()
        {

            if (!IsAnyAtomsCommandInProgress && !IsAnyAtomsCommandScheduled && !IsCommandScheduled && !IsCommandInProgress)
            {
                if (MarkersRangeCollection?.Markers != null && MarkersRangeCollection?.Markers?.Count > 0)
                {
                    IsClearMarkersAllowed = true;

                    return;
                }
            }

            IsClearMarkersAllowed = false;
        }


        /// <summary>
        /// Unlike clearing, marking the current range only needs the marker collection to exist,
        /// even if it is empty.
        /// </summary>
        public void CheckAndUpdateIfMarkCurrentTimeRangeAllowed()
        {
            if (!IsAnyAtomsCommandInProgress && !IsAnyAtomsCommandScheduled && !IsCommandScheduled && !IsCommandInProgress && MarkersRangeCollection?.Markers != null)
            {
                IsMarkCurrentTimeRangeAllowed = true;
                return;
            }

            IsMarkCurrentTimeRangeAllowed = false;
        }

        /// <summary>
        /// Computing is allowed only when nothing is running or scheduled, at least one atom is
        /// connected, and every non-ignored atom is idle and has finished listing its directories.
        /// At least one of those atoms must also own directories. A single atom still listing or
        /// busy disables the command for all.
        /// </summary>
        public void CheckAndUpdateIfComputeTimeWindowsAllowed()
        {

            int totalSelectedAtoms = 0;

            if (IsAnyAtomsCommandInProgress || IsAnyAtomsCommandScheduled || IsCommandScheduled || IsCommandInProgress || TotalConnectedAtoms <= 0 )
            {
                IsComputeTimeWindowsAllowed = false;
                return;
            }

            foreach (var a in CommonTimesViewModelCollection.GetList())
            {
                if (a != null && !a.IgnoreInComputeTimeWindow)
                {
                    if (a.Atom?.IsCommandScheduled == true)
                    {
                        IsComputeTimeWindowsAllowed = false;
                        return;
                    }

                    if (a.Atom?.IsCommandInProgress == true)
                    {
                        IsComputeTimeWindowsAllowed = false;
                        return;
                    }

                    // A row whose Atom is null also fails this test, since null is not true.
                    if (a.Atom?.DirectoriesListCommandCompleted != true)
                    {
                        IsComputeTimeWindowsAllowed = false;
                        return;
                    }

                    if (a.Atom?.AtomDirectories != null && a.Atom?.AtomDirectories.Count > 0)
                    {
                        totalSelectedAtoms += 1;
                    }
                }

            }

            if (totalSelectedAtoms >= 1)
            {
                IsComputeTimeWindowsAllowed = true;
            }
            else
            {
                IsComputeTimeWindowsAllowed = false;
            }
        }

        /// <summary>
        /// Marked obsolete with error set, so any call fails to compile. It mapped counts to the
        /// two nullable flags. With listing incomplete, any download gives partial, otherwise both
        /// are null. With no files, all count as downloaded. Otherwise downloaded &gt;= total means
        /// all, fewer means partial, and none means neither.
        /// </summary>
        [Obsolete("This method is obsolete. AllFilesDownloaded and FilesPartiallyDownloaded is now computed in Model whenever TotalFilesDownloaded, TotalFiles, FilesListCommandCompleted is changed ", true)]
        public void UpdateDownloadStatus()
        {

            if (AtomObjectNode == null)
            {
                return;
            }

            if (FilesListCommandCompleted == false)
            {
                if (AtomObjectNode.TotalFilesDownloaded > 0)
                {
                    AllFilesDownloaded = false;
                    FilesPartiallyDownloaded = true;
                    return;
                } else
                {
                    AllFilesDownloaded = null;
                    FilesPartiallyDownloaded = null;
                    return;
                }
            }

            if (AtomObjectNode.TotalFiles <= 0)
            {
                FilesPartiallyDownloaded = false;
                AllFilesDownloaded = true;
                return;
            }

            if (AtomObjectNode.TotalFilesDownloaded > 0)
            {
                if (AtomObjectNode.TotalFilesDownloaded >= AtomObjectNode.TotalFiles)
                {
                    FilesPartiallyDownloaded = false;
                    AllFilesDownloaded = true;
                    return;
                } else
                {
                    AllFilesDownloaded = false;
                    FilesPartiallyDownloaded = true;
                    return;
                }
            } else
            {
                FilesPartiallyDownloaded = false;
                AllFilesDownloaded = false;
            }
        }

        #endregion
    }
}
