/*
 * Partial view model for the screen that shows a time line of recording units and computes the
 * span they share. A timer callback asks each unit for its directories at a slower, throttled
 * rate. Through Invoker, the same callback refreshes the view and recomputes the date range and
 * time line ticks when file or directory counts change. Unit add and remove events create or
 * dispose per-unit CommonTimesViewModel entries and may rescale the range. Property changes from
 * the handler are relayed as matching Binding notifications, and each command object is created on
 * first access and then reused.
 */
using Itenso.TimePeriod;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Input;

using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Atoms.Models;

using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Atoms.Settings;
using WaitHandleExtension = Pritarix.Standard.ExtensionsUtils.WaitHandleExtension;
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models;


namespace Pritarix.Standard.Atoms.ViewModels
{
	public partial class AtomsCommonTimesViewModel : BaseViewModel
    {
		#region Public Properties

		/// <summary>
		/// Static, so every instance of this view model reads and writes the same settings object.
		/// </summary>
		public static IAtomsCommonTimesSettings AtomsCommonTimesSettings { get; set; }

		public bool FilesListCommandCompleted
        {
			get => _filesListCommandCompleted;
            set
            {
				// The property name is passed explicitly, so the notification carries the exact
				// name that bindings listen for.
				SetProperty(ref _filesListCommandCompleted, value, nameof(FilesListCommandCompleted));
            }
        }

		public bool FilesDataCommandCompleted
		{
			get => _filesDataCommandCompleted;
			set
			{
				SetProperty(ref _filesDataCommandCompleted, value, nameof(FilesDataCommandCompleted));
			}
		}
		/// <summary>
		/// Indicate if all files are downloaded
		/// Null if unknown
		/// True if all files are downloaded
		/// False if not all files are downloaded
		/// </summary>
		public bool? AllFilesDownloaded
        {
			get => _allfilesDownloaded;
            set
            {
				// The nullable value lets bindings tell "not yet known" (null) apart from a known
				// false.
				SetProperty(ref _allfilesDownloaded, value, nameof(AllFilesDownloaded));

			}
        }
		public string FilesListRangeCommandDescription
		{
			get => _filesListRangeCommandDescription;
			set
			{
				SetProperty(ref _filesListRangeCommandDescription, value);
			}
		}

		public string ItemName { get; set; }

		public bool DownloadSelectedFilesCommandInProgress
		{
			get => _downloadSelectedFilesCommandInProgress;
			set => SetProperty(ref _downloadSelectedFilesCommandInProgress, value);
		}

		#region Sample Rates

		/// <summary>
		/// The getter never returns null: if the field is null, for instance after the setter is
		/// given null, the next read creates a fresh SampleRatesViewModel.
		/// </summary>
		public SampleRatesViewModel SampleRatesViewModel {
			get
			{ 
				if (_sampleRatesViewModel == null)
				{
					_sampleRatesViewModel = new SampleRatesViewModel();
				}
				return _sampleRatesViewModel;
			}
			set
			{
				SetProperty(ref _sampleRatesViewModel, value);
			}
		}
		
		
		#endregion

		#region Gains
		
		/// <summary>
		/// This is the same lazy pattern as SampleRatesViewModel: a null field is replaced by a new
		/// GainsViewModel on the next read.
		/// </summary>
		public GainsViewModel GainsViewModel
		{
			get
			{
				if (_gainsViewModel == null)
				{
					_gainsViewModel = new GainsViewModel();
				}
				return _gainsViewModel;
			}
			set
			{
				SetProperty(ref _gainsViewModel, value);
			}
		}
		
		
		#endregion
		
		public bool UserChangingSelection
		{
			get => _userChangingSelection;
			set
			{
				SetProperty(ref _userChangingSelection, value);
				// The mirror flag is set after the notification, so UserChangingParameterSelection
				// always ends up equal to UserChangingSelection.
				UserChangingParameterSelection = value;
			}
		}

		public bool IsAtLeastOneValidNetworkCard
		{
			get => _isAtLeastOneValidNetworkCard;
			set
			{
				SetProperty(ref _isAtLeastOneValidNetworkCard, value);
			}
		}
		#endregion public properties


		#region commands
		public ICommand SelectDataFolderCommand
		{
			get
			{
				// Each command is built once and then cached, so repeated reads return the same
				// instance and a binding keeps one command object.
				if (_selectDataFolderCommand == null)
				{
					_selectDataFolderCommand = new DelegateCommand<object>(ExecuteSelectDataFolder);
				}
				return _selectDataFolderCommand;
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				if (_cancelCommand == null)
				{
					_cancelCommand = new DelegateCommand(ExecuteCancelCommand);
				}
				return _cancelCommand;
			}
		}

		public ICommand FilesListRangeCommand
		{
			get
			{
				if (_filesListRangeCommand == null)
				{
					// The command takes a nullable OperationRange parameter, so a binding may pass
					// no value at all.
					_filesListRangeCommand = new DelegateCommand<OperationRange?>(ExecuteFilesListRange);
				}
				return _filesListRangeCommand;
			}
		}

		public ICommand DownloadSelectedFilesCommand
		{
			get
			{

				if (_downloadSelectedFilesCommand == null)
				{
					_downloadSelectedFilesCommand = new DelegateCommand(ExecuteDownloadSelectedFiles);
				}

				return _downloadSelectedFilesCommand;
			}
		}

		public ICommand DeleteSelectedDirectoriesCommand
		{
			get
			{

				if (_deleteSelectedDirectoriesCommand == null)
				{
					_deleteSelectedDirectoriesCommand = new DelegateCommand(ExecuteDeleteSelectedDirectories);
				}

				return _deleteSelectedDirectoriesCommand;
			}
		}

		public ICommand ComputeCommonTimeWindow
		{
			get
			{

				if (_computeCommonTimeWindow == null)
				{
					_computeCommonTimeWindow = new DelegateCommand(ExecuteComputeCommonTimeWindow);
				}

				return _computeCommonTimeWindow;
			}
		}

		public ICommand MarkCurrentTimeRange
		{
			get
			{

				if (_markCurrentTimeRange == null)
				{
					_markCurrentTimeRange = new DelegateCommand(ExecuteMarkCurrentTimeRange);
				}

				return _markCurrentTimeRange;
			}
		}

		public ICommand ImportTimeRanges
		{
			get
			{

				if (_importTimeRanges == null)
				{
					_importTimeRanges = new DelegateCommand(ExecuteImportTimeRangesAsync);
				}

				return _importTimeRanges;
			}
		}

		public ICommand ClearCommonTimeWindow
		{
			get
			{

				if (_clearCommonTimeWindow == null)
				{
					_clearCommonTimeWindow = new DelegateCommand(ExecuteClearCommonTimeWindow);
				}

				return _clearCommonTimeWindow;
			}
		}

		public ICommand DirectoriesListCommand
		{
			get
			{

				if (_directoriesListCommand == null)
				{
					// A nullable bool parameter is passed straight through to
					// ExecuteDirectoriesList; FilesListCommand does the same with
					// ExecuteFilesList.
					_directoriesListCommand = new DelegateCommand<bool?>(ExecuteDirectoriesList);
				}

				return _directoriesListCommand;
			}
		}

		public ICommand FilesListCommand
		{
			get
			{

				if (_filesListCommand == null)
				{
					_filesListCommand = new DelegateCommand<bool?>(ExecuteFilesList);
				}

				return _filesListCommand;
			}
		}

		public ICommand DownloadFilesCommand
		{
			get
			{

				if (_downloadFilesCommand == null)
				{
					_downloadFilesCommand = new DelegateCommand(ExecuteDownloadFiles);
				}

				return _downloadFilesCommand;
			}
		}

		public ICommand DeleteDirectoriesCommand
		{
			get
			{

				if (_deleteDirectoriesCommand == null)
				{
					_deleteDirectoriesCommand = new DelegateCommand(ExecuteDeleteDirectories);
				}

				return _deleteDirectoriesCommand;
			}
		}

		public ICommand BeepCommand
		{
			get
			{

				if (_beepCommand == null)
				{
					_beepCommand = new DelegateCommand(ExecuteBeep);
				}

				return _beepCommand;
			}
		}

		public ICommand PowerOffCommand
		{
			get
			{

				if (_powerOffCommand == null)
				{
					_powerOffCommand = new DelegateCommand(ExecutePowerOff);
				}

				return _powerOffCommand;
			}
		}

		public ICommand ResetWifiCommand
		{
			get
			{

				if (_resetWifiCommand == null)
				{
					_resetWifiCommand = new DelegateCommand(ExecuteResetWifi);
				}

				return _resetWifiCommand;
			}
		}

		public ICommand QuickFormatCommand
		{
			get
			{

				if (_quickFormatCommand == null)
				{
					_quickFormatCommand = new DelegateCommand(ExecuteQuickFormat);
				}

				return _quickFormatCommand;
			}
		}

		public ICommand StopRecordingDataCommand
		{
			get
			{

				if (_stopRecordingDataCommand == null)
				{
					_stopRecordingDataCommand = new DelegateCommand(ExecuteStopRecordingData);
				}

				return _stopRecordingDataCommand;
			}
		}

		public ICommand StartRecordingDataCommand
		{
			get
			{

				if (_startRecordingDataCommand == null)
				{
					_startRecordingDataCommand = new DelegateCommand(ExecuteStartRecordingData);
				}

				return _startRecordingDataCommand;
			}
		}

		/// <summary>
		/// Set sample Rate
		/// </summary>
		public ICommand SetSampleRateCommand
		{
			get
			{

				if (_setSampleRateCommand == null)
				{
					// The generic parameter types the command argument as a SampleRate, and
					// SetGainCommand types its argument as a Gain.
					_setSampleRateCommand = new DelegateCommand<SampleRate>(ExecuteSetSampleRateCommand);
				}

				return _setSampleRateCommand;
			}
		}

		/// <summary>
		/// Set Gain
		/// </summary>
		public ICommand SetGainCommand
		{
			get
			{

				if (_setGainCommand == null)
				{
					_setGainCommand = new DelegateCommand<Gain>(ExecuteSetGainCommand);
				}

				return _setGainCommand;
			}
		}
		#endregion //commands

		#region Timer Events/Delegates
		/// <summary>
		/// Update and compute Irregular timer state
		/// </summary>
		/// <param name="state"></param>
		public void OnUpdateTimer(object state)
        {
            // Directory polling runs only when a node and a non-empty unit source exist; the UI
            // refresh further down runs on every tick regardless.
            if (AtomObjectNode != null && _atomsSource != null)
            {
                if (_atomsSource.Count() > 0)
                {
	                _dirCommandTimerCountToWaitBeforeSending++;
	                // The counter throttles directory requests to fewer ticks than the timer
	                // fires. For example, with a 500 ms interval and a 2000 ms delay, 4 × 500 =
	                // 2000 is not greater than 2000, so requests go out on the fifth tick. The
	                // counter then resets to 0.
	                if (_dirCommandTimerCountToWaitBeforeSending * _updateIntervalInMS > _delayInMsBeforeSendingDirectoryCommand)
	                {
		                _dirCommandTimerCountToWaitBeforeSending = 0;
		                // view of this connected atom
		                foreach (Atom atom in _atomsSource.GetList())
		                {
			                // Null entries in the source list are skipped, so only real units are
			                // asked for directories.
			                if (atom != null)
			                {
				                GetAtomDirectories(atom);
			                }
		                }
	                }
                }
            }

			Invoker.Invoke((() =>
			{
                if (AtomObjectNode != null)
                {
                    bool shouldComputeMinMaxDate = false;
                    // The model values are copied into the view model first, so the speed and
                    // count checks below read current data.
                    CopyModelPropertiesToViewModel();
                    double avgSpeedInBytes = 0;
                    // The average speed is clamped into the node's [Min, Max] range. For example,
                    // with min 1000, max 5000 and average 7000, the result is 5000; an average of
                    // 800 gives 1000.
                    if (AtomObjectNode.AverageNetworkSpeedInBytesPerSecond >= AtomObjectNode.MaxNetworkSpeedInBytesPerSecond)
                    {
                        avgSpeedInBytes = AtomObjectNode.MaxNetworkSpeedInBytesPerSecond;
                    }
                    else if (AtomObjectNode.AverageNetworkSpeedInBytesPerSecond <=
                             AtomObjectNode.MinNetworkSpeedInBytesPerSecond)
                    {
                        avgSpeedInBytes = AtomObjectNode.MinNetworkSpeedInBytesPerSecond;
                    }
                    else
                    {
                        avgSpeedInBytes = AtomObjectNode.AverageNetworkSpeedInBytesPerSecond;
                    }
                    

                    double realTimeNetworkSpeedInBytesPerSecond = 0;
                    // The real-time speed is clamped with the same rule as the average.
                    if (AtomObjectNode.RealTimeNetworkSpeedInBytesPerSecond >=
                        AtomObjectNode.MaxNetworkSpeedInBytesPerSecond)
                    {
                        realTimeNetworkSpeedInBytesPerSecond = AtomObjectNode.MaxNetworkSpeedInBytesPerSecond;
                    }
                    else if (AtomObjectNode.RealTimeNetworkSpeedInBytesPerSecond <=
                             AtomObjectNode.MinNetworkSpeedInBytesPerSecond)
                    {
                        realTimeNetworkSpeedInBytesPerSecond = AtomObjectNode.MinNetworkSpeedInBytesPerSecond;
                    }
                    else
                    {
                        realTimeNetworkSpeedInBytesPerSecond = AtomObjectNode.RealTimeNetworkSpeedInBytesPerSecond;
                    }

                    // Each count is compared with the last value seen and then stored. A change
                    // therefore triggers the recompute once, not on every tick.
                    if (AtomObjectNode.TotalValidFiles != _lastTotalValidFiles)
                    {
                        shouldComputeMinMaxDate = true;
                        _lastTotalValidFiles = AtomObjectNode.TotalValidFiles;
                    }

                    if (AtomObjectNode.TotalDirectories != _lastTotalDirectories)
                    {
                        shouldComputeMinMaxDate = true;
                        _lastTotalDirectories = AtomObjectNode.TotalDirectories;
                    }

					// Once the user has changed the time range, changed counts no longer rescale
					// the view.
					if (shouldComputeMinMaxDate && !TimeRangeChangedByUser)
					{
						ComputeMinMaxDate();
						ComputeTimeLineTicks();
					}
                }

                // State checks run on every tick, even when AtomObjectNode is null.
                CheckAndUpdateStates();

            }), true);

        }
		#endregion timer events/delegates


		#region Atom added/removed event
		/// <summary>
		/// Create and add a AtomViewModel when AtomsManager add a new Atom
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="atom"></param>
		private void OnAtomAdded(object sender, Atom atom)

        {
			Invoker.Invoke(() =>
            {
				try
				{
					// A null unit is ignored and nothing is added.
					if (atom == null)
						return;

                    // The null-conditional result is null, not false, when AtomObjectNode is null.
                    // In that case the filter does not apply and the unit is added.
                    if (AtomObjectNode?.IsAtomExist(atom) == false)
                    {
						// filters
						return;
					}


					try
					{
						// This guards against duplicates: if any entry already belongs to this
						// unit, nothing more is added. An ArgumentNullException from the lookup is
						// swallowed and adding goes ahead.
						if (CommonTimesViewModelCollection?.FirstElement(x => x.Atom.Equals(atom)) != null)
						{
							return;
						}
					}
					catch (ArgumentNullException) { }

					// The loop bound is inclusive. In normal mode max is 0 and one entry is
					// created; in demo mode with AdditionalAtomsGroups = 2, i runs 0, 1, 2 and
					// three entries are created for the same unit.
					var max = 0;
					if (DebuggableObservableObject.DemoEnable)
					{
						max = AdditionalAtomsGroups;
					}

					for (int i = 0; i <= max; i++)
					{
						try
						{
							// A failure to create one entry is logged, and the remaining
							// iterations still run.
							var cVM = CreateCommonTimesViewModel(atom);
							CommonTimesViewModelCollection.Add(cVM);
						}
						catch (Exception ex)
						{
							string message = "Exception while creating CommonTimesViewModel for Atom " + atom?.SerialNumber + " with IP " + atom?.IP + " : " + ex.Message;
							LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);

						}
					}

					CheckAndUpdateStates();
					AddDemoMarkers();

					// With automatic rescaling on, the range is always recomputed. Otherwise it is
					// recomputed only while no valid range exists yet and the user has not changed
					// it.
					if (RescaleAutomaticalyWhenDirOrFileTimeChanged)
					{
						ComputeMinMaxDate();
						ComputeTimeLineTicks();
					}
                    else if (!DateInitialized && !TimeRangeChangedByUser)
                    {
						ComputeMinMaxDate();
						ComputeTimeLineTicks();
					}

				}
				catch (Exception ex)
				{

					string message = "Exception when adding atom to AtomsCommonTimesViewModel: " + ex.Message;

					LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
				}
			}, true);
		}

		/// <summary>
		/// Remove a AtomViewModel when AtomsManager remove a Atom
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="atom"></param>
		private void OnAtomRemoved(object sender, Atom atom)
		{
			Invoker.Invoke(() =>
			{
				try
				{

                    // As in OnAtomAdded, a null AtomObjectNode makes this test null, so the filter
                    // is bypassed.
                    if (AtomObjectNode?.IsAtomExist(atom) == false)
                    {
						// filters
						return;
					}
					
					
					List<CommonTimesViewModel> atmCommonTimeViewModel = null;
					try
					{
						// All entries for the unit are collected, which in demo mode can be
						// several copies; the unit is compared with Equals.
						atmCommonTimeViewModel = CommonTimesViewModelCollection?.GetList(x => x.Atom.Equals(atom));
						if (atmCommonTimeViewModel == null)
							return;
					}
					catch (ArgumentNullException) { 
						return; }

					if (atmCommonTimeViewModel?.Count > 0)
					{
						foreach (var c in atmCommonTimeViewModel)
						{
							try
							{
								// Each entry is removed from the collection and then disposed. A
								// failure on one is logged and the loop continues with the rest.
								CommonTimesViewModelCollection?.Remove(c);
								c?.Dispose();
							}
							catch (Exception ex)
							{
								string message = "Exception when removing CommonTimesViewModel from CommonTimesViewModelCollection when Atom " + atom?.SerialNumber + " with IP " + atom?.IP + " was removed: " + ex.Message;

								LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
							}

						}

						// The range is recomputed only when at least one entry was found for the
						// removed unit, under the same rescale rule as when adding.
						if (RescaleAutomaticalyWhenDirOrFileTimeChanged)
						{
							ComputeMinMaxDate();
							ComputeTimeLineTicks();
						}
						else if (!DateInitialized && !TimeRangeChangedByUser)
						{
							ComputeMinMaxDate();
							ComputeTimeLineTicks();
						}
					}

				}
				catch (Exception ex)
				{

					string message = "Exception when removing atom from AtomsCommonTimesViewModel: " + ex.Message;

					LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
				}
			}, true);
		}
		#endregion atom added/removed event

		#region handler Events
		/// <summary>
		/// Handles property changed events from HandlerControlViewModel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnHandlerPropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			

			// Each handler property is forwarded as the notification of its matching "Binding"
			// wrapper property, so views bound to the wrappers refresh. Names without a mapping
			// are ignored, and the sender is not checked.
			if (e.PropertyName == nameof(IsComputeCommonTimeWindowsInProgress))
			{
				OnPropertyChanged(nameof(IsComputeCommonTimeWindowsInProgressBinding));
			}
			else if (e.PropertyName == nameof(TimeSpanThresholdForFilesView))
			{
				OnPropertyChanged(nameof(TimeSpanThresholdForFilesViewBinding));
			}
			else if (e.PropertyName == nameof(RescaleAutomaticalyWhenDirOrFileTimeChanged))
			{
				OnPropertyChanged(nameof(RescaleAutomaticalyWhenDirOrFileTimeChangedBinding));
			}
			else if (e.PropertyName == nameof(ShowFilesOrDirectoriesBorder))
			{
				OnPropertyChanged(nameof(ShowFilesOrDirectoriesBorderBinding));
			}
			else if (e.PropertyName == nameof(ShowFilesOrDirectoriesName))
			{
				OnPropertyChanged(nameof(ShowFilesOrDirectoriesNameBinding));
			}
			else if (e.PropertyName == nameof(ComputeTimeWindowsObjectType))
			{
				OnPropertyChanged(nameof(ComputeTimeWindowsObjectTypeBinding));
			}
			else if (e.PropertyName == nameof(FileListMode))
			{
				OnPropertyChanged(nameof(FileListModeBinding));
			}
			else if (e.PropertyName == nameof(ComputeTimeWindowMode))
			{
				OnPropertyChanged(nameof(ComputeTimeWindowModeBinding));
			}
			else if (e.PropertyName == nameof(ShowSelectionCountColumns))
			{
				OnPropertyChanged(nameof(ShowSelectionCountColumnsBinding));
			}
			else if (e.PropertyName == nameof(ShowHeaderColumn))
			{
				OnPropertyChanged(nameof(ShowHeaderColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowSerialNumberColumn))
			{
				OnPropertyChanged(nameof(ShowSerialNumberColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowCommandButtonsColumn))
			{
				OnPropertyChanged(nameof(ShowCommandButtonsColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowPercentageCompletedColumn))
			{
				OnPropertyChanged(nameof(ShowPercentageCompletedColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowTimeRemainingColumn))
			{
				OnPropertyChanged(nameof(ShowTimeRemainingColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowConnectionColumn))
			{
				OnPropertyChanged(nameof(ShowConnectionColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowBatteryChargeColumn))
			{
				OnPropertyChanged(nameof(ShowBatteryChargeColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowIgnoreColumn))
			{
				OnPropertyChanged(nameof(ShowIgnoreColumnBinding));
			}
			else if (e.PropertyName == nameof(ShowMainNetworkConnectionStatus))
			{
				OnPropertyChanged(nameof(ShowMainNetworkConnectionStatusBinding));
			}
			else if (e.PropertyName == nameof(ShowComputeTimeWindowButton))
			{
				OnPropertyChanged(nameof(ShowComputeTimeWindowButtonBinding));
			}
			else if (e.PropertyName == nameof(ShowImportPeriodsButton))
			{
				OnPropertyChanged(nameof(ShowImportPeriodsButtonBinding));
			}

			else if (e.PropertyName == nameof(ShowSettingsButton))
			{
				OnPropertyChanged(nameof(ShowSettingsButtonBinding));
			}
			else if (e.PropertyName == nameof(ShowHelpButton))
			{
				OnPropertyChanged(nameof(ShowHelpButtonBinding));
			}
			else if (e.PropertyName == nameof(ShowDownloadButton))
			{
				OnPropertyChanged(nameof(ShowDownloadButtonBinding));
			}
			else if (e.PropertyName == nameof(ShowSelectDataFolderButton))
			{
				OnPropertyChanged(nameof(ShowSelectDataFolderButtonBinding));
			}
			else if (e.PropertyName == nameof(ShowSelectPeriodButton))
			{
				OnPropertyChanged(nameof(ShowSelectPeriodButtonBinding));
			}
			else if (e.PropertyName == nameof(ShowAdvancedContextMenu))
			{
				OnPropertyChanged(nameof(ShowAdvancedContextMenuBinding));
			}
		}
		#endregion handler events

		#region DebuggableObservableObject events
		/// <summary>
		/// Demo mode event changed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="enable"></param>
		private void OnDemoEnableChanged(Object sender, bool enable)
		{
			// update
			if (AdditionalAtomsGroups != 0)
			{
				// The collection is rebuilt only when extra demo groups are configured; with 0
				// groups the entry count per unit does not depend on demo mode.
				LoadCommonTimesViewModel(_atomsSource);
			}

		}

		/// <summary>
		/// Debug mode event changed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="enable"></param>
		private void OnDebugEnableChanged(Object sender, bool enable)
		{
			if (!enable)
			{
				// Turning debug off hides the selection count columns, but turning it on does not
				// show them again.
				ShowSelectionCountColumns = false;
			}
		}

		private void OnUserDiagnosticsEnableChanged(Object sender, bool enable)
		{
		}

		private void OnCultureChangedEvent(Object sender, CultureChangedEventArgs e)
		{
			// update
			if (e.OldCultureName != e.NewCultureName)
			{
				// Ticks are rebuilt only when the culture name actually differs, not on every
				// culture event.
				ComputeTimeLineTicks();
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Kill timer
		/// </summary>
		public async void KillTimer(bool waitForTimerToExit = false, int iTimeoutInMilliseconds = 4000)
		{
			// Because the method is async void, callers cannot await it and it returns at the
			// first await. Exceptions raised after that await are still caught by the try below.
			if (UpdateTimer != null)
			{
				try
				{
					if (waitForTimerToExit)
					{
						WaitHandle directoryChangeEvent = new AutoResetEvent(initialState: false);
						// The timer signals the handle when disposal completes. The wait below
						// gives up after iTimeoutInMilliseconds, and UpdateTimer is cleared whether
						// or not the signal came. The handle is disposed only once signaled: after a
						// timeout the timer may still signal it.
						UpdateTimer.Dispose(directoryChangeEvent);
						// wait for one comand asynchronously 
						if (await directoryChangeEvent.WaitOneAsync(iTimeoutInMilliseconds))
						{
							directoryChangeEvent.Dispose();
						}
					}
					else
					{
						UpdateTimer.Dispose();
					}

					UpdateTimer = null;
				}
				catch (Exception ex)
				{
					string message = "Exception when disposing AtomsCommonTimesViewModel timer: " + ex.Message;

					LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
				}
			}
		}



		/// <summary>
		/// Clean and disposes all AtomsCommonTimesViewModel from main dictionary collection
		/// </summary>
		public void CleanCommonTimesViewModelCollection()
        {
			// Elements are disposed while they are still in the collection, and only then is the
			// collection emptied.
			CommonTimesViewModelCollection?.DisposeElements();
			CommonTimesViewModelCollection?.Clear();
		}

		/// <summary>
		/// Compute Max min date when an AtomObject is added or removed
		/// </summary>
		public void ComputeMinMaxDate()
        {
            if (CommonTimesViewModelCollection.Count > 0)
            {
                try
                {
                    // The range runs from the earliest StartDate to the latest EndDate over all
                    // entries. For example, unit A at 10:00–12:00 and unit B at 11:00–13:00 give
                    // MinDate 10:00 and MaxDate 13:00.
                    DateTime maxDate = CommonTimesViewModelCollection.Max(a => a.Atom.EndDate);
                    DateTime minDate = CommonTimesViewModelCollection.Min(a => a.Atom.StartDate);

                    // An inverted range, or either extreme at the DateTime sentinel values, leaves
                    // MinDate and MaxDate unchanged and marks the range as not initialized.
                    if (minDate > maxDate || maxDate == DateTime.MaxValue || minDate == DateTime.MinValue)
                    {

                        DateInitialized = false;

                    }
                    else
                    {
                        DateInitialized = true;
                        MaxDate = maxDate;
                        MinDate = minDate;
                        MaxDate = maxDate;
                        MinDate = minDate;
                    }
                }
                catch (ArgumentNullException ex)
                {
	                DateInitialized = false;
					string message = "ArgumentNullException when looking for maximum date time in Atom: " + ex.Message;
	                LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
                }
                catch (System.InvalidOperationException)
                {
					DateInitialized = false;

				}
                catch (Exception ex)
                {
					DateInitialized = false;
					string message =
						"Exception when looking for maximum date time in Atom: " + ex.Message;
					LogManager.WriteAll(message, ex.StackTrace, LogMessageType.Error);
				}
            }
            else
            {
				// With no units, the range falls back to the span of the markers. DateInitialized
				// stays false, so the next unit added recomputes the range.
				if (MarkersRangeCollection?.IsAnyMarkers == true)
				{
	                MaxDate = MarkersRangeCollection.Markers.Max(a => a.EndDate);
	                MinDate = MarkersRangeCollection.Markers.Min(a => a.StartDate);
	                DateInitialized = false;
				}
				else
				{
					// With no units and no markers, the range has zero width at the current UTC
					// time.
					MinDate = DateTime.UtcNow;
					MaxDate = MinDate;
					DateInitialized = false;
				}
			}
        }


        #endregion
    }
}
