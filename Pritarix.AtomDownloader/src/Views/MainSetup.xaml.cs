/*
 * Backs the opening setup page: the constructor wires the shared view model, the language picker
 * and the back-button handling, and the button handlers push the download, survey and real-time
 * plot pages and then announce them. Spoken feedback goes through Talk. Talk works out a speech
 * locale on first use and works it out again after each culture change. A language change rebuilds
 * the page in place through ReloadPage. The newest instance is kept in a static field so that
 * other code can call Speak without holding a reference to the page.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.Standard.MVVM;
using Pritarix.XF.UI.Controls;
using Pritarix.XF.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainSetupPage : AtomContentPageExtended
    {
        /// <summary>
        /// Static, so the guard in OnClickSurveySetup covers every instance of this page, including
        /// those rebuilt by ReloadPage.
        /// </summary>
        private static bool _downloading;
        private bool _voiceFeedbackBinding;
        private bool _autoConnectWifiBinding;
        private CultureViewModel _cultureVM;
        public CultureViewModel CultureVM { get { return _cultureVM; } set { _cultureVM = value; } }

        private IEnumerable<Locale> _speechLocals;
        private SpeechOptions _speechOptions = new SpeechOptions();
        private Locale _selectedLocale = null;

        /// <summary>
        /// Each constructor call overwrites this field, so after a reload Speak goes to the newest
        /// page.
        /// </summary>
        private static MainSetupPage _mainSetupPageInstance;

        /// <summary>
        /// The getter reads App.VoiceFeedback rather than the backing field, so the checkbox always
        /// shows the app-wide setting.
        /// </summary>
        public bool VoiceFeedbackBinding
        {
            get { return App.VoiceFeedback; }
            set { _voiceFeedbackBinding = value; App.VoiceFeedback = value; }
        }

        /// <summary>
        /// Works the same way as VoiceFeedbackBinding, but for App.AutoConnectWifi.
        /// </summary>
        public bool AutoConnectWifiBinding
        {
            get { return App.AutoConnectWifi; }
            set { _autoConnectWifiBinding = value; App.AutoConnectWifi = value; }
        }

        public MainSetupPage(MainViewModelXF mainViewModelXF)
        {
            _mainSetupPageInstance = this;
            try { DeviceDisplay.KeepScreenOn = true; } catch (NotImplementedInReferenceAssemblyException) { } // no platform behind Essentials on the desktop host
            this.MainViewModelXF = mainViewModelXF;
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            this.BindingContext = MainViewModelXF;
            MainViewModelXF.ViewTitle = Title = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.SetupPageTitle);
            CultureVM = new CultureViewModel();
            CultureVM.CultureChangeDelayInMilliSeconds = 0;
            CultureVM.CulturesAssembliesManager = AtomDownloaderAndLibrariesCultures.CulturesAssembliesManager;
            // If InitializeComponent fails, the error is shown in an alert and construction goes
            // on.
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                this.DisplayAlert("Error", e.Message, "OK");
            }

            // The auto-connect row is shown only on Android or iOS, and only when the Wi-Fi helper
            // reports support.
            if ((Device.RuntimePlatform != Device.Android && Device.RuntimePlatform != Device.iOS) || !Pritarix.XF.Models.Hardware.WifiConnection.IsWifiCodeImplementedOrSupported())
            {
                autoConnectWifiStackLayout.IsVisible = false;
            }

            languagesPicker.ItemsSource = CultureVM.SupportedCulturesList;
            languagesPicker.SelectedItem = CultureVM.SelectedCulture;
            // On a culture change, the event handler saves the new culture and clears the speech
            // locale. The action then rebuilds the page.
            CultureVM.CultureChangedEvent += OnCultureChangedEvent;
            CultureVM.CultureChangedAction = delegate
            {
                this.ReloadPage();
            };
            // With one culture or none in the list there is nothing to choose, so the picker is
            // hidden.
            if (CultureVM.SupportedCulturesList.Count <= 1)
            {
                languagesPicker.IsVisible = false;
            }

            // EnableBackButtonOverride is set to True in the page markup, so the custom back
            // action asks before closing instead of leaving the page.
            if (this.EnableBackButtonOverride)
            {
                this.CallDefaultBackButtonHandler = true;
                this.CustomBackButtonAction = async () =>
                {
                    OnCloseApplication();
                };
            }

            // These assignments write App's current values back through the setters.
            VoiceFeedbackBinding = App.VoiceFeedback;
            AutoConnectWifiBinding = App.AutoConnectWifi;
        }

        /// <summary>
        /// Fills _speechLocals from the platform and picks _selectedLocale. It leaves
        /// _selectedLocale null if no locale matches or no culture is selected.
        /// </summary>
        private async Task SetSpeechLocal()
        {
            System.Diagnostics.Trace.WriteLine("SetSpeechLocal");
            _speechLocals = await TextToSpeech.GetLocalesAsync();

            if (_speechLocals != null && _speechLocals.Count() > 0 && CultureVM?.SelectedCulture?.TwoLetterISOLanguageName != null)
            {
                foreach (Locale local in _speechLocals)
                {
                    System.Diagnostics.Trace.WriteLine("Local.Name=" + local.Name + " Local.Language=" + local.Language + " Local.Country="+ local.Country);
                }
                System.Diagnostics.Trace.WriteLine("CultureVM.SelectedCulture.TwoLetterISOLanguageName= " + CultureVM.SelectedCulture.TwoLetterISOLanguageName);
                System.Diagnostics.Trace.WriteLine("CultureVM.SelectedCulture.CultureName= " + CultureVM.SelectedCulture.CultureName);
                System.Diagnostics.Trace.WriteLine("CultureVM.SelectedCulture.Name= " + CultureVM.SelectedCulture.Name);

                // The first pass matches a locale's Language against the culture's two-letter
                // code, for example "fr".
                _selectedLocale = _speechLocals.FirstOrDefault(loc => loc.Language == CultureVM.SelectedCulture.TwoLetterISOLanguageName);
                if (_selectedLocale == null)
                {
                    // The fallback maps the culture name to a region-qualified code, defaulting to
                    // "en-US", and searches again. For example, "ja" becomes "ja-JP". Any culture
                    // name not listed also searches for "en-US".
                    string cultureName = "en-US";
                    switch (CultureVM.SelectedCulture.CultureName)
                    {
                        case "en":
                            cultureName = "en-US";
                            break;
                        case "fr":
                            cultureName = "fr-FR";
                            break;
                        case "ja":
                            cultureName = "ja-JP";
                            break;
                    }
                    _selectedLocale = _speechLocals.FirstOrDefault(loc => loc.Language == cultureName);
                }
                System.Diagnostics.Trace.WriteLine("_selectedLocale set to " + _selectedLocale?.Name);
            }
        }

        /// <summary>
        /// Does nothing until a page has been constructed.
        /// </summary>
        public static async Task Speak(string textToSpeak)
        {
            if (_mainSetupPageInstance != null)
            {
                await _mainSetupPageInstance.Talk(textToSpeak);
            }
        }

        /// <summary>
        /// Returns at once when voice feedback is off. Any failure is caught and logged, so callers
        /// awaiting this never see an exception.
        /// </summary>
        public async Task Talk(string textToSpeak)
        {
            if (!App.VoiceFeedback)
            {
                return;
            }

            try
            {
                // The locale is resolved lazily on the first call and again after
                // OnCultureChangedEvent clears it.
                if (_speechLocals == null || _selectedLocale == null)
                {
                    await SetSpeechLocal();
                    System.Diagnostics.Trace.WriteLine("finished  awaiting SetSpeechLocal();");
                }

                // When no locale could be found, the platform default voice is used.
                if (_selectedLocale == null)
                {
                    System.Diagnostics.Trace.WriteLine("Speak " + textToSpeak + " in default language");
                    await TextToSpeech.SpeakAsync(textToSpeak);
                    System.Diagnostics.Trace.WriteLine("finished speaking in default language");
                    return;
                }

                System.Diagnostics.Trace.WriteLine("Speak " + textToSpeak + " " + _selectedLocale?.Name);

                _speechOptions = new SpeechOptions()
                {
                    Volume = 1.0f,
                    Pitch = 1.0f,
                    Locale = _selectedLocale
                };
                await TextToSpeech.SpeakAsync(textToSpeak, _speechOptions);
                System.Diagnostics.Trace.WriteLine("finished  speaking in " + _selectedLocale?.Name);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Speak(" + textToSpeak + ") exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Detaches this page from CultureVM so the old instance stops reacting. It then puts a
        /// fresh page below this one in the stack and pops this one, which shows the fresh page in
        /// the new language. Navigation failures are ignored.
        /// </summary>
        public async void ReloadPage()
        {
            CultureVM.CultureChangedEvent -= OnCultureChangedEvent;
            CultureVM.CultureChangedAction = delegate () { };
            MainSetupPage mainSetupPage = new MainSetupPage(MainViewModelXF);
            try
            {
                Navigation.InsertPageBefore(mainSetupPage, this);
            }
            catch (Exception)
            { 
            }

            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception)
            { 
            }
        }

        protected void CloseApplication()
        {
            // If no INativeAppHelper is registered, the null-conditional call means nothing
            // happens.
            Pritarix.XF.Models.App.INativeAppHelper nativeAppHelper = null;
            nativeAppHelper = DependencyService.Get<Pritarix.XF.Models.App.INativeAppHelper>();
            nativeAppHelper?.CloseApp();
        }

        /// <summary>
        /// The static flag drops repeated taps while the push and the announcement are still
        /// running. The flag is cleared only after both finish.
        /// </summary>
        private async void OnClickSurveySetup(object sender, EventArgs e)
        {
            if (_downloading)
            {
                return;
            }
            _downloading = true;
            AtomsCommandPage xp = new AtomsCommandPage(MainViewModelXF, DownloadSetupPage.AdditionalAtomsGroups);
            await Navigation.PushAsync(xp);
            // The announcement follows the push, so it plays once the new page is on the stack.
            await Talk(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.SurveySetup));
            _downloading = false;
        }

        private async void OnClickDownloadSetup(object sender, EventArgs e)
        {
            DownloadSetupPage sp = new DownloadSetupPage(MainViewModelXF);
            await Navigation.PushAsync(sp);
            await Talk(AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.DownloadSetup));
        }

        private async void OnClickAtomsRealTimePlot(object sender, EventArgs e)
        {
            AtomsRealTimeDataPlotPage realTimePlot = new AtomsRealTimeDataPlotPage(MainViewModelXF, DownloadSetupPage.AdditionalAtomsGroups);
            await Navigation.PushAsync(realTimePlot);
            await Talk(AtomDownloaderCultures.Localize("Real Time Plot"));
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so this page is never popped by it.
        /// Only the close prompt is shown.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            OnCloseApplication();
            return true;
        }

        /// <summary>
        /// Saves the chosen culture to settings. Clearing _selectedLocale makes the next Talk call
        /// pick a voice for the new language.
        /// </summary>
        private void OnCultureChangedEvent(object sender, CultureChangedEventArgs args)
        {
            App.Settings.WindowsSettings.UserCultureName = CultureVM.SelectedCulture.CultureName;
            _selectedLocale = null;
        }

        private async void OnCloseApplication()
        {
            // No prompt is shown while the application is already closing. The app closes only on
            // the positive answer.
            if (!MainAppViewModel.ApplicationClosing)
            {
                var result = await this.DisplayAlert(
                    AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationTitle),
                    AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationQuestion),
                    AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationPositiveAnswer),
                    AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.ExitingApplicationNegativeAnswer));

                if (result)
                {
                    CloseApplication();
                }
            }
        }
        /// <summary>
        /// Resets the localized title each time the page appears. If the view model is missing,
        /// only the page title is set.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (MainViewModelXF != null)
            {
                MainViewModelXF.ViewTitle = Title = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.SetupPageTitle);
            }
            else
            {
                Title = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.SetupPageTitle);
            }
        }

        protected override void OnDisappearing()
        {
        }

        /// <summary>
        /// The toolbar is cleared first, so repeated refreshes do not add duplicate log-info or
        /// about items.
        /// </summary>
        public override void RefreshToolbarOptions()
        {
            this.ToolbarItems.Clear();
            this.AddLogInfoToolbarItemWithCommand();
            this.AddAboutToolbarItemWithCommand();
            this.OnToolbarItemAdded();
        }

    }
}
