using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.MVVM;
using System.Collections.Generic;
using System.Linq;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// View Model for the Gain selection
    /// </summary>
    public class GainsViewModel : BaseViewModel
    {
        private Gain _selectedGain = null;  // store the last selected Gain from the List
        private string _displayedGain;      // store the string that will be displayed in the Combobox
        private readonly string _pendingSymbol = "*";
        private bool _pendingUpdate;
        private string _gainStatus = "";

        public List<Gain> GainList { get; set; }

        public string GainStatus
        {
            get => _gainStatus;
            set
            {
                SetProperty(ref _gainStatus, value);
            }
        }

        public bool PendingUpdate
        {
            get => _pendingUpdate;
            set
            {
                SetProperty(ref _pendingUpdate, value);
                UpdateDisplayedGain();
            }
        }

        /// <summary>
        /// The Selected Gain from the List
        /// </summary>
        public Gain SelectedGain
        {
            get { return _selectedGain; }
            set
            {
                try
                {
                    Gain selectedGain = GainList.Where(a => a.GainsChoice == value?.GainsChoice).FirstOrDefault() ?? GainList[0];

                    SetProperty(ref _selectedGain, selectedGain);
                    UpdateDisplayedGain();

                    // If the selected Gain is the First item in the Gain List we are in Undefined State
                    if (selectedGain == null || selectedGain.GainsChoice == GainsChoice.UNDEFINED)
                    {
                        IsUndefinedGain = true;
                        DisplayUndefinedGain = true;
                    }
                    else
                    {
                        IsUndefinedGain = false;
                        DisplayUndefinedGain = false;
                    }
                }
                catch (System.Exception)
                {
                    IsUndefinedGain = true;
                    DisplayUndefinedGain = true;
                }
            }
        }

        /// <summary>
        /// The Combobox Displayed Gain
        /// </summary>
        public string DisplayedGain
        {
            set => SetProperty(ref _displayedGain, value);
            get => _displayedGain;
        }

        private bool _displayUndefinedGain = true;
        /// <summary>
        /// A specific boolean property to indicate if the First Gain entry should be enable or not
        /// </summary>
        public bool DisplayUndefinedGain
        {
            get => _displayUndefinedGain;
            set
            {
                SetProperty(ref _displayUndefinedGain, value);
                // Enable or Disable depending of the new value
                GainList[0].Enable = value;
            }
        }

        /// <summary>
        /// If the Instrument is in undefined state
        /// </summary>
        public bool IsUndefinedGain { get; private set; } = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public GainsViewModel()
        {
            GainList = new List<Gain>()
            {
                new Gain(){ GainsChoice = GainsChoice.UNDEFINED },
                new Gain(){ GainsChoice = GainsChoice._0db },
                new Gain(){ GainsChoice = GainsChoice._6db },
                new Gain(){ GainsChoice = GainsChoice._12db },
                new Gain(){ GainsChoice = GainsChoice._18db },
                new Gain(){ GainsChoice = GainsChoice._24db },
                new Gain(){ GainsChoice = GainsChoice._30db },
                new Gain(){ GainsChoice = GainsChoice._36db },
            };

            SetUndefinedGain();
        }

        /// <summary>
        /// Set the Instrument to Undefined State
        /// </summary>
        public void SetUndefinedGain()
        {
            SelectedGain = GainList[0];
            DisplayUndefinedGain = true;
        }

        private void UpdateDisplayedGain()
        {
            if (_pendingUpdate)
            {
                if (_selectedGain?.Name != null)
                {
                    DisplayedGain = _selectedGain.Name + " " + _pendingSymbol;
                }
                else
                {
                    DisplayedGain = "";
                }

                foreach (Gain a in GainList)
                {
                    if (a.GainsChoice == _selectedGain?.GainsChoice)
                    {
                        a.PendingUpdate = true;
                    }
                    else
                    {
                        a.PendingUpdate = false;
                    }
                }
            }
            else
            {
                if (_selectedGain?.Name != null)
                {
                    DisplayedGain = _selectedGain.Name;
                }
                else
                {
                    DisplayedGain = "";
                }

                foreach (Gain a in GainList)
                {
                    a.PendingUpdate = false;
                }
            }

        }
    }
}
