/*
 * Holds a fixed two-entry list of acquisition modes, continuous then discrete, with localized
 * names, and tracks which one is selected. The constructor selects the first entry. Setting
 * SelectedMode also copies that mode's name into DisplayedMode, and both values are stored through
 * the base class's SetProperty.
 */
using Pritarix.Standard.Azure.Mag.Models.Acquisition;
using Pritarix.Standard.MVVM;
using System.Collections.Generic;
using Pritarix.XF.Resources;
namespace Pritarix.XF.ViewModels
{
    public class AcquisitionModeViewModel: BaseViewModel
    {
        AcquisitionMode selectedMode;
        public List<AcquisitionMode> AcquisitionModeList { get; set; } = new List<AcquisitionMode>{
               new AcquisitionMode
                {
                    Name = LibResources.AcquisitionModeContinuous,
                    Id = Mode.CONTINUOUS
                },
               new AcquisitionMode
                {
                    Name = LibResources.AcquisitionModeDiscrete,
                    Id = Mode.DISCRETE
                }
        };
        public AcquisitionModeViewModel()
        {            
            SelectedMode = AcquisitionModeList[0];
        }
        string displayedMode;
        public AcquisitionMode SelectedMode
        {
            set
            {
                SetProperty(ref selectedMode, value);
                DisplayedMode = selectedMode.Name ?? "";
            }
            get
            {
                // Reading the selection refreshes DisplayedMode from the mode's current Name, so a
                // rename after selection shows up on the next read. The refresh is skipped while
                // DisplayedMode is still null or nothing is selected.
                if (DisplayedMode != null && selectedMode != null)
                {
                    DisplayedMode = selectedMode.Name ?? "";
                }
                return selectedMode;
            }
        }
        public string DisplayedMode
        {
            set
            {
                SetProperty(ref displayedMode, value);
            }
            get
            {
                return displayedMode;
            }
        }
    }
}
