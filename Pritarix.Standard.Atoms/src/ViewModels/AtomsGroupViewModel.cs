/*
 * A tree-view item that wraps one AtomsGroup and builds an AtomViewModel child for each non-null
 * Atom in the group's collection. Most commands (file and folder lists, downloads, deletes, beep,
 * power off, Wi-Fi reset, format, recording, sample rate, gain) are forwarded to AtomsCommand with
 * the group as target. Selecting the item creates or reloads the descendant and common-times view
 * models for the same group. The periodic timer callback refreshes the group number, atom count
 * and command descriptions. Sample-rate and gain changes use a disable flag against re-entry, then
 * mark atoms and child view models as pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Atoms.ViewModels
{
	public class AtomsGroupViewModel : AtomTreeViewItemViewModel
	{
		private AtomsGroup _atomsGroup;
		private int _atomGroupNumber;

		public AtomsGroupViewModel(
			AtomsGroup atomsGroup,
			NetworkInterfaceViewModel parent,
			bool lazyLoadChildren = false)
			: base(atomsGroup, parent, lazyLoadChildren)
		{
			ItemName = nameof(AtomsGroupViewModel);
			FilesListCommandDescription = $"Get List of every Files from every Atom in this Group";
			DirectoriesListCommandDescription = $"Get List of every Directories from every Atom in this Group";
			AtomsGroup = atomsGroup;
			// Index is zero-based and the displayed number one-based, so index 0 shows as group 1.
			AtomGroupNumber = AtomsGroup.Index + 1;
			// With lazy loading, no children are built here.
			if (!lazyLoadChildren)
			{
				LoadChildren();
				IsExpanded = true;
			}

			// Subscribes only after the initial load, so later changes to the atom collection
			// reach OnAtomObjectsCollectionChanged.
			AtomsGroup.AtomsCollection.CollectionChanged += OnAtomObjectsCollectionChanged;
		}

		public AtomsGroup AtomsGroup
		{
			get => _atomsGroup;
			set => SetProperty(ref _atomsGroup, value);
		}

		/// <summary>
		/// Returns null while the placeholder dummy child is present or Children is null. Cast is
		/// deferred, so a child that is not an AtomViewModel throws only when the sequence is
		/// enumerated.
		/// </summary>
		public IEnumerable<AtomViewModel> ChildrenViewModel
		{
			get
			{
				if (HasDummyChild)
				{
					return null;
				}

				var list = Children;
				if (list == null)
				{
					return null;
				}

				return list.Cast<AtomViewModel>();
			}
		}

		public int AtomGroupNumber
		{
			get => _atomGroupNumber;
			private set => SetProperty(ref _atomGroupNumber, value);
		}

		/// <summary>
		/// Leaves Children unchanged if the group or its collection is null, skips null atoms, and
		/// appends without clearing existing children.
		/// </summary>
		protected override void LoadChildren()
		{
			if (AtomsGroup == null)
			{
				return;
			}

			if (AtomsGroup.AtomsCollection != null)
			{
				var childList = AtomsGroup.AtomsCollection.GetList();
				foreach (Atom childAtom in childList)
				{
					if (childAtom == null)
					{
						continue;
					}

					var childViewModel = CreateChildViewModel(childAtom);
					Children.Add(childViewModel);
				}
			}
		}

		/// <summary>
		/// Virtual so a subclass can supply its own common-times view model.
		/// </summary>
		public virtual AtomsCommonTimesViewModel CreateAtomsCommonTimesViewModel(AtomsGroup atomsGroup)
		{
			return new AtomsCommonTimesViewModel(atomsGroup);
		}

		public virtual AllAtomsDescendantViewModel CreateAllAtomsDescendantViewModel(AtomsGroup atomsGroup)
		{
			return new AllAtomsDescendantViewModel(atomsGroup);
		}

		/// <summary>
		/// The first selection creates both detail view models. Later selections reuse them and
		/// reload them with the current group. Nothing happens while _cleaning is set.
		/// </summary>
		protected override void OnTreeViewItemSelected()
		{
			if (_cleaning)
			{
				return;
			}

			if (AllAtomsDescendantViewModel == null)
			{
				AllAtomsDescendantViewModel = CreateAllAtomsDescendantViewModel(AtomsGroup);
			}
			else
			{
				AllAtomsDescendantViewModel.LoadAtomViewModels(AtomsGroup);
			}

			if (AtomsCommonTimesViewModel == null)
			{
				AtomsCommonTimesViewModel = CreateAtomsCommonTimesViewModel(AtomsGroup);
			}
			else
			{
				AtomsCommonTimesViewModel.LoadCommonTimesViewModel(AtomsGroup);
			}
		}

		protected override void OnTreeViewItemUnselected()
		{
		}

		protected override void OnUpdateTimerChildren()
		{
			base.OnUpdateTimerChildren();
			if (AtomsGroup == null)
			{
				return;
			}

			// Recomputed on every tick so the number follows any change to the group's index.
			AtomGroupNumber = AtomsGroup.Index + 1;
			if (AtomsGroup.AtomsCollection != null)
			{
				// When the collection is null, TotalAtoms keeps its previous value.
				TotalAtoms = AtomsGroup.AtomsCollection.Count;
			}

			// The description switches from "Download" to "Re-download" once the completed flag is
			// set.
			if (FilesListCommandCompleted)
			{
				FilesListCommandDescription = $"Re-download the File List from every Atom in this Group";
			}
			else
			{
				FilesListCommandDescription = $"Download the File List from every Atom in this Group";
			}

			if (DirectoriesListCommandCompleted)
			{
				DirectoriesListCommandDescription = $"Re-download the Folder List from every Atom in this Group";
			}
			else
			{
				DirectoriesListCommandDescription = $"Download the Folder List from every Atom in this Group";
			}

			UpdateSampleRate();
			UpdateGain();
		}

		/// <summary>
		/// Children are created with lazy loading enabled.
		/// </summary>
		public override TreeViewItemViewModel CreateChildViewModel(BaseAtomObject atomObject)
		{
			return new AtomViewModel(atomObject as Atom, this, true);
		}

		/// <summary>
		/// Cancellation goes through the group's ScheduleCommand rather than AtomsCommand.
		/// </summary>
		protected override void ExecuteCancelCommand()
		{
			AtomsGroup.ScheduleCommand(false, true, false);
		}

		protected override async void ExecuteDirectoriesList(bool? forceDirectoriesList)
		{
			// A null force flag is treated as false.
			await AtomsCommand.DirectoriesList(
				AtomsGroup,
				BaseAtomObject.SelectionType.None,
				forceDirectoriesList == true
			);
		}

		protected override async void ExecuteFilesList(bool? forceFilesList)
		{
			await AtomsCommand.FilesList(
				AtomsGroup,
				BaseAtomObject.SelectionType.None,
				forceFilesList == true,
				null
			);
		}

		protected override async void ExecuteDownloadFiles()
		{
			// Selects by the invalid-directories and invalid-files flags instead of
			// SelectionType.None.
			await AtomsCommand.DownloadFilesData(
				AtomsGroup,
				BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles,
				null
			);
		}

		protected override async void ExecuteDeleteDirectories()
		{
			// Destructive commands run only when CanDeleteWarning returns true.
			if (CanDeleteWarning())
			{
				await AtomsCommand.DeleteDirectories(
					AtomsGroup,
					BaseAtomObject.SelectionType.InvalidDirectories | BaseAtomObject.SelectionType.InvalidFiles,
					null
				);
			}
		}

		protected override async void ExecuteBeep()
		{
			await AtomsCommand.Beep(AtomsGroup, BaseAtomObject.SelectionType.None);
		}

		protected override async void ExecutePowerOff()
		{
			await AtomsCommand.PowerOff(AtomsGroup, BaseAtomObject.SelectionType.None);
		}

		protected override async void ExecuteResetWifi()
		{
			await AtomsCommand.ResetAtomWifi(AtomsGroup);
		}

		protected override async void ExecuteQuickFormat()
		{
			if (CanDeleteWarning())
			{
				await AtomsCommand.QuickFormat(AtomsGroup, BaseAtomObject.SelectionType.None);
			}
		}

		protected override async void ExecuteStopRecordingData()
		{
			await AtomsCommand.StopRecordingData(AtomsGroup, BaseAtomObject.SelectionType.None);
		}

		protected override async void ExecuteStartRecordingData()
		{
			await AtomsCommand.StartRecordingData(AtomsGroup, BaseAtomObject.SelectionType.None);
		}

		protected override async void ExecuteSetSampleRateCommand(SampleRate sampleRate)
		{
			try
			{
				// Returns without touching the flag, because another call already owns it and will
				// clear it.
				if (DisableUpdateSampleRate)
				{
					return;
				}

				if (sampleRate == null)
				{
					return;
				}

				DisableUpdateSampleRate = true;
				// An UNDEFINED choice releases the flag and sends nothing.
				if (sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
				{
					DisableUpdateSampleRate = false;
					return;
				}

				var success = await AtomsCommand.SetSampleRate(
					AtomsGroup,
					sampleRate.SampleRatesChoice,
					BaseAtomObject.SelectionType.None
				);

				try
				{
					// Only on success is the choice written to every descendant atom, not just
					// direct children, and PendingUpdate is set before the choice itself.
					if (success)
					{
						var toList = AtomsGroup.GetAllDescendentAtoms().GetList();
						foreach (var toAtom in toList)
						{
							if (toAtom == null)
							{
								continue;
							}

							toAtom.SampleRate.PendingUpdate = true;
							toAtom.SampleRate.SampleRatesChoice = sampleRate.SampleRatesChoice;
						}
					}

					// Child view models are updated even when the command failed, and only direct
					// children are reached.
					var childrenList = ChildrenViewModel;
					if (childrenList == null)
					{
						// Clears the flag here because this return skips the final reset.
						DisableUpdateSampleRate = false;
						return;
					}

					foreach (AtomViewModel atomViewModel in childrenList)
					{
						if (atomViewModel == null)
						{
							continue;
						}

						atomViewModel.SampleRatesViewModel.SelectedSampleRate = sampleRate;
						atomViewModel.SampleRatesViewModel.PendingUpdate = true;
					}
				}
				catch (Exception ex)
				{
					LogManager.WriteAll("Exception when setting sample rate in AtomsGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
				}
			}
			catch (Exception ex)
			{
				LogManager.WriteAll("Exception when setting sample rate in AtomsGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
			}

			// Reached after the normal path and after either catch, so a thrown exception still
			// re-enables updates.
			DisableUpdateSampleRate = false;
		}

		/// <summary>
		/// Mirrors ExecuteSetSampleRateCommand for gain, using DisableUpdateGain as the re-entry
		/// guard.
		/// </summary>
		protected override async void ExecuteSetGainCommand(Gain gain)
		{
			try
			{
				if (DisableUpdateGain)
				{
					return;
				}

				if (gain == null)
				{
					return;
				}

				DisableUpdateGain = true;
				if (gain.GainsChoice == GainsChoice.UNDEFINED)
				{
					DisableUpdateGain = false;
					return;
				}

				var success = await AtomsCommand.SetGain(
					AtomsGroup,
					gain.GainsChoice,
					BaseAtomObject.SelectionType.None
				);

				try
				{
					if (success)
					{
						// On success, every descendant atom gets PendingUpdate and the new gain
						// choice.
						var toList = AtomsGroup.GetAllDescendentAtoms().GetList();
						foreach (var toAtom in toList)
						{
							if (toAtom == null)
							{
								continue;
							}

							toAtom.Gain.PendingUpdate = true;
							toAtom.Gain.GainsChoice = gain.GainsChoice;
						}
					}

					var childrenList = ChildrenViewModel;
					if (childrenList == null)
					{
						DisableUpdateGain = false;
						return;
					}

					foreach (AtomViewModel atomViewModel in childrenList)
					{
						if (atomViewModel == null)
						{
							continue;
						}

						// Child view models get the gain whether or not the command succeeded.
						atomViewModel.GainsViewModel.SelectedGain = gain;
						atomViewModel.GainsViewModel.PendingUpdate = true;
					}
				}
				catch (Exception ex)
				{
					LogManager.WriteAll("Exception when setting gain in AtomsGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
				}
			}
			catch (Exception ex)
			{
				LogManager.WriteAll("Exception when setting gain in AtomsGroupViewModel: " + ex.Message, ex.StackTrace, LogMessageType.Error);
			}

			DisableUpdateGain = false;
		}
	}
}
