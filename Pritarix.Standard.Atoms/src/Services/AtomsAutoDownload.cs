/*
 * Runs a timed, repeating download of recent file data from every connected atom in the first PC's
 * network interface group, and can stop it on request. StartDownload fires a one-shot timer at
 * once; each OnUpdateTimer pass starts a download task for each eligible atom that is not busy,
 * then re-arms the timer. The time window runs from EndTime back TotalMinutes minutes and is built
 * once, on the first active pass. KillDownloadTimer sets CancelDownload so passes stop re-arming,
 * disposes the timer, and awaits every collected task. CancelDownloadAndExecuteAction runs that
 * shutdown once and then calls an action.
 */
using System;
using Pritarix.Standard.Atoms.Models;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pritarix.Standard.ExtensionsUtils;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.Services
{
    // ReSharper disable once InconsistentNaming
    public class AtomsAutoDownload
    {
        #region Properties & Member Variables

        /// <summary>
        /// Built lazily by CreateTimePeriodCollection on the first active timer pass and passed
        /// unchanged to every download started afterwards.
        /// </summary>
        public TimePeriodCollection TimePeriodCollection { get; set; }
        public DateTime EndTime { get; set; }
        public double TotalMinutes { get; set; } = -1; // until this is set to something different than -1 in the code, timer is not going to do anything
                                                                    // after this has been set to something other than -1 then the timer is going to start downloading
        public int UpdateIntervalInMS { get; set; } = 5000;
        /// <summary>
        /// One-shot timer with no period; every pass re-arms it with Change, so passes never
        /// overlap.
        /// </summary>
        protected System.Threading.Timer UpdateDownloadTimer { get; set; }
        /// <summary>
        /// Starts false in the constructor and is set true only by KillDownloadTimer; nothing in
        /// this class clears it, so a cancelled instance stops for good.
        /// </summary>
        public bool CancelDownload { get; protected set; }

        /// <summary>
        /// Holds each started download task and, on shutdown, the timer-exit wait, so
        /// KillDownloadTimer can await them all together.
        /// </summary>
        protected List<Task> DownloadTaskList { get; set; }

        /// <summary>
        /// Non-null only while a cancellation started by CancelDownloadAndExecuteAction is still
        /// running, which blocks a second one.
        /// </summary>
        protected Task KillDownloadTimerTask { get; set; }
        /// <summary>
        /// Only the first entry of PcCollection is ever used for finding atoms.
        /// </summary>
        public PcGroup PcGroup { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Does not start the timer; StartDownload must be called afterwards. A null pcGroup leaves
        /// atoms null, so the reset loop is skipped.
        /// </summary>
        public AtomsAutoDownload(PcGroup pcGroup, DateTime endTime, double totalMinutes)
        {
            EndTime = endTime;
            TotalMinutes = totalMinutes;
            CancelDownload = false;
            
            PcGroup = pcGroup;

            DownloadTaskList = new List<Task>();

            // Reset the DataCommandCompleted because we
            // want to start this process all over again
            var atoms =  PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.GetAllDescendentAtoms();
            if (atoms != null && atoms.Count() > 0)
            {
                foreach (var atom in atoms.GetList())
                    if (atom != null)
                    {
                        atom.IsFileDataLastCommandSent = false;
                        atom.FilesDataCommandCompleted = false;
                        // let us unselect them for now
                        atom.Unselect(BaseAtomObject.SelectionType.All_Download);
                    }
            }
        }

        public void StartDownload()
        {
            // A due time of 0 runs the first pass at once, and Timeout.Infinite means it fires
            // only once unless OnUpdateTimer re-arms it.
            UpdateDownloadTimer = new Timer(OnUpdateTimer, this, 0, Timeout.Infinite);
        }
        #endregion

        #region Methods

        private void CreateTimePeriodCollection()
        {
            TimePeriodCollection timePeriodCollection = new TimePeriodCollection();

            Pritarix.Standard.Models.DatesTimes.MarkersCollection markersCollection = new Pritarix.Standard.Models.DatesTimes.MarkersCollection();
            // The window ends at EndTime and starts TotalMinutes earlier; for example, EndTime
            // 12:00 with TotalMinutes 30 gives 11:30 to 12:00.
            Pritarix.Standard.Models.DatesTimes.Marker downloadMarker = new Pritarix.Standard.Models.DatesTimes.Marker(EndTime.AddMinutes(-TotalMinutes) , EndTime, "");

            markersCollection.AddMarker(downloadMarker);

            TimePeriodCollection = markersCollection.GetTimePeriodCollection();
        }
        protected async Task KillDownloadTimer(bool waitForTimerToExit = false, int iTimeoutInMilliseconds = 4000)
        {
            // Set first, so a pass already running returns at its next check instead of starting
            // more downloads.
            CancelDownload = true;

            // Pause All tasks for each network
            // no longer need to start commands if they
            // are on this list
            // this is more important than might at first
            // appear to be
            PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.ScheduleCommand(false, true, false);

            Task<bool> timeOutTask = null;
            if (UpdateDownloadTimer != null)
            {
                try
                {
                    if (waitForTimerToExit)
                    {
                        // Dispose(WaitHandle) signals the event only after queued callbacks
                        // finish; the wait on it is bounded by iTimeoutInMilliseconds.
                        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
                        UpdateDownloadTimer.Dispose(autoResetEvent);
                        timeOutTask = autoResetEvent.WaitOneAsync(iTimeoutInMilliseconds);
                    }
                    else
                    {
                        UpdateDownloadTimer.Dispose();
                    }

                    UpdateDownloadTimer = null;
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine($"KillDownloadTimer: {ex.Message}");
                }

                // here we wait for any currently running commands to allow them to cancel
                var atoms = PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.GetAllDescendentAtoms();
                if (atoms != null && atoms.Count() > 0)
                {
                    foreach (var atom in atoms.GetList())
                    {
                        if (atom == null)
                            continue;

                        // Atoms are waited on one after another, each checked every 100 ms until
                        // it reports no command in progress.
                        while (atom.IsCommandInProgress)
                        {
                            await Task.Delay(100);
                        }
                    }
                }


                // When the list exists, the timer wait joins the WhenAll below rather than being
                // awaited alone.
                if (timeOutTask != null)
                {
                    if (DownloadTaskList == null)
                        await timeOutTask;
                    else
                    {
                        DownloadTaskList.Add(timeOutTask);
                        Trace.WriteLine($"Added Timer Task to the list of download tasks. Total Tasks= {DownloadTaskList.Count()}");
                    }
                }

                if (DownloadTaskList != null && DownloadTaskList.Count > 0)
                {
                    var downloadTaskArray = DownloadTaskList.ToArray();

                    if (downloadTaskArray != null && downloadTaskArray.Count() > 0)
                    {
                        Trace.WriteLine($"Waiting for {downloadTaskArray.Count()} download tasks to exit");

                        // If any download faulted, WhenAll rethrows here, the disposal loop is
                        // skipped and the returned task ends faulted.
                        await Task.WhenAll(downloadTaskArray);

                        Trace.WriteLine($"{downloadTaskArray.Count()} download tasks completed");

                        // Every task here has completed, which Task.Dispose requires.
                        foreach (var task in downloadTaskArray)
                            task.Dispose();
                    }

                    downloadTaskArray = null;
                }
            }
        }

        protected async void OnUpdateTimer(object state)
        {
            if (TotalMinutes == -1) // -1 means wait till download clicked again
                UpdateDownloadTimer?.Change(UpdateIntervalInMS, Timeout.Infinite);
            else
            { 
                // Returning without calling Change leaves the timer unarmed, so no further passes
                // run.
                if (CancelDownload)
                    return;

                // With TotalMinutes 0 the collection is not built and stays null when handed to
                // the downloads.
                if (TimePeriodCollection == null && TotalMinutes != 0)
                    CreateTimePeriodCollection();

                try
                {
                    // Gather up all of the current atoms,
                    // see if they have any data commands
                    // outstanding, or not and start new commands
                    // for any atoms that might be without new commands
                    var atoms = PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.GetAllDescendentAtoms();
                    if (atoms != null && atoms.Count() > 0)
                    {
                        foreach (var atom in atoms.GetList())
                        {
                            if (CancelDownload)
                                return;
                            if (atom == null)
                                continue;

                            // Busy atoms and atoms with a directory-list error are skipped, so
                            // each pass only starts work for idle atoms; later passes retry the
                            // ones that are not yet completed.
                            if (atom.IsCommandScheduled || atom.IsCommandInProgress || atom.DirectoriesListError) 
                                continue;

                            if (atom.FilesDataCommandCompleted || string.IsNullOrWhiteSpace(atom.SerialNumber) || !atom.IsConnected)
                                continue;

                            atom.Unselect(BaseAtomObject.SelectionType.All_Download);
                            Trace.WriteLine($"{atom.SerialNumber} started download of last {TotalMinutes} minutes of data");

                            // Awaiting StartNew only unwraps the outer task and yields the inner
                            // Task<bool>; the download itself keeps running while the loop moves
                            // on to the next atom.
                            var downloadTask = await Task.Factory.StartNew(DownloadTask);

                            Trace.WriteLine($"Adding Download Task of last {TotalMinutes} minutes of data for Atom {atom.SerialNumber}");

                            DownloadTaskList.Add(downloadTask);

                            Trace.WriteLine($"Added Download Task of last {TotalMinutes} minutes of data for Atom {atom.SerialNumber}. Total Tasks= {DownloadTaskList.Count()}");


                            // Captures this iteration's atom; the foreach variable is fresh per
                            // iteration, so each task downloads its own atom.
                            async Task<bool> DownloadTask()
                            {
                                return await AtomsCommand.DownloadFilesData(atom, BaseAtomObject.SelectionType.None, TimePeriodCollection);
                            }
                        }
                    }
                    // Re-armed only after a pass finishes without an exception, so the interval
                    // counts from the end of the pass.
                    UpdateDownloadTimer?.Change(UpdateIntervalInMS, Timeout.Infinite);

                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine($"OnUpdateTimer: {ex.Message}");
                }
            }
        }
        public void CancelDownloadAndExecuteAction(Action action)
        {
            Trace.WriteLine("CancelDownloadAndExecuteAction called");
            if (KillDownloadTimerTask != null)
            {
                Trace.WriteLine("CancelDownloadAndExecuteAction called again but we already are waiting for download to cancel");
                return;
            }


            // Uses a 10 second timer wait instead of the 4000 ms default.
            KillDownloadTimerTask = KillDownloadTimer(waitForTimerToExit: true, iTimeoutInMilliseconds: 10000);

            // ContinueWith with no options runs whether the shutdown succeeded or faulted, so the
            // field is cleared and the action always runs.
            KillDownloadTimerTask.ContinueWith(task1 =>
            {
                KillDownloadTimerTask = null;
                action.Invoke();

            });
        }
        #endregion
    }
}
