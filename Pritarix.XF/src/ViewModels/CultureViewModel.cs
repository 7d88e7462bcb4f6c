/*
 * Tracks the selected UI culture, asks a CulturesAssembliesManager to switch to it, and then
 * notifies listeners through an event and an optional callback. On Android the notification is
 * delayed by 2000 ms through a fire-and-forget task; on other platforms it fires at once.
 * Assigning the manager seeds SelectedCulture from the manager's current culture name. The
 * supported-culture list is read from the manager and is null while no manager is set.
 */
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Cultures;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pritarix.XF.ViewModels
{
    public class CultureViewModel : BaseViewModel
    {
        Culture _selectedCulture;
        CulturesAssembliesManager _culturesAssembliesManager;

        public event EventHandler<CultureChangedEventArgs> CultureChangedEvent;
        Action cultureChangedAction;

        public CultureViewModel()
        {
             CultureChangeDelayInMilliSeconds = 0;
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                CultureChangeDelayInMilliSeconds = 2000;
            }
        }
        public int CultureChangeDelayInMilliSeconds { get; set; }
        public CulturesAssembliesManager CulturesAssembliesManager
        {
            get
            {
                return _culturesAssembliesManager;
            }
            set
            {
                _culturesAssembliesManager = value;
                if (_culturesAssembliesManager != null)
                {
                    SelectedCulture = new Culture(_culturesAssembliesManager.SelectedCulturesName);
                }
            }
        }
        public Action CultureChangedAction { get => cultureChangedAction; set => cultureChangedAction = value; }
        private void CultureChanged()
        {
            // The event is raised before the callback. Both use the culture stored when this runs,
            // so after the Android delay, a selection made during those two seconds wins.
            CultureChangedEvent?.Invoke(this, new CultureChangedEventArgs(_selectedCulture));
            CultureChangedAction?.Invoke();
        }

        public async Task WaitForControlToDismiss()
        {
            await Task.Delay(CultureChangeDelayInMilliSeconds);
            CultureChanged();
        }


        public  Culture SelectedCulture
        {
            set
            {
                if (SetProperty(ref _selectedCulture, value))
                {
                    if (_selectedCulture != null)
                    {
                        // Only a culture whose name differs from the manager's current one
                        // triggers ChangeCulture and the notification, so reselecting the active
                        // culture just stores it.
                        if (CulturesAssembliesManager?.SelectedCulturesName != _selectedCulture?.CultureName)
                        {
                            CulturesAssembliesManager?.ChangeCulture(_selectedCulture?.CultureName);
                            if  (CultureChangeDelayInMilliSeconds > 0)
                            {
                                 // The returned task is discarded, so the setter returns before
                                 // listeners run, and an exception from a handler does not reach
                                 // this setter's caller.
                                 _ = WaitForControlToDismiss();
                            }
                            else
                            { 
                                CultureChanged();
                            }
                        }
                    }

                }
            }
            get
            {
                return _selectedCulture;
            }
        }

        public List<Culture> SupportedCulturesList
        {
            get
            {
                return CulturesAssembliesManager?.FinalCultureList;
            }
            set
            {
                
                if (CulturesAssembliesManager != null)
                {
                    SetProperty(CulturesAssembliesManager.FinalCultureList, value);
                }
            }
        }
    }
}
