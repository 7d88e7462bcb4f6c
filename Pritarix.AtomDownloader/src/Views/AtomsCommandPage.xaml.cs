/*
 * Builds the page's list of every recorder reachable through the first PC's network interfaces and
 * lets the user apply one sample rate and gain through two pickers. The constructor has a fixed
 * order. It reads default acquisition parameters from the first recorder that has an Atom, builds
 * the picker view models from those defaults, then calls InitializeComponent. Only then can it
 * look up the templated pickers and wire the OK and Cancel messages. It also subscribes to the
 * static AtomAdded and AtomRemoved events, which Dispose removes, and starts a one-shot status
 * timer. AdapterAddressChanged tracks Wi-Fi state on iOS, and GetAtomDirectories requests one
 * recorder's directory list under that recorder's command lock.
 */
#pragma warning disable CS0105  // warning if using statement exists more than once

using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading;

using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Pritarix.Standard.MVVM;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.XF.UI.Controls;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.UI;

using Pritarix.Standard.Atoms;
using Pritarix.Standard.Atoms.Events;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Atoms.Services;

using Pritarix.AtomDownloader.ViewModels;
using System.Threading.Tasks;
using Pritarix.Standard.Models.Diagnostics;





namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AtomsCommandPage : AtomContentPageExtended
    {

        #region Fields
        private ICommand _tapCommand;

        /// <summary>
        /// Their Selected values hold the last applied setting. OK compares the pickers against
        /// them, and Cancel restores the pickers from them.
        /// </summary>
        SampleRatesViewModel _sampleRatesViewModel;//
        GainsViewModel _gainsViewModel;//

        bool _updatingGain;// = false;
        bool _updatingSampleRate;// = false;

        bool _connectingToWiFi = false;

        bool _newAtomPage = false;



        bool _timerCallBackStartedExecution = false;

        bool _gainFirstTime = false;
        bool _sampleRateFirstTime = false;

        bool _gainCommandFailed;
        bool _sampleRateCommandFailed;


        /// <summary>
        /// Records whether the previous AdapterAddressChanged check saw Wi-Fi enabled, so adapters
        /// are re-addressed only when Wi-Fi turns on or while no adapter is connected.
        /// </summary>
        bool _previousWifiOn;

        /// <summary>
        /// Blocks a nested re-addressing while the network group's AdapterAddressChanged is
        /// running.
        /// </summary>
        bool _adapterAddressChanging;


        double _columnZeroSize;
        List<ColumnDefinition> _columnsZero;

        double _columnOneSize;
        List<ColumnDefinition> _columnsOne;

        private CustomExtentedPicker sampleRatePicker;
        private CustomExtentedPicker gainPicker;

    
        public Label sampleRateStatusLabel;

        public Label gainStatusLabel;



        /// <summary>
        /// Set by GetDefaultAcquisitionParameters. If no recorder has an Atom, it keeps the enum's
        /// default value.
        /// </summary>
        public GainsChoice DefaultGainsChoice;

        public SampleRatesChoice DefaultSampleRatesChoice;

        double width;
        double height;

        #endregion



        public Thickness SerialNumberMargin
        {
            set { SetValue(SerialNumberMarginProperty, value); }
            get { return (Thickness)GetValue(SerialNumberMarginProperty); }
        }

        public double SerialNumberFrameWidth
        {
            set { SetValue(SerialNumberFrameWidthProperty, value); }
            get { return (double)GetValue(SerialNumberFrameWidthProperty); }
        }

        public double SerialNumberFrameHeight
        {
            set { SetValue(SerialNumberFrameHeightProperty, value); }
            get { return (double)GetValue(SerialNumberFrameHeightProperty); }
        }


        /// <summary>
        /// Created with a period of -1, so the callback fires only once, UpdateStatusIntervalInMS
        /// after creation; repeating it requires re-arming the timer.
        /// </summary>
        protected System.Threading.Timer UpdateStatusTimer { get; set; }


        public SampleRatesViewModel SampleRatesViewModel { get => _sampleRatesViewModel; set => _sampleRatesViewModel = value; }
        public GainsViewModel GainsViewModel { get => _gainsViewModel; set => _gainsViewModel = value; }


        public AllAtomsDescendantViewModel AllAtomsDescendantViewModel { get; set; }

        public AtomsAutoDownload AtomsAutoDownload { get; set; }


        public int UpdateStatusIntervalInMS { get; set; } = 2000;

        public string CurrentSSID { get; set; }

        public string AtomSSID { get; set; } = "atom0000";


        //ICommand

        public ICommand TapCommand => _tapCommand ?? (_tapCommand = 
            new Command((p) => 
            {
                return;
            }));

        public bool UpdatingGain { get => _updatingGain; set => _updatingGain = value; }
        public bool UpdatingSampleRate { get => _updatingSampleRate; set => _updatingSampleRate = value; }

        public bool GainCommandFailed { get => _gainCommandFailed; set => _gainCommandFailed = value; }

        public bool SampleRateCommandFailed { get => _sampleRateCommandFailed; set => _sampleRateCommandFailed = value; }

        public bool CommandButtonVisible { get; set; }



        /// <summary>
        /// additionalAtomsGroups is applied only when demo mode is enabled.
        /// </summary>
        public AtomsCommandPage(MainViewModelXF mainViewModelXF, int additionalAtomsGroups = 0)
        {

            _newAtomPage = true;

            //If we are on a TV
            if (Device.Idiom == TargetIdiom.TV)
            {
                // The command button is shown on TVs and on devices without touch input, and
                // hidden on touch devices.
                CommandButtonVisible = true;
            }
            //if not a touch screen device make command page visible by default
            else if (!InputDevices.IsTouchPresent())
            {
                CommandButtonVisible = true;
            }
            else
            {
                CommandButtonVisible = false;
            }

            MainViewModelXF = mainViewModelXF;


            
            // Both the recorder list and its children refresh every 1000 ms.
            AllAtomsDescendantViewModel = new AllAtomsDescendantViewModel(MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup) { UpdateIntervalInMS = 1000 , UpdateChildrenIntervalInMS = 1000};

            SetViewTitle();

            BindingContext = AllAtomsDescendantViewModel;

            //set IsBusy false
            AllAtomsDescendantViewModel.IsBusy = false;

            IsBusy = false;

            if (DebuggableObservableObject.DemoEnable)
            {
                AllAtomsDescendantViewModel.AdditionalAtomsGroups = additionalAtomsGroups;
                AllAtomsDescendantViewModel.UpdateChildrenIntervalInMS = 1000;
            }

            // Must run after AllAtomsDescendantViewModel exists, because the selected sample rate
            // and gain below are built from the defaults it fills.
            GetDefaultAcquisitionParameters();

            SampleRatesViewModel = new SampleRatesViewModel();
            // Drops the first entry of each list, so that entry is never offered in the picker.
            SampleRatesViewModel.SampleRateList.RemoveAt(0);
            SampleRatesViewModel.SelectedSampleRate = new SampleRate(DefaultSampleRatesChoice);

            GainsViewModel = new GainsViewModel();
            GainsViewModel.GainList.RemoveAt(0);
            GainsViewModel.SelectedGain = new Gain(DefaultGainsChoice);

            // If InitializeComponent throws, the alert is not awaited and construction carries on.
            try
            {
                InitializeComponent();
               
            }
            catch (Exception e)
            {
                this.DisplayAlert("Error", e.Message, "OK");
            }


            atomsListView.ItemsSource = AllAtomsDescendantViewModel.Children;
            

            acquisitionParametersExpander.IsExpanded = IsParametersExpanderExpanded;

            // The labels and pickers live inside the expander's SecondaryView template. They are
            // found by name and can only be looked up after InitializeComponent.
            sampleRateStatusLabel = VisualTreeHelper.GetTemplateChild<Label>(acquisitionParametersExpander.SecondaryView, "sampleRateStatusLabel");
            gainStatusLabel = VisualTreeHelper.GetTemplateChild<Label>(acquisitionParametersExpander.SecondaryView, "gainStatusLabel");

            sampleRatePicker = VisualTreeHelper.GetTemplateChild<Pritarix.XF.UI.Controls.CustomExtentedPicker>(acquisitionParametersExpander.SecondaryView, "sampleRatePicker");
            gainPicker = VisualTreeHelper.GetTemplateChild<Pritarix.XF.UI.Controls.CustomExtentedPicker>(acquisitionParametersExpander.SecondaryView, "gainPicker");



            gainPicker.SelectedItem = GainsViewModel.SelectedGain;
            sampleRatePicker.SelectedItem = SampleRatesViewModel.SelectedSampleRate;


            // On OK, a setting is stored and sent only when its picker holds an item of the right
            // type that differs, by the != operator, from the last applied value. Gain is checked
            // and applied before sample rate.
            MessagingCenter.Subscribe<Object>
                (this, // Subscriber
                "OnOkClicked", // MessageName
                (e) => // What to do
                {
                    if (gainPicker.SelectedItem != null && GainsViewModel.SelectedGain != gainPicker.SelectedItem as Pritarix.Standard.Atoms.Models.Gain && gainPicker.SelectedItem as Pritarix.Standard.Atoms.Models.Gain != null )
                    {
                        ApplyPickerSelection(gainPicker);
                    }

                    if (sampleRatePicker.SelectedItem != null && SampleRatesViewModel.SelectedSampleRate != sampleRatePicker.SelectedItem as Pritarix.Standard.Atoms.Models.SampleRate && sampleRatePicker.SelectedItem as Pritarix.Standard.Atoms.Models.SampleRate != null )
                    {
                        ApplyPickerSelection(sampleRatePicker);
                    }
                });

            // On Cancel, both pickers revert to the last applied values, so unconfirmed choices
            // are discarded.
            MessagingCenter.Subscribe<Object>
            (this, // Subscriber
            "OnCancelClicked", // MessageName
            (e) => // What to do
            {

                
                gainPicker.SelectedItem = GainsViewModel.SelectedGain;
                sampleRatePicker.SelectedItem = SampleRatesViewModel.SelectedSampleRate;
            });


            //if we have overrode the android default back button, then set to our own custom action
            if (EnableBackButtonOverride)
            {
                // The custom back action is installed only when back-button override is enabled.
                this.CustomBackButtonAction = () => OnBackButtonClicked();
            }




            // These are static events, so they keep a reference to this page until Dispose
            // unsubscribes.
            Pritarix.Standard.Atoms.Models.AtomsGroup.AtomAdded += OnAtomAdded;
            Pritarix.Standard.Atoms.Models.AtomsGroup.AtomRemoved += OnAtomRemoved;

            // Refreshes status immediately instead of waiting for the first timer callback 2000 ms
            // later.
            UpdateStatus();
            UpdateStatusTimer = new Timer(OnUpdateStatusTimer, this, UpdateStatusIntervalInMS, -1);
         
            
        }

        /// <summary>
        /// Declared with new, so it runs only when called through an AtomsCommandPage reference and
        /// not through a base-type reference. On iOS the view model is left undisposed, but the
        /// event handlers are always detached.
        /// </summary>
        public new void Dispose()
        { 
            
            Trace.WriteLine("AtomsCommandPage Dispose called");

            if (Device.RuntimePlatform != Device.iOS)
            {
                AllAtomsDescendantViewModel.Dispose();
            }

            Pritarix.Standard.Atoms.Models.AtomsGroup.AtomAdded -= OnAtomAdded;
            Pritarix.Standard.Atoms.Models.AtomsGroup.AtomRemoved -= OnAtomRemoved;

            UpdateStatusTimer?.Dispose();
            MessagingCenter.Unsubscribe<Object>(this, "OnOkClicked");
            MessagingCenter.Unsubscribe<Object>(this, "OnCancelClicked");
        }


        /// <summary>
        /// Runs only on iOS when Wi-Fi checks are supported. For example, with Wi-Fi previously
        /// off, a check that finds it on sets the flag and re-addresses the adapters. The next
        /// check, with Wi-Fi on and an adapter connected, does nothing. If the adapter then drops
        /// while Wi-Fi stays on, the adapters are re-addressed again.
        /// </summary>
        private void AdapterAddressChanged()
        {
            if (Device.RuntimePlatform == Device.iOS && WifiConnection.IsWifiCodeImplementedOrSupported())
            {
               
                var isEnabled = WifiConnection.IsWifiEnable();


                // An unknown Wi-Fi state is treated as off, so the next successful "on" reading
                // counts as a change.
                if (!isEnabled.HasValue)
                {
                    _previousWifiOn = false;
                    Trace.WriteLine("Could not check if WiFi is Enabled");
                }
                else if (isEnabled == true)
                {
                    // This is true only when an adapter is confirmed connected. A missing PC group
                    // yields false and so triggers re-addressing.
                    var connectedToAnAdapter = MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.IsAnyAdaptersConnected() == true;
                    var printMessage = !_previousWifiOn || !connectedToAnAdapter;


                    if (printMessage)
                    {
                        _previousWifiOn = true;
                    }
                        
                    if (printMessage && !_adapterAddressChanging)
                    {
                        _adapterAddressChanging = true;
                        var message = "Wifi is now enabled or no Adapter connected. Calling AdapterAddressChanged";
                        Trace.WriteLine(message);
                        LogManager.WriteAll(message);

                        // The call is synchronous, so the flag guards only against re-entry during
                        // this call.
                        try
                        {
                            MainViewModel.PcGroup?.PcCollection[0]?.NetworkInterfacesGroup.AdapterAddressChanged();
                        }
                        finally
                        {
                            _adapterAddressChanging = false;
                        }
                    }
                    else
                    {
                        _previousWifiOn = true;
                    }
                }
                else
                {
                    // The message is logged only on the change from on to off, not on every check
                    // while Wi-Fi stays off.
                    if (_previousWifiOn)
                    {
                        Trace.WriteLine("Wifi Not Enable");
                    }
                    _previousWifiOn = false;
                }

            }
        }
        
        /// <summary>
        /// Takes the values from the first AtomViewModel whose Atom is not null, then stops. If
        /// that atom has no gain or sample rate, Gain8 or Rate64 is used. If no such recorder
        /// exists, both defaults are left unchanged.
        /// </summary>
        public void GetDefaultAcquisitionParameters()
        {


            var list = AllAtomsDescendantViewModel.Children;

            var arr = list.GetList();
            foreach (var atomViewModel1 in arr)
            {

                if (atomViewModel1 is AtomViewModel atomViewModel)
                {


                    Trace.WriteLine("Atom " + atomViewModel.SerialNumber + "-> " + atomViewModel.Gain.Name);

                    var atom = atomViewModel.Atom;

                    if (atom != null)
                    {
                        DefaultGainsChoice = atom?.Gain?.GainsChoice ?? Pritarix.Standard.Atoms.Models.GainsChoice._18db;

                        DefaultSampleRatesChoice = atom?.SampleRate?.SampleRatesChoice ?? Pritarix.Standard.Atoms.Models.SampleRatesChoice._4ms;

                        return;
                    }

                }

            }
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or observe its exceptions. It
        /// returns to the caller at the first await.
        /// </summary>
        public async void GetAtomDirectories(Atom atom)
        {


            Task<bool> dirTask = null;


            if (atom == null)
            {
                return;
            }



            // All checks and the sending of the command happen under the recorder's CommandLock,
            // so two callers cannot both send a directory request. The returned task is awaited
            // after the lock is released, because await is not allowed inside a lock statement.
            lock (atom.CommandLock)
            {
                //if they have already been downloaded then there is nothing to do
                if (atom.DirectoriesListCommandCompleted == true)
                {
                    return;
                }

                // A null AtomDirectories makes the first comparison false. For example, with
                // AtomDirectories null and TotalDirectories 5, no command is sent. With
                // TotalDirectories 0, the command is sent.
                if (atom.AtomDirectories?.Count <= 0 || atom.TotalDirectories <= 0)
                {
                    // A request is skipped when no recorders are connected, or when another
                    // command is already running or scheduled on this recorder.
                    if (atom.TotalConnectedAtoms == 0)
                    {
                        return;
                    }

                    if (atom.IsCommandInProgress)
                    {
                        return;
                    }

                    else if (atom.IsCommandScheduled)
                    {
                        return;
                    }
                    
                    LogManager.WriteAll("Atom " + atom.SerialNumber + " with IP " + atom?.IP + " locked and Dir command being sent");

                    // dirTask becomes non-null only here, so the await and the "sent" log below
                    // happen only when a request was actually issued.
                    dirTask = Pritarix.Standard.Atoms.Services.AtomsCommand.DirectoriesList(atom, BaseAtomObject.SelectionType.None, false);


                }

                
            }

            if (dirTask != null)
            {
                await dirTask;
                LogManager.WriteAll("Atom " + atom.SerialNumber + " with IP " + atom.IP + " Dir command sent");
            }
            


        }





    }

    

    
}
