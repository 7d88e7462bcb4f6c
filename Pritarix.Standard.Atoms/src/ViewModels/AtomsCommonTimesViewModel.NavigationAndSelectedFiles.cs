/*
 * Keeps the sample-rate and gain selectors in step with the atoms under AtomObjectNode, moves and
 * resizes the MinDate/MaxDate time window, and runs the commands that download, delete or cancel
 * work inside the marker ranges. Every navigation method first sets TimeRangeChangedByUser and
 * then writes MinDate and MaxDate. Most of them order the two writes so that MinDate stays at or
 * below MaxDate between them. The download and delete methods read MarkersRangeCollection, which
 * ExecuteMarkCurrentTimeRange and ExecuteClearCommonTimeWindow fill and clear. They act on the
 * first non-null node in the order NetworkInterfacesGroupNode, NetworkInterfaceNode,
 * AtomsGroupNode, AtomNode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models;
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.Models.Diagnostics;
using Itenso.TimePeriod;

namespace Pritarix.Standard.Atoms.ViewModels
{
  public partial class AtomsCommonTimesViewModel : BaseViewModel
  {
    /// <summary>
    /// Sets the sample-rate selector to the choice shared by every descendant atom, or to UNDEFINED
    /// when the atoms are missing or differ. It then sets PendingUpdate to whether any atom still
    /// has a pending sample-rate update.
    /// </summary>
    public void UpdateSampleRate()
    {
      // While updates are disabled or the user is changing the parameter selection, the method
      // returns without touching the selector, so the user's choice in progress is not replaced by
      // the atoms' values.
      if (DisableUpdateSampleRate)
        return;

      if (UserChangingParameterSelection)
        return;

      if (SampleRatesViewModel == null)
        return;

      IEnumerable<Pritarix.Standard.Atoms.Models.Atom> allAtoms = null;

      bool allUpdatedPendingUpdate;
      try
      {
        allAtoms = AtomObjectNode?.GetAllDescendentAtoms();
        if (allAtoms == null)
        {
          // Writes UNDEFINED and clears PendingUpdate only when the selector is not already
          // undefined, which avoids assigning the selector again with the same state.
          if (!SampleRatesViewModel.IsUndefinedSampleRate)
          {
            SampleRatesViewModel.SelectedSampleRate = new SampleRate
            {
              SampleRatesChoice = SampleRatesChoice.UNDEFINED
            };

            SampleRatesViewModel.PendingUpdate = false;
          }

          return;
        }

        // The first atom's rate is the reference value. Every other atom is compared against it.
        Pritarix.Standard.Atoms.Models.Atom firstAtom = allAtoms.FirstElement();
        if (firstAtom == null)
        {
          if (!SampleRatesViewModel.IsUndefinedSampleRate)
          {
            SampleRatesViewModel.SelectedSampleRate = new SampleRate
            {
              SampleRatesChoice = SampleRatesChoice.UNDEFINED
            };
            SampleRatesViewModel.PendingUpdate = false;
          }

          return;
        }

        SampleRate firstAtomSampleRate = firstAtom.SampleRate;
        if (firstAtomSampleRate == null)
        {
          if (!SampleRatesViewModel.IsUndefinedSampleRate)
          {
            SampleRatesViewModel.SelectedSampleRate = new SampleRate
            {
              SampleRatesChoice = SampleRatesChoice.UNDEFINED
            };
            SampleRatesViewModel.PendingUpdate = false;
          }

          return;
        }


        // A null atom or a null rate yields a null choice, which never equals the reference, so it
        // counts as a mismatch. Example: atoms with choices A, A and null give false, and the
        // selector becomes UNDEFINED.
        bool allMatchingSelectedValue = allAtoms.AllElements(atom => atom?.SampleRate?.SampleRatesChoice == firstAtomSampleRate.SampleRatesChoice);
        if (allMatchingSelectedValue)
        {
          // Assigns only when the choice differs, so the selector is not reset to an equal value
          // on every refresh.
          if (SampleRatesViewModel.SelectedSampleRate.SampleRatesChoice != firstAtomSampleRate.SampleRatesChoice)
            SampleRatesViewModel.SelectedSampleRate = firstAtomSampleRate;
        }
        else
        {
          if (!SampleRatesViewModel.IsUndefinedSampleRate)
            SampleRatesViewModel.SelectedSampleRate = new SampleRate
            {
              SampleRatesChoice = SampleRatesChoice.UNDEFINED
            };
        }
      }
      catch
      {
        // Any exception while gathering or comparing the atoms leaves the selector UNDEFINED.
        // Execution then continues to the PendingUpdate step below.
        if (!SampleRatesViewModel.IsUndefinedSampleRate)
          SampleRatesViewModel.SelectedSampleRate = new SampleRate
          {
            SampleRatesChoice = SampleRatesChoice.UNDEFINED
          };
      }

      // PendingUpdate is true when at least one atom reports a pending update, not only when all
      // of them do.
      allUpdatedPendingUpdate = allAtoms.AnyElements(atom => atom.SampleRate.PendingUpdate);

      SampleRatesViewModel.PendingUpdate = allUpdatedPendingUpdate;
    }

    /// <summary>
    /// Follows the same steps as UpdateSampleRate for the gain selector. The shared gain choice is
    /// selected when every descendant atom has the first atom's GainsChoice, and UNDEFINED is
    /// selected otherwise. PendingUpdate reflects whether any atom's gain is pending.
    /// </summary>
    public void UpdateGain()
    {
      if (DisableUpdateGain)
        return;

      if (UserChangingParameterSelection)
        return;

      if (GainsViewModel == null)
        return;

      IEnumerable<Pritarix.Standard.Atoms.Models.Atom> allAtoms = null;

      bool allGainsPendingUpdate;
      try
      {
        allAtoms = AtomObjectNode?.GetAllDescendentAtoms();
        if (allAtoms == null)
        {
          if (!GainsViewModel.IsUndefinedGain)
          {
            GainsViewModel.SelectedGain = new Gain()
            {
              GainsChoice = GainsChoice.UNDEFINED
            };

            GainsViewModel.PendingUpdate = false;
          }

          return;
        }


        Pritarix.Standard.Atoms.Models.Atom firstAtom = allAtoms.FirstElement();

        if (firstAtom == null)
        {
          if (!GainsViewModel.IsUndefinedGain)
          {
            GainsViewModel.SelectedGain = new Gain()
            {
              GainsChoice = GainsChoice.UNDEFINED
            };

            GainsViewModel.PendingUpdate = false;
          }

          return;
        }

        Gain firstAtomGain = firstAtom.Gain;
        if (firstAtomGain == null)
        {
          if (!GainsViewModel.IsUndefinedGain)
          {
            GainsViewModel.SelectedGain = new Gain()
            {
              GainsChoice = GainsChoice.UNDEFINED
            };
            GainsViewModel.PendingUpdate = false;
          }

          return;
        }

        // A null atom or a null gain counts as a mismatch, because a null choice never equals the
        // reference choice.
        bool allMatchingSelectedValue = allAtoms.AllElements(atom => atom?.Gain?.GainsChoice == firstAtomGain.GainsChoice);
        if (allMatchingSelectedValue)
        {
          // Assigns only on a change, so the selector is not set again to the value it already
          // holds.
          if (GainsViewModel.SelectedGain.GainsChoice != firstAtomGain.GainsChoice)
            GainsViewModel.SelectedGain = firstAtomGain;
        }
        else
        {
          if (!GainsViewModel.IsUndefinedGain)
            GainsViewModel.SelectedGain = new Gain()
            {
              GainsChoice = GainsChoice.UNDEFINED
            };
        }
      }
      catch
      {
        if (!GainsViewModel.IsUndefinedGain)
          GainsViewModel.SelectedGain = new Gain
          {
            GainsChoice = GainsChoice.UNDEFINED
          };
      }

      allGainsPendingUpdate = allAtoms.AnyElements(atom => atom.Gain.PendingUpdate);

      GainsViewModel.PendingUpdate = allGainsPendingUpdate;
    }

    /// <summary>
    /// Shifts the time window by the given number of units of the time scale
    /// </summary>
    public void ScrollDate(TimeScale timeScale, int unit = 1)
    {
      // TimeRangeChangedByUser is set before the dates move, so it is already true when MinDate
      // and MaxDate change.
      TimeRangeChangedByUser = true;
      // The span is saved before any change, so the catch block can rebuild a window of the same
      // width at the DateTime boundary.
      TimeSpan timeSpan = MaxDate - MinDate;
      try
      {
        switch (timeScale)
        {
          case TimeScale.Years:
            // When moving forward, MaxDate moves first, and when moving backward, MinDate moves
            // first. Either way MinDate stays at or below MaxDate between the two assignments.
            if (unit >= 0)
            {
              MaxDate = MaxDate.AddYears(unit);
              MinDate = MinDate.AddYears(unit);
            }
            else
            {
              MinDate = MinDate.AddYears(unit);
              MaxDate = MaxDate.AddYears(unit);
            }
            break;
          case TimeScale.Months:
            if (unit >= 0)
            {
              MaxDate = MaxDate.AddMonths(unit);
              MinDate = MinDate.AddMonths(unit);
            }
            else
            {
              MinDate = MinDate.AddMonths(unit);
              MaxDate = MaxDate.AddMonths(unit);
            }
            break;
          case TimeScale.DaysOfMonths:
            if (unit >= 0)
            {
              MaxDate = MaxDate.AddDays(unit);
              MinDate = MinDate.AddDays(unit);
            }
            else
            {
              MinDate = MinDate.AddDays(unit);
              MaxDate = MaxDate.AddDays(unit);
            }
            break;
          case TimeScale.Hours:
            if (unit >= 0)
            {
              MaxDate = MaxDate.AddHours(unit);
              MinDate = MinDate.AddHours(unit);
            }
            else
            {
              MinDate = MinDate.AddHours(unit);
              MaxDate = MaxDate.AddHours(unit);
            }
            break;
          case TimeScale.Minutes:
            if (unit >= 0)
            {
              MaxDate = MaxDate.AddMinutes(unit);
              MinDate = MinDate.AddMinutes(unit);
            }
            else
            {
              MinDate = MinDate.AddMinutes(unit);
              MaxDate = MaxDate.AddMinutes(unit);
            }
            break;
          // Any scale not listed above, seconds included, moves the window by whole seconds.
          default:
            if (unit >= 0)
            {
              MaxDate = MaxDate.AddSeconds(unit);
              MinDate = MinDate.AddSeconds(unit);
            }
            else
            {
              MinDate = MinDate.AddSeconds(unit);
              MaxDate = MaxDate.AddSeconds(unit);
            }
            break;
        }
      }
      catch (ArgumentOutOfRangeException aooEx)
      {
        // DateTime.Add* throws ArgumentOutOfRangeException when the result passes the
        // representable range. One bound may already have moved, so both are reset.
        LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
        if (unit >= 0)
        {
          // Pins the window against the boundary it ran into and keeps the original width.
          // Example: moving a one-day window past the end gives MaxDate = DateTime.MaxValue and
          // MinDate one day earlier.
          MaxDate = DateTime.MaxValue;
          MinDate = MaxDate - timeSpan;
        }
        else
        {
          MinDate = DateTime.MinValue;
          MaxDate = MinDate + timeSpan;
        }
      }
    }

    /// <summary>
    /// Moves the window by one unit of SlowTimeScale. The fast variants below use SelectedTimeScale
    /// instead.
    /// </summary>
    public void ScrollRight()
    {
      ScrollDate(SlowTimeScale, 1);
    }

    public void FastScrollRight()
    {
      ScrollDate(SelectedTimeScale, 1);
    }

    /// <summary>
    /// Moves the window forward by its own width. Example: a 09:00–10:00 window becomes
    /// 10:00–11:00.
    /// </summary>
    public void SuperFastScrollRight()
    {
      TimeRangeChangedByUser = true;
      TimeSpan timeSpan = MaxDate - MinDate;
      // A width under 100 ms would barely move the window, so one hour is used instead.
      if (timeSpan.TotalMilliseconds < 100)
        timeSpan = TimeSpan.FromHours(1);
      try
      {
        MaxDate += timeSpan;
        MinDate += timeSpan;
      }
      catch (ArgumentOutOfRangeException)
      {
        // When the shift passes the end of the DateTime range, the window is pinned at
        // DateTime.MaxValue with the same width.
        MaxDate = DateTime.MaxValue;
        MinDate = MaxDate - timeSpan;
      }
    }

    public void ScrollLeft()
    {
      ScrollDate(SlowTimeScale, -1);
    }

    public void FastScrollLeft()
    {
      ScrollDate(SelectedTimeScale, -1);
    }

    /// <summary>
    /// Mirrors SuperFastScrollRight. MinDate moves back first, and on underflow the window starts
    /// at DateTime.MinValue.
    /// </summary>
    public void SuperFastScrollLeft()
    {
      TimeRangeChangedByUser = true;
      TimeSpan timeSpan = MaxDate - MinDate;
      if (timeSpan.TotalMilliseconds < 100)
        timeSpan = TimeSpan.FromHours(1);
      try
      {
        MinDate -= timeSpan;
        MaxDate -= timeSpan;
      }
      catch (ArgumentOutOfRangeException aooEx)
      {
        LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
        MinDate = DateTime.MinValue;
        MaxDate = MinDate + timeSpan;
      }
    }

    /// <summary>
    /// Shows today's 06:00–20:00 UTC window, cut off at the current time. Example: at 21:30 the
    /// window is 06:00–20:00. At 14:00 it is 06:00–14:00. At 04:15 it starts at midnight and ends
    /// at 04:15, because the time is still before 06:00.
    /// </summary>
    public void SetTodayRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;
      DateTime endDate = new DateTime(now.Year, now.Month, now.Day, 20, 0, 0);
      DateTime beginDate = new DateTime(now.Year, now.Month, now.Day, 6, 0, 0);
      // The end of the window is capped at 20:00 even when the clock is later.
      if (now > endDate)
        now = endDate;

      // When now is after the current MinDate, MaxDate is written first. Otherwise MinDate is
      // written first. In both cases MinDate stays at or below MaxDate between the two writes.
      if (now > MinDate)
      {
        MaxDate = now;
        if (now > beginDate)
        {
          // Only the date parts of now are used here, so the result is today at the 06:00 start
          // time.
          MinDate = new DateTime(now.Year, now.Month, now.Day, beginDate.Hour, beginDate.Minute, beginDate.Second);
        }
        else
          MinDate = new DateTime(now.Year, now.Month, now.Day);
      }
      else
      {
        if (now > beginDate)
          MinDate = new DateTime(now.Year, now.Month, now.Day, beginDate.Hour, beginDate.Minute, beginDate.Second);
        else
          MinDate = new DateTime(now.Year, now.Month, now.Day);
        MaxDate = now;
      }
    }

    /// <summary>
    /// Shows yesterday's 06:00–20:00 window, with the date taken from UTC. The branch picks the
    /// write order that keeps MinDate at or below MaxDate in between.
    /// </summary>
    public void SetYesterdayRange()
    {
      TimeRangeChangedByUser = true;

      DateTime yesterday = DateTime.UtcNow.AddDays(-1);
      if (yesterday > MinDate)
      {
        MaxDate = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 20, 0, 0);
        MinDate = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 6, 0, 0);
      }
      else
      {
        MinDate = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 6, 0, 0);
        MaxDate = new DateTime(yesterday.Year, yesterday.Month, yesterday.Day, 20, 0, 0);
      }
    }

    /// <summary>
    /// Sets the window to the last hour, ending at the current UTC time. The following preset
    /// methods differ only in the length they subtract.
    /// </summary>
    public void SetOneHourRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      // The order of the two writes follows from comparing now with the old MinDate, so MinDate
      // never exceeds MaxDate in between.
      if (now > MinDate)
      {
        MaxDate = now;
        MinDate = now.AddHours(-1);
      }
      else
      {
        MinDate = now.AddHours(-1);
        MaxDate = now;
      }
    }

    public void SetTwelveHoursRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      if (now > MinDate)
      {
        MaxDate = now;
        MinDate = now.AddHours(-12);
      }
      else
      {
        MinDate = now.AddHours(-12);
        MaxDate = now;
      }
    }

    public void SetOneDayRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      if (now > MinDate)
      {
        MaxDate = now;
        MinDate = now.AddDays(-1);
      }
      else
      {
        MinDate = now.AddDays(-1);
        MaxDate = now;
      }
    }

    public void SetTwoDaysRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      if (now > MinDate)
      {
        MaxDate = now;
        MinDate = now.AddDays(-2);
      }
      else
      {
        MinDate = now.AddDays(-2);
        MaxDate = now;
      }
    }

    public void SetOneWeekRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      if (now > MinDate)
      {
        MaxDate = now;
        MinDate = now.AddDays(-7);
      }
      else
      {
        MinDate = now.AddDays(-7);
        MaxDate = now;
      }
    }

    public void SetOneMonthRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      if (now > MinDate)
      {
        MaxDate = now;
        // AddMonths clamps to the last valid day of the month. Example: if now is 31 March, the
        // window starts on the last day of February.
        MinDate = now.AddMonths(-1);
      }
      else
      {
        MinDate = now.AddMonths(-1);
        MaxDate = now;
      }
    }

    public void SetOneYearRange()
    {
      TimeRangeChangedByUser = true;

      DateTime now = DateTime.UtcNow;

      if (now > MinDate)
      {
        MaxDate = now;
        MinDate = now.AddYears(-1);
      }
      else
      {
        MinDate = now.AddYears(-1);
        MaxDate = now;
      }
    }

    /// <summary>
    /// For a factor below 1, both ends move inward by half of span × factor, leaving span × (1 −
    /// factor). Example: a 4 h window with factor 0.5 loses 1 h at each end and becomes the middle
    /// 2 h.
    /// </summary>
    public void ZoomInBy(double factor)
    {
      TimeRangeChangedByUser = true;
      TimeSpan timeSpan;
      // A factor of 1 or more moves MaxDate back to the middle of the window and sets MinDate to
      // the same instant, giving a zero-length window.
      if (factor >= 1)
      {
        long in2 = ((MaxDate - MinDate).Ticks / 2);
        timeSpan = new TimeSpan(in2);
        MaxDate -= timeSpan;
        MinDate = MaxDate;
      }
      else
      {
        // The tick count is scaled as a double and truncated back to whole ticks.
        long in1 = (long)(((MaxDate - MinDate).Ticks) * factor / 2);
        timeSpan = new TimeSpan(in1);
        MaxDate -= timeSpan;
        MinDate += timeSpan;
      }
    }

    /// <summary>
    /// Widens the window by half of span × factor on each side, so the new width is span × (1 +
    /// factor). Example: a 2 h window with factor 1 gains 1 h at each end and becomes 4 h.
    /// </summary>
    public void ZoomOutBy(double factor)
    {
      TimeRangeChangedByUser = true;
      TimeSpan timeSpan = MaxDate - MinDate;

 
      // When the widened amount would be under 100 ms, each side grows by a fixed 500 ms instead.
      // This lets even a zero-length window open up.
      if (timeSpan.TotalMilliseconds * factor < 100)
      {
        timeSpan = TimeSpan.FromMilliseconds(500);

        try
        {
          // Each bound is clamped to the DateTime range on its own, so running into one limit
          // still lets the other bound move.
          MaxDate += timeSpan;
        }
        catch (ArgumentOutOfRangeException aooEx)
        {
          LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MaxDate = DateTime.MaxValue;
        }

        try
        {
          MinDate -= timeSpan;
        }
        catch (ArgumentOutOfRangeException aooEx)
        {
          LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MinDate =  DateTime.MinValue;
        }
      }
      else
      {
        long ticks = (long)(timeSpan.Ticks * factor / 2);
        TimeSpan limitTimeSpan = TimeSpan.MaxValue;
        // Limits the tick count to TimeSpan.MaxValue before the TimeSpan is built.
        long min = Math.Min(ticks, limitTimeSpan.Ticks);


        try
        {
          timeSpan = new TimeSpan(min);
        }
        catch (ArgumentOutOfRangeException aooEx)
        {
          // If no valid TimeSpan can be built, the window is widened to the full DateTime range.
          LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MaxDate = DateTime.MaxValue;
          MinDate = DateTime.MinValue;
          return;
        }

        try
        {
          MaxDate += timeSpan;
        }
        catch (ArgumentOutOfRangeException aooEx)
        {
          LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MaxDate = DateTime.MaxValue;
        }
        catch (OverflowException ofEx)
        {
          LogManager.WriteAll(ofEx.Message, ofEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MaxDate = DateTime.MaxValue;
        }

        try
        {
          MinDate -= timeSpan;
        }
        catch (ArgumentOutOfRangeException aooEx)
        {
          LogManager.WriteAll(aooEx.Message, aooEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MinDate = DateTime.MinValue;
        }
        catch (OverflowException ofEx)
        {
          LogManager.WriteAll(ofEx.Message, ofEx.StackTrace, LogMessageType.Error, LogMessageEncoding.ASCII);
          MinDate = DateTime.MinValue;
        }
      }
    }

    #region Command Executions

    /// <summary>
    /// Being async void, it returns to the caller at the first unfinished await. The caller can
    /// observe neither completion nor exceptions.
    /// </summary>
    protected async void ExecuteComputeCommonTimeWindow()
    {
      await ComputeTimeWindowsAsync();
    }

    protected async void ExecuteFilesListRange(OperationRange? fileListType)
    {
      await AtomsFilesListRange(false, fileListType);
    }

    /// <summary>
    /// Downloads file data for the active node within the marker periods and returns the result of
    /// DownloadFilesData. It returns true without downloading when there are no markers, and false
    /// when no node is set. DownloadSelectedFilesCommandInProgress is true while the download runs.
    /// </summary>
    public async Task<bool> AtomsDownloadSelectedFilesData()
    {
      DownloadSelectedFilesCommandInProgress = true;

      TimePeriodCollection timePeriodCollectionMarkers = null;


      if (MarkersRangeCollection.IsAnyMarker())
      {
        timePeriodCollectionMarkers = MarkersRangeCollection.GetTimePeriodCollection();
      }

      // No marker periods means nothing to download. The progress flag is cleared and the method
      // reports success.
      if (timePeriodCollectionMarkers == null)
      {
        DownloadSelectedFilesCommandInProgress = false;
        return true;
      }

      bool selectFiles = false;

      // Files are included in the selection only after the file list has completed. When
      // SelectFilesWhenMarkersUpdated is on, ExecuteMarkCurrentTimeRange has already selected the
      // files in the markers, so they are selected here only when that option is off.
      if (IsFileListCompleted())
      {
        selectFiles = true;

        if (!SelectFilesWhenMarkersUpdated)
          SelectAllFilesInMarkers();
      }


      // Each atom's selection follows its IgnoreInComputeTimeWindow flag before the download.
      // Ignored atoms are unselected and all others are selected.
      foreach (CommonTimesViewModel commonTimesViewModel in CommonTimesViewModelCollection.GetList())
      {
        if (commonTimesViewModel == null)
          continue;

        if (commonTimesViewModel.IgnoreInComputeTimeWindow)
          commonTimesViewModel.Atom.UnselectAtom();
        else
          commonTimesViewModel.Atom.SelectAtom();
      }

      // By default only atoms are selected. When files are included, the flags widen to every
      // level from files up to the level of the node used.
      BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.Atoms;

      bool anyFiles = false;

      // The higher-level node wins when several are set. Each branch adds only the selection
      // levels that exist below its node.
      if (NetworkInterfacesGroupNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Files |
            BaseAtomObject.SelectionType.Directories |
            BaseAtomObject.SelectionType.Atoms |
            BaseAtomObject.SelectionType.AtomsGroups |
            BaseAtomObject.SelectionType.NetworkInterfaces |
            BaseAtomObject.SelectionType.NetworkInterfaceGroups;
        }

        bool mergeAll = await AtomsCommand.DownloadFilesData(NetworkInterfacesGroupNode, selectionType, timePeriodCollectionMarkers);

        anyFiles = mergeAll;
      }
      else if (NetworkInterfaceNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Files |
                        BaseAtomObject.SelectionType.Directories |
            BaseAtomObject.SelectionType.Atoms |
            BaseAtomObject.SelectionType.AtomsGroups |
            BaseAtomObject.SelectionType.NetworkInterfaces;
        }

        bool mergeAll = await AtomsCommand.DownloadFilesData(NetworkInterfaceNode, selectionType, timePeriodCollectionMarkers);

        anyFiles = mergeAll;
      }
      else if (AtomsGroupNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Files |
                        BaseAtomObject.SelectionType.Directories |
            BaseAtomObject.SelectionType.Atoms |
            BaseAtomObject.SelectionType.AtomsGroups;
        }

        bool mergeAll = await AtomsCommand.DownloadFilesData(AtomsGroupNode, selectionType, timePeriodCollectionMarkers);
        anyFiles = mergeAll;
      }
      else if (AtomNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Files |
                        BaseAtomObject.SelectionType.Directories |
            BaseAtomObject.SelectionType.Atoms;
        }

        bool mergeAll = await AtomsCommand.DownloadFilesData(AtomNode, selectionType, timePeriodCollectionMarkers);
        anyFiles = mergeAll;
      }

      DownloadSelectedFilesCommandInProgress = false;
      return anyFiles;
    }

    protected async void ExecuteDownloadSelectedFiles()
    {
      await AtomsDownloadSelectedFilesData();
    }

    /// <summary>
    /// Deletes directories within the marker periods for the active node. It returns true when
    /// there are no markers, the result of DeleteDirectories otherwise, and false when no node is
    /// set.
    /// </summary>
    public async Task<bool> AtomsDeleteSelectedDirectories()
    {
      TimePeriodCollection timePeriodCollectionMarkers = null;

      if (MarkersRangeCollection.IsAnyMarker())
      {
        timePeriodCollectionMarkers = MarkersRangeCollection.GetTimePeriodCollection();
      }

      if (timePeriodCollectionMarkers == null)
      {
        return true;
      }

      bool selectFiles = false;

      // Syncs each atom's selection with its IgnoreInComputeTimeWindow flag before deleting, in
      // the same way as the download.
      foreach (CommonTimesViewModel commonTimesViewModel in CommonTimesViewModelCollection.GetList())
      {
        if (commonTimesViewModel == null)
          continue;

        if (commonTimesViewModel.IgnoreInComputeTimeWindow)
          commonTimesViewModel.Atom.UnselectAtom();
        else
          commonTimesViewModel.Atom.SelectAtom();
      }


      // The selection type stays Atoms unless selectFiles is true, and selectFiles is set only
      // here.
      BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.Atoms;

      if (NetworkInterfacesGroupNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Directories |
                        BaseAtomObject.SelectionType.Atoms |
            BaseAtomObject.SelectionType.AtomsGroups |
            BaseAtomObject.SelectionType.NetworkInterfaces |
            BaseAtomObject.SelectionType.NetworkInterfaceGroups;
        }

        return await AtomsCommand.DeleteDirectories(NetworkInterfacesGroupNode, selectionType, timePeriodCollectionMarkers);
      }
      else if (NetworkInterfaceNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Directories |
                        BaseAtomObject.SelectionType.Atoms |
            BaseAtomObject.SelectionType.AtomsGroups |
            BaseAtomObject.SelectionType.NetworkInterfaces;
        }

        return await AtomsCommand.DeleteDirectories(NetworkInterfaceNode, selectionType, timePeriodCollectionMarkers);
      }
      else if (AtomsGroupNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Directories |
                        BaseAtomObject.SelectionType.Atoms |
            BaseAtomObject.SelectionType.AtomsGroups;
        }

        return await AtomsCommand.DeleteDirectories(AtomsGroupNode, selectionType, timePeriodCollectionMarkers);
      }
      else if (AtomNode != null)
      {
        if (selectFiles)
        {
          selectionType =
            BaseAtomObject.SelectionType.Directories |
                        BaseAtomObject.SelectionType.Atoms;
        }

        return await AtomsCommand.DeleteDirectories(AtomNode, selectionType, timePeriodCollectionMarkers);
      }

      return false;
    }

    /// <summary>
    /// Deletes only after CanDeleteSelectedWarning returns true.
    /// </summary>
    protected async void ExecuteDeleteSelectedDirectories()
    {
      if (CanDeleteSelectedWarning())
      {
        await AtomsDeleteSelectedDirectories();
      }
    }

    /// <summary>
    /// Sends ScheduleCommand to the highest-level node that is set and stops there. AtomNode uses
    /// the two-argument overload and is reached only when every other node is null.
    /// </summary>
    protected void ExecuteCancelCommand()
    {
      if (NetworkInterfacesGroupNode != null)
      {
        NetworkInterfacesGroupNode.ScheduleCommand(false, true, false);
        return;
      }

      if (NetworkInterfaceNode != null)
      {
        NetworkInterfaceNode.ScheduleCommand(false, true, false);
        return;
      }

      if (AtomsGroupNode != null)
      {
        AtomsGroupNode.ScheduleCommand(false, true, false);
        return;
      }

      AtomNode?.ScheduleCommand(false, false);
    }

    /// <summary>
    /// Replaces every existing marker with one marker covering the current MinDate–MaxDate window.
    /// Files inside it are selected immediately when SelectFilesWhenMarkersUpdated is on.
    /// </summary>
    public void ExecuteMarkCurrentTimeRange()
    {
      ClearMarkersRangeCollection();

      Pritarix.Standard.Models.DatesTimes.Marker marker = new Pritarix.Standard.Models.DatesTimes.Marker(MinDate, MaxDate);

      MarkersRangeCollection.AddMarker(marker);

      if (SelectFilesWhenMarkersUpdated)
        SelectAllFilesInMarkers();
    }

    /// <summary>
    /// Clears all markers and then calls SelectAllFilesInMarkers, whatever
    /// SelectFilesWhenMarkersUpdated holds.
    /// </summary>
    protected void ExecuteClearCommonTimeWindow()
    {
      ClearMarkersRangeCollection();
      SelectAllFilesInMarkers();
    }

    #endregion
  }
}
