/*
 * View model that offers the four update-operation modes as a list and keeps the selected mode and
 * its display name in step. Selecting and reading the mode both take one lock. The first mode is
 * selected at construction.
 */
using Pritarix.Standard.Azure.Location;
using Pritarix.Standard.MVVM;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pritarix.XF.Resources;

namespace Pritarix.XF.ViewModels
{
    public class UpdateOperationModeViewModel : BaseViewModel
    {
        public List<UpdateOperationMode> UpdateOperationModeList { get; set; }
        readonly object UpdateLock = new object();

        public UpdateOperationModeViewModel()
        {
            UpdateOperationModeList = new List<UpdateOperationMode>
            {
                new UpdateOperationMode { Name = LibResources.ByTime,              Id = UpdateOperationType.BY_TIME},
                new UpdateOperationMode { Name = LibResources.ByDistance,          Id = UpdateOperationType.BY_DISTANCE},
                new UpdateOperationMode { Name = LibResources.ByTimeOrDistance,    Id = UpdateOperationType.BY_TIME_OR_DISTANCE},
                new UpdateOperationMode { Name = LibResources.ByTimeAndDistance,   Id = UpdateOperationType.BY_TIME_AND_DISTANCE}
            };
            // Selecting through the property rather than the field also fills DisplayedMode with
            // the first mode's name.
            SelectedMode = UpdateOperationModeList[0];
        }            

        UpdateOperationMode selectedMode;
        public UpdateOperationMode SelectedMode
        {
            set
            {
                lock (UpdateLock)
                {
                    SetProperty(ref selectedMode, value);
                    // A null selection shows as an empty string rather than null.
                    DisplayedMode = selectedMode?.Name ?? "";
                }
            }
            get
            {
                lock (UpdateLock)
                {
                    // Reading SelectedMode copies the current Name into DisplayedMode again; this
                    // step is skipped while DisplayedMode is null.
                    if (DisplayedMode != null && selectedMode != null)
                        DisplayedMode = selectedMode.Name ?? "";
                    return selectedMode;
                }
            }
        }

        string displayedMode;
        public string DisplayedMode
        {
            set =>
                SetProperty(ref displayedMode, value);

            get =>
                displayedMode;
        }
    }
}
