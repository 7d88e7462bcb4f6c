/*
 * Holds the sample-rate choices offered to the user, the one selected and the text shown for it.
 * SampleRateList keeps UNDEFINED at index 0, and several members rely on that position: the
 * fallback selection, SetUndefinedSampleRate and the Enable flag toggled by
 * DisplayUndefinedSampleRate. Setting SelectedSampleRate or PendingUpdate calls
 * UpdateDisplayedSampleRate, which rewrites DisplayedSampleRate and the PendingUpdate flag on each
 * list entry.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Models.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace Pritarix.Standard.Atoms.ViewModels
{
    public class SampleRatesViewModel : MVVM.BaseViewModel
    {
        private SampleRate _selectedSampleRate;

        /// <summary>
        /// Set only by the SelectedSampleRate setter, with no change notification of its own.
        /// </summary>
        public bool IsUndefinedSampleRate { get; private set; } = true;

        private string _displayedSampleRate;

        private bool _pendingUpdate;

        private bool _displayUndefinedSampleRate = true;

        readonly string _pendingSymbol = "*";

        private string _sampleRateStatus = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        public SampleRatesViewModel()
        {
            // UNDEFINED must stay first; the list is built before SetUndefinedSampleRate runs
            // because the SelectedSampleRate setter searches it.
            SampleRateList = new List<SampleRate>
            {
                new SampleRate { SampleRatesChoice = SampleRatesChoice.UNDEFINED },
                new SampleRate { SampleRatesChoice = SampleRatesChoice._250us },
                new SampleRate { SampleRatesChoice = SampleRatesChoice._500us },
                new SampleRate { SampleRatesChoice = SampleRatesChoice._1ms },
                new SampleRate { SampleRatesChoice = SampleRatesChoice._2ms },
                new SampleRate { SampleRatesChoice = SampleRatesChoice._4ms },
                new SampleRate { SampleRatesChoice = SampleRatesChoice._10ms },
            };
            SetUndefinedSampleRate();
        }

        public List<SampleRate> SampleRateList { get; set; }

        public string SampleRateStatus
        {
            get
            {
                return _sampleRateStatus;
            }
            set
            {
                SetProperty(ref _sampleRateStatus, value,
                    nameof(SampleRateStatus));
            }
        }

        public bool PendingUpdate
        {
            get { return _pendingUpdate; }
            set
            {
                SetProperty(ref _pendingUpdate, value,
                    nameof(PendingUpdate));

                UpdateDisplayedSampleRate();
            }
        }

        public SampleRate SelectedSampleRate
        {
            get
            {
                return _selectedSampleRate;
            }
            set
            {
                try
                {
                    // The list's own instance with the same choice is stored, not the passed
                    // object, so the selection always refers to an entry of SampleRateList. A null
                    // value or a choice missing from the list throws and lands in the catch, which
                    // falls back to UNDEFINED.
                    SampleRate sampleRate = SampleRateList.Where(a => a.SampleRatesChoice == value.SampleRatesChoice).First();
                    SetProperty(ref _selectedSampleRate, sampleRate,
                        nameof(SelectedSampleRate));

                    // Runs after SetProperty so the display reads the new selection.
                    UpdateDisplayedSampleRate();

                    if (sampleRate == null || sampleRate.SampleRatesChoice == SampleRatesChoice.UNDEFINED)
                    {
                        IsUndefinedSampleRate = true;
                        DisplayUndefinedSampleRate = true;
                    }
                    else
                    {
                        IsUndefinedSampleRate = false;
                        DisplayUndefinedSampleRate = false;
                    }
                }
                catch
                { 
                    SetProperty(ref _selectedSampleRate, SampleRateList[0],
                        nameof(SelectedSampleRate));

                    UpdateDisplayedSampleRate();

                    IsUndefinedSampleRate = true;
                    DisplayUndefinedSampleRate = true;
                }
            }
        }

        public string DisplayedSampleRate
        {
            get { return _displayedSampleRate; }
            set
            {
                SetProperty(ref _displayedSampleRate, value,
                    nameof(DisplayedSampleRate));
            }
        }


        public bool DisplayUndefinedSampleRate
        {
            get { return _displayUndefinedSampleRate; }
            set
            {
                SetProperty(ref _displayUndefinedSampleRate, value,
                    nameof(DisplayUndefinedSampleRate));

                // Ties the UNDEFINED entry's Enable flag to this property, so that entry is
                // enabled only while undefined is displayed.
                SampleRateList[0].Enable = value;
            }
        }

        void UpdateDisplayedSampleRate()
        {
            // With a pending update the selected name gets " *" appended and only the matching
            // entry is flagged pending; otherwise the plain name shows and every entry's flag is
            // cleared.
            if (_pendingUpdate)
            {
                if (_selectedSampleRate?.Name != null)
                {
                    DisplayedSampleRate = _selectedSampleRate.Name + " " + _pendingSymbol;
                }
                else
                {
                    DisplayedSampleRate = "";
                }

                foreach (var s in SampleRateList)
                {
                    if (s.SampleRatesChoice == _selectedSampleRate?.SampleRatesChoice)
                    {
                        s.PendingUpdate = true;
                    }
                    else
                    {
                        s.PendingUpdate = false;
                    }
                }
            }
            else
            {
                if (_selectedSampleRate?.Name != null)
                {
                    DisplayedSampleRate = _selectedSampleRate.Name;
                }
                else
                {
                    DisplayedSampleRate = "";
                }

                foreach (var s in SampleRateList)
                {
                    s.PendingUpdate = false;
                }
            }
        }

        /// <summary>
        /// Sets SelectedSampleRate to UNDEFINED and enables it.
        /// </summary>
        public void SetUndefinedSampleRate()
        {
            SelectedSampleRate = SampleRateList[0];
            DisplayUndefinedSampleRate = true;
        }
    }
}
