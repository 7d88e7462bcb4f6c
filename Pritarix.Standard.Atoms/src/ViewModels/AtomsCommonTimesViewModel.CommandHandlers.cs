/*
 * Turns user commands into calls on AtomsCommand, aimed at whichever one of four node properties
 * is set, checked in a fixed order: NetworkInterfacesGroupNode, NetworkInterfaceNode,
 * AtomsGroupNode, then AtomNode. The sample-rate and gain handlers add a second step: after the
 * command they write the new choice into every descendant atom and every CommonTimesViewModel,
 * with the directory and file view models below each one. Static flags guard these handlers
 * against reentry and hold display settings shared by all instances. The per-atom methods build an
 * optional time range from the markers or the displayed dates before sending a list, download or
 * delete command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Itenso.TimePeriod;
using Pritarix.Standard.Atoms.Services;

namespace Pritarix.Standard.Atoms.ViewModels
{
  public partial class AtomsCommonTimesViewModel: BaseViewModel
  {
    /// <summary>
    /// Sends a directories-list command to the first non-null node, in the order group of network
    /// interfaces, single interface, atoms group, single atom. If all four are null, nothing is
    /// sent. A null flag counts as false, so only an explicit true forces the listing. As async
    /// void, the caller cannot await or observe completion.
    /// </summary>
    protected async void ExecuteDirectoriesList (bool? forceDirectoriesList)
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.DirectoriesList(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.DirectoriesList(NetworkInterfaceNode, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        return;
      }
      if (AtomsGroupNode != null)
      {
        await AtomsCommand.DirectoriesList(AtomsGroupNode, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.DirectoriesList(AtomNode, BaseAtomObject.SelectionType.None, forceDirectoriesList == true);
        return;
      }
    }

    /// <summary>
    /// Same node order and null handling as ExecuteDirectoriesList, but requests file lists. A null
    /// forceFilesList counts as false.
    /// </summary>
    protected async void ExecuteFilesList (bool? forceFilesList)
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.FilesList(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None, forceFilesList == true);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.FilesList(NetworkInterfaceNode, BaseAtomObject.SelectionType.None, forceFilesList == true);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.FilesList(AtomsGroupNode, BaseAtomObject.SelectionType.None, forceFilesList == true);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.FilesList(AtomNode, BaseAtomObject.SelectionType.None, forceFilesList == true);
      }
    }

    /// <summary>
    /// Downloads data for the first non-null node in the usual order. The combined
    /// InvalidDirectories | InvalidFiles flags pass both selection kinds together in one call, not
    /// one call per kind.
    /// </summary>
    protected async void ExecuteDownloadFiles ()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.DownloadFilesData(NetworkInterfacesGroupNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.DownloadFilesData(NetworkInterfaceNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.DownloadFilesData(AtomsGroupNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.DownloadFilesData(AtomNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
      }
    }

    /// <summary>
    /// Asks for confirmation through CanDeleteWarning before deleting anything. That method returns
    /// false in this class, so the method returns at once unless a derived class overrides it.
    /// </summary>
    protected async void ExecuteDeleteDirectories ()
    {
      // The check comes before the node lookup, so a refused confirmation sends no command to any
      // node.
      if (!CanDeleteWarning())
      {
        return;
      }

      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.DeleteDirectories(NetworkInterfacesGroupNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.DeleteDirectories(NetworkInterfaceNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.DeleteDirectories(AtomsGroupNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.DeleteDirectories(AtomNode,
                                       BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles);
      }
    }

    /// <summary>
    /// Sends a beep to the first non-null node in the usual order, with no selection filter.
    /// </summary>
    protected async void ExecuteBeep ()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.Beep(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.Beep(NetworkInterfaceNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.Beep(AtomsGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.Beep(AtomNode, BaseAtomObject.SelectionType.None);
      }
    }

    /// <summary>
    /// Sends power-off to the first non-null node, with no selection filter. There is no
    /// confirmation step, unlike the delete and format handlers.
    /// </summary>
    protected async void ExecutePowerOff ()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.PowerOff(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.PowerOff(NetworkInterfaceNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.PowerOff(AtomsGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.PowerOff(AtomNode, BaseAtomObject.SelectionType.None);
      }
    }

    /// <summary>
    /// Resets Wi-Fi on the first non-null node. This call takes no selection type, unlike the other
    /// commands.
    /// </summary>
    protected async void ExecuteResetWifi ()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.ResetAtomWifi(NetworkInterfacesGroupNode);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.ResetAtomWifi(NetworkInterfaceNode);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.ResetAtomWifi(AtomsGroupNode);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.ResetAtomWifi(AtomNode);
      }
    }

    /// <summary>
    /// Shares the CanDeleteWarning gate with ExecuteDeleteDirectories. With the base implementation
    /// it never reaches AtomsCommand.QuickFormat.
    /// </summary>
    protected async void ExecuteQuickFormat ()
    {
      if (!CanDeleteWarning())
      {
        return;
      }

      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.QuickFormat(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.QuickFormat(NetworkInterfaceNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.QuickFormat(AtomsGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.QuickFormat(AtomNode, BaseAtomObject.SelectionType.None);
      }
    }
    
    /// <summary>
    /// Stops recording on the first non-null node in the usual order, with no selection filter.
    /// </summary>
    protected async void ExecuteStopRecordingData ()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.StopRecordingData(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.StopRecordingData(NetworkInterfaceNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.StopRecordingData(AtomsGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.StopRecordingData(AtomNode, BaseAtomObject.SelectionType.None);
      }
    }
     
    /// <summary>
    /// Starts recording on the first non-null node in the usual order, with no selection filter.
    /// </summary>
    protected async void ExecuteStartRecordingData ()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        await AtomsCommand.StartRecordingData(NetworkInterfacesGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        await AtomsCommand.StartRecordingData(NetworkInterfaceNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomsGroupNode != null)
      {
        await AtomsCommand.StartRecordingData(AtomsGroupNode, BaseAtomObject.SelectionType.None);
        return;
      }

      if (AtomNode != null)
      {
        await AtomsCommand.StartRecordingData(AtomNode, BaseAtomObject.SelectionType.None);
      }
    }

    /// <summary>
    /// Applies a sample rate in three steps: the device command, then the atom models, then every
    /// view model in the tree.
    /// </summary>
    protected async void ExecuteSetSampleRateCommand (SampleRate sampleRate)
    {
      try
      {
        // DisableUpdateSampleRate is static, so this guard is shared across all instances. Any
        // call that arrives while one is running, from any view model, returns without acting.
        // This early return skips the reset at the end of the method, which is harmless here
        // because the flag is already true.
        if (DisableUpdateSampleRate)
        {
          return;
        }

        // A null rate returns before the flag is set, so the flag stays clear.
        if (sampleRate == null)
        {
          return;
        }

        DisableUpdateSampleRate = true;
        // UNDEFINED is rejected after the flag is set, so the flag must be cleared by hand before
        // returning.
        if (sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
        {
          DisableUpdateSampleRate = false;
          return;
        }

        bool result = false;
        // Uses the same node order as the other handlers, but as an else-if chain that feeds one
        // result. If no node is set, result stays false.
        if (NetworkInterfacesGroupNode != null)
        {
          result = await AtomsCommand.SetSampleRate(NetworkInterfacesGroupNode, sampleRate.SampleRatesChoice);
        }
        else if (NetworkInterfaceNode != null)
        {
          result = await AtomsCommand.SetSampleRate(NetworkInterfaceNode, sampleRate.SampleRatesChoice);
        }
        else if (AtomsGroupNode != null)
        {
          result = await AtomsCommand.SetSampleRate(AtomsGroupNode, sampleRate.SampleRatesChoice);
        }
        else if (AtomNode != null)
        {
          result = await AtomsCommand.SetSampleRate(AtomNode, sampleRate.SampleRatesChoice);
        }

        // The inner try keeps a failure in the model or view update separate in the log from a
        // failure of the device command.
        try
        {
          // Atom models are marked only when the device command reports success. They get
          // PendingUpdate plus the new choice.
          if (result)
          {
            var allAtoms = AtomObjectNode.GetAllDescendentAtoms().GetList();
            foreach (var atom in allAtoms)
            {
              if (atom != null)
              {
                atom.SampleRate.PendingUpdate = true;
                atom.SampleRate.SampleRatesChoice = sampleRate.SampleRatesChoice;
              }
            }
          }
          
          // The view models below are updated whether or not the command succeeded. The selection
          // is copied down three levels: common-times view model, directory view model, file view
          // model.
          var commonTimesViewModelCollection = CommonTimesViewModelCollection.GetList();
          if (commonTimesViewModelCollection == null)
          {
            // This return inside try would skip the reset after the catch blocks, so the flag is
            // cleared here first.
            DisableUpdateSampleRate = false;
            return;
          }
          foreach (var commonTimesViewModel in commonTimesViewModelCollection)
          {
            // Null entries are skipped at every level, so one empty slot does not stop the rest of
            // the tree from being updated.
            if (commonTimesViewModel == null)
            {
              continue;
            }

            commonTimesViewModel.SampleRatesViewModel.SelectedSampleRate = sampleRate;
            commonTimesViewModel.SampleRatesViewModel.PendingUpdate = true;

            var childrenViewModel = commonTimesViewModel.ChildrenViewModel.GetList();
            foreach (var directoryViewModel in childrenViewModel)
            {
              if (directoryViewModel == null)
              {
                continue;
              }

              directoryViewModel.SampleRatesViewModel.SelectedSampleRate = sampleRate;
              directoryViewModel.SampleRatesViewModel.PendingUpdate = true;
              var fileVmList = directoryViewModel.ChildrenViewModel.GetList();
              foreach (var fileViewModel in fileVmList)
              {
                if (fileViewModel == null)
                {
                  continue;
                }
                fileViewModel.SampleRatesViewModel.SelectedSampleRate = sampleRate;
                fileViewModel.SampleRatesViewModel.PendingUpdate = true;
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogManager.WriteAll($"Updating atoms or views with sample rate failed: {ex.Message}", ex.StackTrace, LogMessageType.Error);
        }
      }
      catch (Exception ex)
      {
        LogManager.WriteAll($"Setting sample rate failed: {ex.Message}", ex.StackTrace, LogMessageType.Error);
      }

      // Reached after normal completion or after either catch logs an exception. It releases the
      // guard for the next call.
      DisableUpdateSampleRate = false;
    }
    

    /// <summary>
    /// Mirrors ExecuteSetSampleRateCommand step for step, using the static DisableUpdateGain guard,
    /// the GainsChoice values and the GainsViewModel of each level.
    /// </summary>
    protected async void ExecuteSetGainCommand (Gain gain)
    {
      try
      {
        // The guard is shared by all instances. While a gain update runs, any other call returns
        // here without acting.
        if (DisableUpdateGain)
        {
          return;
        }

        if (gain == null)
        {
          return;
        }

        DisableUpdateGain = true;
        // UNDEFINED is rejected after the guard is raised, so it is lowered again before
        // returning.
        if (gain.GainsChoice == GainsChoice.UNDEFINED)
        {
          DisableUpdateGain = false;
          return;
        }

        bool result = false;
        if (NetworkInterfacesGroupNode != null)
        {
          result = await AtomsCommand.SetGain(NetworkInterfacesGroupNode, gain.GainsChoice);
        }
        else if (NetworkInterfaceNode != null)
        {
          result = await AtomsCommand.SetGain(NetworkInterfaceNode, gain.GainsChoice);
        }
        else if (AtomsGroupNode != null)
        {
          result = await AtomsCommand.SetGain(AtomsGroupNode, gain.GainsChoice);
        }
        else if (AtomNode != null)
        {
          result = await AtomsCommand.SetGain(AtomNode, gain.GainsChoice);
        }

        try
        {
          // Only a successful command marks the atoms' Gain as pending and stores the choice. The
          // view models below are updated either way.
          if (result)
          {
            var allAtoms = AtomObjectNode.GetAllDescendentAtoms().GetList();
            foreach (var atom in allAtoms)
            {
              if (atom != null)
              {
                atom.Gain.PendingUpdate = true;
                atom.Gain.GainsChoice = gain.GainsChoice;
              }
            }
          }
          
          var commonTimesViewModelCollection = CommonTimesViewModelCollection.GetList();
          if (commonTimesViewModelCollection == null)
          {
            // The guard is cleared before this early return because the reset at the end of the
            // method would be skipped.
            DisableUpdateGain = false;
            return;
          }
          foreach (var commonTimesViewModel in commonTimesViewModelCollection)
          {
            if (commonTimesViewModel == null)
            {
              continue;
            }

            commonTimesViewModel.GainsViewModel.SelectedGain = gain;
            commonTimesViewModel.GainsViewModel.PendingUpdate = true;

            var childrenViewModel = commonTimesViewModel.ChildrenViewModel.GetList();
            foreach (var directoryViewModel in childrenViewModel)
            {
              if (directoryViewModel == null)
              {
                continue;
              }

              directoryViewModel.GainsViewModel.SelectedGain = gain;
              directoryViewModel.GainsViewModel.PendingUpdate = true;
              var fileVmList = directoryViewModel.ChildrenViewModel.GetList();
              foreach (var fileViewModel in fileVmList)
              {
                if (fileViewModel == null)
                {
                  continue;
                }
                fileViewModel.GainsViewModel.SelectedGain = gain;
                fileViewModel.GainsViewModel.PendingUpdate = true;
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogManager.WriteAll($"Updating atoms or views with gain failed: {ex.Message}", ex.StackTrace, LogMessageType.Error);
        }
      }
      catch (Exception ex)
      {
        LogManager.WriteAll($"Setting gain failed: {ex.Message}", ex.StackTrace, LogMessageType.Error);
      }

      // Runs after success or after a logged exception, so a failed command does not leave gain
      // updates blocked.
      DisableUpdateGain = false;
    }

     /// <summary>
    /// Select all files in all directories, for the specific atom, within the
    /// markers time range.
    /// </summary>
    /// <param name="atom"></param>
    public void SelectAllFilesInMarkers (Atom atom)
    {
      // Takes the current marker periods and marks the atom's files inside them for download.
      // Whether an empty marker collection selects anything depends on Atom.Select.
      var range = MarkersRangeCollection.GetTimePeriodCollection();
      atom.Select(range, BaseAtomObject.SelectionType.Download);
    }

    /// <summary>
    /// Force Files List for the atom even if never processed before.  This
    /// service is only performed when there is no AtomDirectory for the atom.
    /// </summary>
    /// <param name="atom"></param>
    /// <returns></returns>
    public async Task GetFilesList(Atom atom)
    {
      // A null atom yields true through the ?? operator, so it returns here the same way as an
      // atom whose file list is already complete.
      if (atom?.FilesListCommandCompleted ?? true)
      {
        return;
      }

      // If AtomDirectories is null, the lifted comparison is false, so only TotalFiles <= 0
      // decides. Example: null directories with TotalFiles 5 skips the request, while TotalFiles 0
      // proceeds.
      if (atom.AtomDirectories?.Count <= 0 || atom.TotalFiles <= 0)
      {
        if (atom.TotalConnectedAtoms == 0)
        {
          return;
        }

        // Avoids stacking a new request on an atom that already has a command running or queued.
        if (atom.IsCommandInProgress || atom.IsCommandScheduled)
        {
          return;
        }

        await AtomsCommand.FilesList(atom, BaseAtomObject.SelectionType.None, false);
      }
    }

    /// <summary>
    /// Get Atom Directories when they do not exist and update the Total Count for
    /// the Atom.  This service is only performed when there is no AtomDirectory
    /// for the atom.
    /// </summary>
    /// <param name="atom"></param>
    /// <returns></returns>
    public async void GetAtomDirectories(Atom atom)
    {
      // Holds the command started under the lock so it can be awaited after the lock is released,
      // because C# does not allow await inside a lock body.
      Task<bool> task = null;
      if (atom == null)
      {
        return;
      }
      // The completion, count and busy checks and the start of the command all happen while
      // holding the atom's CommandLock. Another caller locking the same object cannot interleave
      // between the check and the send.
      lock (atom.CommandLock)
      {
        if (atom.DirectoriesListCommandCompleted)
        {
          if (!atom.DirectoriesListCommandCompleted)
          {
            LogManager.WriteAll("Atom is null so cannot retrieve directories for Atom", "", LogMessageType.Verbose);
          }
          return;
        }

        // As in GetFilesList, a null AtomDirectories makes the first test false, leaving
        // TotalDirectories <= 0 to decide.
        if (atom.AtomDirectories?.Count <= 0 || atom.TotalDirectories <= 0)
        {
          if (atom.TotalConnectedAtoms == 0)
          {
            return;
          }

          // An in-progress command and a scheduled command are checked separately, but both just
          // leave without sending.
          if (atom.IsCommandInProgress)
          {
            return;
          }

          if (atom.IsCommandScheduled)
          {
            return;
          }
          LogManager.WriteAll($"Atom {atom.SerialNumber} with IP {atom?.IP} locked and Dir command being sent for {AtomObjectNode}  {_instanceNumber}", "", LogMessageType.Verbose);
          // Only starts the command. Awaiting it and the second log entry come after the lock is
          // released.
          task = AtomsCommand.DirectoriesList(atom, BaseAtomObject.SelectionType.None, false);
        }
      }

      // The task is null when any check returned early. In that case nothing is awaited or logged.
      if (task != null)
      {
        await task;

        LogManager.WriteAll($"Atom {atom.SerialNumber} with IP {atom.IP} Dir command sent for {AtomObjectNode} {_instanceNumber}", "", LogMessageType.Verbose);
      }
    }

    /// <summary>
    /// Lists files for one atom, limited to a time range chosen by mode. Returns true without
    /// sending anything when the chosen mode yields no usable range.
    /// </summary>
    public async Task<bool> FilesListRange(Atom atom, OperationRange? fileListType = null)     
    {
      TimePeriodCollection range = null;
      // When no mode is passed, the shared FileListMode setting decides the range.
      if (fileListType == null)
      {
        fileListType = FileListMode;
      }
      
      // The displayed window becomes a single period. Example: MinDate 10:00 and MaxDate 12:00
      // give one range from 10:00 to 12:00.
      if (fileListType == OperationRange.DisplayedRange)
      {
        range = new TimePeriodCollection();
        // An inverted window (MaxDate earlier than MinDate) is treated as nothing to list and
        // counts as success.
        if (MaxDate < MinDate)
        {
          return true;
        }
        range?.Add(new TimeRange(MinDate, MaxDate, false));
      }
      else if (fileListType == OperationRange.MarkersRange)
      {
        // Marker mode needs at least one marker and a non-null period collection. Otherwise it
        // reports success without sending a command.
        if (MarkersRangeCollection.IsAnyMarker())
        {
          range = MarkersRangeCollection.GetTimePeriodCollection();
          if (range == null)
          {
            return true;
          }
        }
        else
        {
          return true;
        }
      }

      // For any mode other than the two above, range stays null and is passed on as null.
      var result = await AtomsCommand.FilesList(atom, BaseAtomObject.SelectionType.None, false, range);
      
      // Re-selects files inside the markers only after a successful listing, and only when
      // SelectFilesWhenMarkersUpdated is on.
      if (result && SelectFilesWhenMarkersUpdated)
      {
        SelectAllFilesInMarkers();
      }
      return result;
    }

    /// <summary>
    /// Downloads one atom's data limited to the marker periods. With no markers, or no period
    /// collection, it returns true and sends nothing.
    /// </summary>
    public async Task<bool> DownloadSelectedFilesData(Atom atom)
    {
      TimePeriodCollection range = null;
      if (MarkersRangeCollection.IsAnyMarker())
      {
        range = MarkersRangeCollection.GetTimePeriodCollection();
      }
      if (range == null)
      {
        return true;
      }

      // No selection filter is passed, so the marker range passed with it sets the download's
      // limits.
      var selectionType = BaseAtomObject.SelectionType.None;
      return await AtomsCommand.DownloadFilesData(atom,  selectionType, range);
    }

    /// <summary>
    /// Deletes one atom's directories within the marker periods. Without markers it returns true
    /// and sends nothing. There is no CanDeleteWarning check here, unlike ExecuteDeleteDirectories.
    /// </summary>
    public async Task<bool> DeleteSelectedDirectories(Atom atom)
    {
      TimePeriodCollection range = null;
      if (MarkersRangeCollection.IsAnyMarker())
      {
        range = MarkersRangeCollection.GetTimePeriodCollection();
      }
      if (range == null)
      {
        return true;
      }

      return await AtomsCommand.DeleteDirectories(atom, BaseAtomObject.SelectionType.None, range);
    }


    /// <summary>
    /// Empty in this class. A derived class can override it to choose a data folder, using the
    /// window argument.
    /// </summary>
    protected virtual void ExecuteSelectDataFolder(object window)
    {
    }

    /// <summary>
    /// Returns false in this class. Derived classes override it to ask the user before deleting
    /// selected items.
    /// </summary>
    protected virtual bool CanDeleteSelectedWarning()
    {
      return false;
    }

    /// <summary>
    /// Returns false in this class, which blocks ExecuteDeleteDirectories and ExecuteQuickFormat
    /// until a derived class overrides it.
    /// </summary>
    protected virtual bool CanDeleteWarning()
    {
      return false;
    }

    /// <summary>
    /// Empty in this class. Derived classes can override it to import time ranges.
    /// </summary>
    protected virtual async void ExecuteImportTimeRangesAsync()
    {
    }

    /// <summary>
    /// A virtual factory, so a derived view model can supply its own CommonTimesViewModel subclass
    /// for each atom. The new instance gets this view model as its parent argument.
    /// </summary>
    public virtual CommonTimesViewModel CreateCommonTimesViewModel(Atom atom)
    {
      return new CommonTimesViewModel(atom, this);
    }

    #region Common Visibility and Timer properties

    /// <summary>
    /// These fields are static, so each setting is shared by every instance of this view model, not
    /// kept per window.
    /// </summary>
    private static bool _rescaleAutomaticalyWhenDirOrFileTimeChanged = false;
    private static bool _showFilesOrDirectoriesBorder = true;
    private static bool _showFilesOrDirectoriesName = true;
    /// <summary>
    /// Default settings: compute time windows on directories, and both file listing and time-window
    /// computation use the displayed range until changed.
    /// </summary>
    private static ObjectType _computeTimeWindowsObjectType = ObjectType.Directory;
    private static OperationRange _fileListMode = OperationRange.DisplayedRange;
    private static OperationRange _computeTimeWindowMode = OperationRange.DisplayedRange;

    /// <summary>
    /// Public and static, so any code can set this to signal that the user is currently changing a
    /// parameter selection.
    /// </summary>
    public static bool UserChangingParameterSelection { get; set; } = false;

    /// <summary>
    /// Column and button visibility flags. All default to shown except the header column and the
    /// selection-count columns.
    /// </summary>
    private static bool _showHeaderColumn = false;
    private static bool _showSerialNumberColumn = true;
    private static bool _showCommandButtonsColumn = true;
    private static bool _showSelectionCountColumns = false;
    private static bool _showPercentageCompletedColumn = true;
    private static bool _showTimeRemainingColumn = true;
    private static bool _showConnectionColumn = true;
    private static bool _showBatteryChargeColumn = true;
    private static bool _showIgnoreColumn = true;
    private static bool _showMainNetworkConnectionStatus = true;
    private static bool _showComputeTimeWindowButton = true;
    private static bool _showImportPeriodsButton = true;
    private static bool _showSettingsButton = true;
    private static bool _showHelpButton = true;
    private static bool _showDownloadButton = true;
    private static bool _showSelectDataFolderButton = true;
    private static bool _showSelectPeriodButton = true;
    private static bool _showAdvancedContextMenu = true;

    private static bool _isComputeCommonTimeWindowsInProgress = false;
    /// <summary>
    /// A two-day span used as the threshold for the files view.
    /// </summary>
    private static TimeSpan _timeSpanThresholdForFilesView = TimeSpan.FromDays(2);
    /// <summary>
    /// Instance counter shared across all instances of this view model.
    /// </summary>
    private static int _instanceCount = 0;
    /// <summary>
    /// Reentry guards for ExecuteSetSampleRateCommand and ExecuteSetGainCommand. They are public
    /// and static, so other code can also block these updates for every instance.
    /// </summary>
    public static bool DisableUpdateSampleRate { get; set; } = false;
    public static bool DisableUpdateGain { get; set; } = false;

    #endregion

    #region Destructors

    /// <summary>
    /// Unsubscribes the static and group events first. A static event keeps a delegate to this
    /// instance, which would keep the disposed view model reachable and still receiving events. It
    /// then stops the timer and clears the child view model collection.
    /// </summary>
    protected override void FreeManagedResources ()
    {
      // Calls the base cleanup first, then removes the handlers this class added.
      base.FreeManagedResources();

      AtomsGroup.AtomAdded -= OnAtomAdded;
      AtomsGroup.AtomRemoved -= OnAtomRemoved;
      BaseViewModel.StaticPropertyChanged -= OnHandlerPropertyChanged;
      DebuggableObservableObject.DebugEnableChanged -= OnDebugEnableChanged;
      DebuggableObservableObject.DemoEnableChanged -= OnDemoEnableChanged;
      DebuggableObservableObject.UserDiagnosticsEnableChanged -= OnUserDiagnosticsEnableChanged;
      KillTimer(false, 4000);
      CleanCommonTimesViewModelCollection();
    }

    #endregion
  }
}
