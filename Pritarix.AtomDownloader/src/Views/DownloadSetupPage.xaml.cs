/*
 * Prepares a download of recorded data for a chosen survey folder and time window, then opens
 * AtomsPage to perform it. Each preset handler calls a Download… method, and each of those checks
 * the static _downloading guard, records its range in _downloadRange so Redownload can repeat it,
 * and calls PrepareDownloadAndNavigateToDownloadPage with an end time and a length in minutes. A
 * custom window is first parsed and checked by ValidateSpecifiedRange, which stores it in static
 * fields, and then turned into an end time by DownloadSpecifiedRange. The window values, the
 * expander states and the last range are static, so they outlive any one page instance.
 * CheckSpecialModeOfOperation compares typed text against stored hashes to switch debug, user
 * diagnostics or demo mode.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Security;
using Pritarix.XF.UI;
using Pritarix.XF.UI.Controls;
using System;
using System.IO;
using Pritarix.AtomDownloader.Internal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Pritarix.Standard.MVVM.DebuggableObservableObject;
using AppInfoVm = Pritarix.Standard.MVVM.DebuggableObservableObject;
using System.Windows.Input;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Pritarix.AtomDownloader.Resources;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
        public string               HtmlString { get; set; } = "";
        /// <summary>
        /// The custom window values are static, so a page built later shows what the user last
        /// entered. The defaults give a 30 minute window from 08:00. DateTime.Now is read once,
        /// when the type is first used, and only its year, month and day are used later.
        /// </summary>
        private static int          _durationDays                  = 0;
        private static int          _durationHours                 = 0;
        private static int          _durationMinutes               = 30;
        private static DateTime     _downloadStartDate             = DateTime.Now;
        private static TimeSpan     _downloadStartTime             = new TimeSpan( 8, 0, 0 );
        public static int DurationDays                             { get => _durationDays ; set => _durationDays = value; }
        public static int DurationHours                            { get => _durationHours; set => _durationHours = value; }
        public static int DurationMinutes                          { get => _durationMinutes; set => _durationMinutes = value; }
        public static DateTime DownloadStartDate                   { get => _downloadStartDate; set => _downloadStartDate = value; }
        public static TimeSpan DownloadStartTime                   { get => _downloadStartTime; set => _downloadStartTime = value; }
        /// <summary>
        /// These five controls are found by name in the constructor and stay null if the search
        /// fails. ValidateSpecifiedRange reads them directly, and any exception it hits ends in the
        /// range error alert.
        /// </summary>
        public DatePicker downloadDatePicker; // name matches x:Name in xaml
        public TimePicker downloadTimePicker; // name matches x:Name in xaml
        public ExtendedEntry durationDays; // name matches x:Name in xaml
        public ExtendedEntry durationHours; // name matches x:Name in xaml
        public ExtendedEntry durationMinutes; // name matches x:Name in xaml
        /// <summary>
        /// Holds the last measured size of the path label. The starting value of -1 guarantees that
        /// the first measurement differs and forces the expander to resize.
        /// </summary>
        private static int          lastHeight = -1;
        private static int          lastWidth =  -1;
        /// <summary>
        /// Records the range of the latest download request so that Redownload can repeat it. It is
        /// set even when the request is refused by the _downloading guard check order, because each
        /// method assigns it only after passing the guard.
        /// </summary>
        private static DownloadRange _downloadRange = DownloadRange.Last10Mins;

        /// <summary>
        /// Taken from the current mirror root folder in the constructor and read again from the
        /// entry before every download. After a special code is accepted, it is written back into
        /// the entry so the code text disappears.
        /// </summary>
        private string _surveyName = null;
        private static int MAX_COUNT_GZ_CHANGE = 10;
        private static double _azimuth = 0;
        private static double _azimuthChangedCount = 0;
        private static int _shakeCount = 0;
        private static DateTime _lastShakeTime = DateTime.MinValue;
        /// <summary>
        /// This static guard is shared by every Download… method and every page instance. A request
        /// made while another one is in progress returns at once without doing anything.
        /// </summary>
        private static bool _downloading = false;
        private float mGZ;
        private int mEventCountSinceGZChanged;
        private bool _downloadOnShakeBinding;
        /// <summary>
        /// The getter reads App.DownloadOnShake rather than the backing field, so the app-wide
        /// setting always decides what a binding sees. The setter writes both.
        /// </summary>
        public bool DownloadOnShakeBinding
        {
            get
            {
                return AtomDownloader.App.DownloadOnShake;
            }
            set
            {
                _downloadOnShakeBinding = value;
                AtomDownloader.App.DownloadOnShake = value;
            }
        }

        private int _additionalAtomsGroupsBinding;
        private static int _additionalAtomsGroups = 0;
        /// <summary>
        /// Works the same way as DownloadOnShakeBinding, but against the static
        /// AdditionalAtomsGroups. That value is what PrepareDownloadAndNavigateToDownloadPage
        /// passes to AtomsPage.
        /// </summary>
        public int AdditionalAtomsGroupsBinding
        {
            get
            {
                return AdditionalAtomsGroups;
            }
            set
            {
                _additionalAtomsGroupsBinding = value;
                AdditionalAtomsGroups = value;
            }
        }
        public static int AdditionalAtomsGroups { get => _additionalAtomsGroups; set => _additionalAtomsGroups = value; }
        private static int       _maxShakeCount = 1;
        private Pritarix.XF.ViewModels.CultureViewModel _cultureVM;

        private ICommand _tapCommand;
        public ICommand TapCommand
        {
            get
            {
                // The ??= operator builds the command only on first access, so every later read
                // returns the same instance.
                return _tapCommand ??= new Command( p =>
                {
                } );
            }
        }
        private ICommand _surveyPathTapCommand;
        public ICommand SurveyPathTapCommand
        {
            get
            {
                return _surveyPathTapCommand ??= new Command( p =>
                {
                } );
            }
        }
        private bool _shakeSupported;
        /// <summary>
        /// Expander states are static so they can be restored on the next page instance. The
        /// constructor only reads them.
        /// </summary>
        private static bool  _isPathExpanderExpanded = false;
        private static bool  _isCustomDownloadexpanderExpanded = false;
        private static bool  _isPredefinedDownloadExpanderExpanded = false;
        public static bool IsPathExpanderExpanded { get => _isPathExpanderExpanded; set => _isPathExpanderExpanded = value; }
        public static bool IsCustomDownloadexpanderExpanded { get => _isCustomDownloadexpanderExpanded; set => _isCustomDownloadexpanderExpanded = value; }
        public static bool IsPredefinedDownloadExpanderExpanded { get => _isPredefinedDownloadExpanderExpanded; set => _isPredefinedDownloadExpanderExpanded = value; }
        /// <summary>
        /// This folder name sits between the base directory and the survey name in every path built
        /// here. It is also how the constructor recognises a root that has no survey folder.
        /// </summary>
        public static string BaseAtomDataDirectoryName { get; } = "AtomData";
        public DownloadSetupPage( AtomDownloader.ViewModels.MainViewModelXF mainViewModelXF )
        {
            HtmlString = "<html><body>Welcome to WebView.</body></html>";
            // Keeps the device display from sleeping while the data is being set up and
            // downloaded.
            try { DeviceDisplay.KeepScreenOn = true; } catch (NotImplementedInReferenceAssemblyException) { } // no platform behind Essentials on the desktop host

            MainViewModelXF = mainViewModelXF;
            NavigationPage.SetHasNavigationBar( this, true );
            NavigationPage.SetHasBackButton( this, true );
            this.BindingContext = MainViewModelXF;
            // The localized title goes to both the view model and the page, so either binding
            // shows it.
            MainViewModelXF.ViewTitle = base.Title = AtomDownloaderCultures.Localize( AppResources.DownloadSetup );

            // TrimEnd removes a trailing separator so that GetFileName returns the last folder
            // name. For example, ".../AtomData/Site1/" gives "Site1", which becomes the survey
            // name.
            var value = Path.GetFileName(PC.MirrorRootDirectoryInPC.TrimEnd(Path.DirectorySeparatorChar));
            // A last folder named AtomData is ambiguous, so its parent decides.
            // ".../AtomData/AtomData" is a survey that is itself called AtomData, while
            // ".../Public/AtomData" is the bare root, which gives an empty survey name.
            if ( value == BaseAtomDataDirectoryName )
            {
                var parentDirectory = Path.GetDirectoryName( PC.MirrorRootDirectoryInPC );
                var parentValue = Path.GetFileName( parentDirectory.TrimEnd( Path.DirectorySeparatorChar ) );
                if ( parentValue == BaseAtomDataDirectoryName )
                {
                    _surveyName = BaseAtomDataDirectoryName;
                }
                else
                {
                    _surveyName = "";
                }
            }
            else
            {
                _surveyName = value;
            }
            // A failure here is reported in an alert that is not awaited, and construction carries
            // on with the lines below.
            try
            {
                InitializeComponent();
            }
            catch ( Exception exc )
            {
                DisplayAlert( "Error", exc.Message, "OK" );
            }

            shakeStackLayout.IsVisible = false;

            // Subscribes to the static debug and demo change events on AppInfoVm.
            AppInfoVm.DebugEnableChanged += OnDebugEnableChanged;
            AppInfoVm.DemoEnableChanged  += OnDemoEnableChanged;
            if ( _surveyName is not null )
            {
                surveyNameEntry.Text = _surveyName;
            }

            // Restores each expander's open or closed state from the static fields before the path
            // label is measured below.
            predefinedDownloadExpander.IsExpanded = IsPredefinedDownloadExpanderExpanded;
            customDownloadExpander    .IsExpanded = IsCustomDownloadexpanderExpanded;
            pathExpander              .IsExpanded = IsPathExpanderExpanded;

            // Fills the path label once from the initial entry text, so the full folder path is
            // visible before any edit.
            UpdateAtomDataFullPathName( surveyNameEntry.Text );

            // When back-button override is enabled, the custom back action is an empty async
            // lambda.
            if ( EnableBackButtonOverride )
            {
                CustomBackButtonAction = async () =>
                {
                };
            }

            // The custom range controls live inside the expander's secondary view, so they are
            // looked up by name instead of through generated fields. Any lookup can return null.
            downloadDatePicker = VisualTreeHelper.GetTemplateChild<DatePicker>( customDownloadExpander.SecondaryView, "downloadDatePicker" );
            downloadTimePicker = VisualTreeHelper.GetTemplateChild<TimePicker>( customDownloadExpander.SecondaryView, "downloadTimePicker" );
            durationDays       = VisualTreeHelper.GetTemplateChild<ExtendedEntry>( customDownloadExpander.SecondaryView, "durationDays" );
            durationHours      = VisualTreeHelper.GetTemplateChild<ExtendedEntry>( customDownloadExpander.SecondaryView, "durationHours" );
            durationMinutes    = VisualTreeHelper.GetTemplateChild<ExtendedEntry>( customDownloadExpander.SecondaryView, "durationMinutes" );

            // Copies the stored static window into the controls that were found, so the last
            // custom range reappears.
            if ( downloadDatePicker is not null) { downloadDatePicker.Date = DownloadStartDate; }
            if ( downloadTimePicker is not null) { downloadTimePicker.Time = DownloadStartTime; }
            if ( durationDays       is not null) { durationDays      .Text = DurationDays     .ToString(); }
            if ( durationHours      is not null) { durationHours     .Text = DurationHours    .ToString(); }
            if ( durationMinutes    is not null) { durationMinutes   .Text = DurationMinutes  .ToString(); }
            // Assigning each binding property to its own source value makes its private backing
            // field match the shared value.
            DownloadOnShakeBinding    = AtomDownloader.App.DownloadOnShake;
            AdditionalAtomsGroupsBinding = AdditionalAtomsGroups;
        }
        /// <summary>
        /// Writes the full survey path into the label inside pathExpander, for example base
        /// "/data/Public" plus survey "Site1" gives "/data/Public/AtomData/Site1", and an empty
        /// name stops at ".../AtomData". While the expander is open, the label is measured and the
        /// expander is resized only when the size changed or is not yet laid out (zero or less). A
        /// new path of a different length therefore does not leave the expander clipped.
        /// </summary>
        private void UpdateAtomDataFullPathName( string surrveyName )
        {
            var atomDataFullPathName = VisualTreeHelper.GetChild<Label>( this.pathExpander, "atomDataFullPathName" );
            if ( atomDataFullPathName is not null )
            {
                var path = Path.Combine( StartupPage.AtomPublicBaseDirectory, BaseAtomDataDirectoryName, surrveyName );
                atomDataFullPathName.Text = path;
                if ( this.pathExpander?.IsExpanded == true )
                {
                    var height = ( int ) Math.Round( atomDataFullPathName.Height );
                    var width  = ( int ) Math.Round( atomDataFullPathName.Width );

                    if ( height != lastHeight || height <= 0 || width != lastWidth || width <= 0 )
                    {
                        lastHeight = height;
                        lastWidth  = width;
                        this.pathExpander .ForceUpdateSize();
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the last requested range. The Custom case reuses the stored static window and
        /// does not read the controls again. Any value not listed falls back to the last 10
        /// minutes.
        /// </summary>
        private async Task Redownload()
        {
            switch ( _downloadRange )
            {
                case DownloadRange.Last10Mins:
                    await DownloadLast10Minutes();
                    break;
                case DownloadRange.Last30Mins:
                    await DownloadLast30Minutes();
                    break;
                case DownloadRange.Last1Hour:
                    await DownloadLast1Hour();
                    break;
                case DownloadRange.Last2Hours:
                    await DownloadLast2Hours();
                    break;
                case DownloadRange.Last12Hours:
                    await DownloadLast12Hours();
                    break;
                case DownloadRange.Last48Hours:
                    await DownloadLast48Hours();
                    break;
                case DownloadRange.Last30Days:
                    await DownloadLast30Days();
                    break;
                case DownloadRange.All:
                    await DownloadAll();
                    break;
                case DownloadRange.Custom:
                    await DownloadSpecifiedRange();
                    break;
                default:
                    await DownloadLast10Minutes();
                    break;
            }
        }
        /// <summary>
        /// Builds the window end as start plus duration and passes the total length in minutes. For
        /// example, a start of 08:00 local with 0 days, 1 hour and 30 minutes gives totalMinutes 90
        /// and an end of 09:30 local, expressed in UTC. Every failure path shows the same range
        /// error alert.
        /// </summary>
        private async Task DownloadSpecifiedRange()
        {
            if ( _downloading ) { return; }
            _downloading = true;
            _downloadRange = DownloadRange.Custom;
            try
            {
                // First add the downloadTime to the downloadDate
                var downloadStartDateTime = new DateTime( DownloadStartDate.Year, DownloadStartDate.Month, DownloadStartDate.Day, DownloadStartTime.Hours, DownloadStartTime.Minutes, DownloadStartTime.Seconds, DateTimeKind.Local );
                // The value is built with DateTimeKind.Local, so the conversion to UTC uses the
                // device time zone.
                downloadStartDateTime = downloadStartDateTime.ToUniversalTime();

                try
                {
                    // Every part must be non-negative and the total must be at least one minute. A
                    // -1 stored by a failed parse in ValidateSpecifiedRange is therefore refused
                    // here when Redownload reaches this path.
                    var totalMinutes = DurationDays * 24 * 60 + DurationHours * 60 + DurationMinutes;
                    if ( DurationDays >= 0 && DurationHours >= 0 && DurationMinutes >= 0 && totalMinutes > 0 ) // minimum of 1 minute
                    {
                        // AddDays, AddHours and AddMinutes throw when the result leaves the
                        // DateTime range. The catch around this block turns that into the range
                        // alert.
                        downloadStartDateTime = downloadStartDateTime.AddDays( DurationDays );
                        downloadStartDateTime = downloadStartDateTime.AddHours( DurationHours );
                        downloadStartDateTime = downloadStartDateTime.AddMinutes( DurationMinutes );
                        try
                        {
                            // Exceptions from preparing the download, navigating or speaking are
                            // caught and dropped without a message. The spoken confirmation runs
                            // only after a successful push.
                            if ( await PrepareDownloadAndNavigateToDownloadPage( downloadStartDateTime, totalMinutes ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadSpecifiedRange ) ); }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        await DisplayAlert( AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeTitle ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeQuestion ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeAnswer ) );
                    }
                }
                catch
                {
                    await DisplayAlert( AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeTitle ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeQuestion ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeAnswer ) );
                }
            }
            catch
            {
                await DisplayAlert( AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeTitle ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeQuestion ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeAnswer ) );
            }

            // Clears the guard on every path that reaches this line, including the alert paths.
            _downloading = false;
        }
        /// <summary>
        /// Reads the pickers and the three duration entries, parses them in order, and returns true
        /// only when all three parse and the total is at least one minute. A part that fails to
        /// parse is set to -1 and the later parts are left unchanged. For example, "2", "x", "5"
        /// sets DurationHours to -1 and shows the alert.
        /// </summary>
        private async Task<bool> ValidateSpecifiedRange()
        {
            try
            {
                // The picker values are saved before any parsing, so they are kept even when
                // validation fails.
                DownloadStartDate = downloadDatePicker.Date;
                DownloadStartTime = downloadTimePicker.Time;
                // First add the downloadTime to the downloadDate
                var downloadStartDateTime = new DateTime( DownloadStartDate.Year, DownloadStartDate.Month, DownloadStartDate.Day, DownloadStartTime.Hours, DownloadStartTime.Minutes, DownloadStartTime.Seconds, DateTimeKind.Local );
                downloadStartDateTime     = downloadStartDateTime.ToUniversalTime();

                if ( Int32.TryParse( durationDays.Text, out var durDays ) )
                {
                    if ( Int32.TryParse( durationHours.Text, out var durHours ) )
                    {
                        if ( Int32.TryParse( durationMinutes.Text, out var durMinutes ) )
                        {
                            try
                            {
                                // A negative part still passes here if the total stays positive.
                                // For example, 1 day and -2 hours gives 1320 minutes, but
                                // DownloadSpecifiedRange then refuses it because DurationHours is
                                // below zero.
                                var totalMinutes  = durDays * 24 * 60 + durHours * 60 + durMinutes;
                                if ( totalMinutes > 0 ) // minimum of 1 minute
                                {
                                    DurationDays    = durDays;
                                    DurationHours   = durHours;
                                    DurationMinutes = durMinutes;

                                    // DownloadSpecifiedRange rebuilds the same end time from the
                                    // stored fields, so this local result is not passed on.
                                    downloadStartDateTime = downloadStartDateTime.AddDays( DurationDays );
                                    downloadStartDateTime = downloadStartDateTime.AddHours( DurationHours );
                                    downloadStartDateTime = downloadStartDateTime.AddMinutes( DurationMinutes );

                                    return true;
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            DurationMinutes = -1;
                        }
                    }
                    else
                    {
                        DurationHours = -1;
                    }
                }
                else
                {
                    DurationDays = -1;
                }
            }
            catch
            {
            }

            await DisplayAlert( AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeTitle ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeQuestion ), AtomDownloaderCultures.Localize( AppResources.CouldNotDownloadRangeAnswer ) );
            return false;
        }

        /// <summary>
        /// The range is set to Custom before validation, so Redownload takes the custom path even
        /// after a failed attempt.
        /// </summary>
        private async void OnClickDownloadSpecifiedRange( object sender, EventArgs e )
        {
            _downloadRange = DownloadRange.Custom;
            if ( await ValidateSpecifiedRange() )
            { await DownloadSpecifiedRange(); }
        }
        private async void OnClickDownloadLast10Minutes( object sender, EventArgs e )
        {
            await DownloadLast10Minutes();
        }

        /// <summary>
        /// The window ends now, in UTC, and reaches back the given number of minutes. The spoken
        /// confirmation plays only when the folder was created and AtomsPage was pushed.
        /// </summary>
        private async Task DownloadLast10Minutes()
        {
            if ( _downloading ) { return; }
            _downloading = true;
            _downloadRange = DownloadRange.Last10Mins;
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 10.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast10Minutes ) ); }
            _downloading = false;
        }

        private async void OnClickDownloadLast30Minutes( object sender, EventArgs e )
        {
            await DownloadLast30Minutes();
        }
        private async Task DownloadLast30Minutes()
        {
            if ( _downloading ) { return; }
            _downloading = true;
            _downloadRange = DownloadRange.Last30Mins;
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 30.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast30Minutes ) ); }
            _downloading = false;
        }
        private async void OnClickDownloadLast1Hour( object sender, EventArgs e )
        {
            await DownloadLast1Hour();
        }
        private async Task DownloadLast1Hour()
        {
            if ( _downloading ) { return; }
            _downloading  = true;
            _downloadRange = DownloadRange.Last1Hour;
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 60.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast1Hour ) ); }
            _downloading = false;
        }
        private async void OnClickDownloadLast2Hours( object sender, EventArgs e )
        {
            await DownloadLast2Hours();
        }
        private async Task DownloadLast2Hours()
        {
            if ( _downloading ) { return; }
            _downloading  = true;
            _downloadRange = DownloadRange.Last2Hours;
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 120.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast2Hours ) ); }
            _downloading = false;
        }
        private async void OnClickDownloadLast12Hours( object sender, EventArgs e )
        {
            await DownloadLast12Hours();
        }
        private async Task DownloadLast12Hours()
        {
            if ( _downloading ) { return; }
            _downloading  = true;
            _downloadRange = DownloadRange.Last12Hours;
            // 60 × 12 gives 720 minutes.
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 60.0 * 12.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast12Hours ) ); }
            _downloading = false;
        }
        private async void OnClickDownloadLast48Hours( object sender, EventArgs e )
        {
            await DownloadLast48Hours();
        }
        private async Task DownloadLast48Hours()
        {
            if ( _downloading ) { return; }
            _downloading  = true;
            _downloadRange = DownloadRange.Last48Hours;
            // 60 × 48 gives 2880 minutes.
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 60.0 * 48.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast48Hours ) ); }
            _downloading = false;
        }
        /// <summary>
        /// Called from Redownload. 60 × 24 × 30 gives 43200 minutes.
        /// </summary>
        private async Task DownloadLast30Days()
        {
            if ( _downloading ) { return; }
            _downloading  = true;
            _downloadRange = DownloadRange.Last30Days;
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 60.0 * 24.0 * 30.0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadLast30Days ) ); }
            _downloading = false;
        }
        private async Task DownloadAll()
        {
            if ( _downloading ) { return; }
            _downloading  = true;
            _downloadRange = DownloadRange.All;
            // Passes 0 minutes, a length the custom path never produces, unchanged to AtomsPage
            // for the All range.
            if ( await PrepareDownloadAndNavigateToDownloadPage( DateTime.UtcNow, 0 ) ) { await MainSetupPage.Speak( AtomDownloaderCultures.Localize( AppResources.DownloadAll ) ); }
            _downloading = false;
        }
        /// <summary>
        /// Directory.CreateDirectory creates any missing parent folders and succeeds when the
        /// folder already exists. Any exception, including one from Path.Combine on null input,
        /// results in null.
        /// </summary>
        public string CreateAtomDataDirectory( string directory )
        {
            try
            {
                var fullPath = Path.Combine( StartupPage.AtomPublicBaseDirectory, directory );
                Directory.CreateDirectory( fullPath );
                return fullPath;
            }
            catch ( Exception exc )
            {

                return null;
            }
        }
        /// <summary>
        /// Builds base/AtomData/subDirectory, so an empty name creates and returns the AtomData
        /// folder itself. A null name makes Path.Combine throw, which returns null.
        /// </summary>
        public string CreateAtomDataSubdirectory( string subDirectory )
        {
            try
            {
                var fullPath = Path.Combine( StartupPage.AtomPublicBaseDirectory, BaseAtomDataDirectoryName, subDirectory );
                Directory.CreateDirectory( fullPath );
                return fullPath;
            }
            catch ( Exception exc )
            {

                return null;
            }
        }
        /// <summary>
        /// Returns null when no private shared base directory is set, so callers treat it the same
        /// as a creation failure.
        /// </summary>
        public string CreateAtomDataPrivateSharedSubdirectory( string subDirectory )
        {
            try
            {
                if ( string.IsNullOrWhiteSpace( StartupPage.AtomPrivateSharedDirectory ) ) { return null; }
                var fullPath = Path.Combine( StartupPage.AtomPrivateSharedDirectory, BaseAtomDataDirectoryName, subDirectory );
                Directory.CreateDirectory( fullPath );
                return fullPath;
            }
            catch ( Exception exc )
            {

                return null;
            }
        }
        /// <summary>
        /// Takes the survey name from the entry and creates its folder. If that fails, it shows an
        /// alert and returns false before any state changes. Otherwise it updates the mirror roots
        /// and pushes AtomsPage, returning true only after the push completes.
        /// </summary>
        private async Task<bool> PrepareDownloadAndNavigateToDownloadPage( DateTime endTime, double totalMinutes )
        {
            _surveyName = surveyNameEntry.Text;
            var path2Try = CreateAtomDataSubdirectory( _surveyName );
            if ( path2Try is null )
            {
                await DisplayAlert( AtomDownloaderCultures.Localize( AppResources.DirectoryCreationErrorTitle ), AtomDownloaderCultures.Localize( AppResources.DirectoryCreationErrorQuestion ), AtomDownloaderCultures.Localize( AppResources.DirectoryCreationErrorAnswer ) );
                return false;
            }
            // Set before navigating, so a later DownloadSetupPage derives its survey name from
            // this folder.
            PC.MirrorRootDirectoryInPC = path2Try;
            // Only iOS sets AlternateRootDirectoryInPC, to the private shared copy or to null when
            // that copy cannot be created. On other platforms it keeps whatever value it had.
            switch(Device.RuntimePlatform)
            {
                case Device.iOS:
                    var path2Try2 = CreateAtomDataPrivateSharedSubdirectory(_surveyName);
                    if( path2Try2 is null)
                    {// In iOS we are using the Private Documents folder for a secondary mirror of the data
                        PC.AlternateRootDirectoryInPC = null;
                    }
                    else
                    {
                        PC.AlternateRootDirectoryInPC = path2Try2;
                    }
                    break;
            }
            var atomsPage = new AtomsPage( MainViewModelXF, endTime, totalMinutes, AdditionalAtomsGroups );
            await Navigation.PushAsync( atomsPage );
            return true;
        }

        /// <summary>
        /// Accepts an optional '+' (enable) or '-' (disable) prefix, with no prefix meaning toggle.
        /// An optional 'p' or 'P' then asks to save the code on enable or clear it on disable. The
        /// remainder is verified against the debug, user diagnostics and demo hashes in that order,
        /// and the first match wins and returns true. A verification that throws counts as no
        /// match.
        /// </summary>
        private bool CheckSpecialModeOfOperation( string text )
        {
            var input = text;
            bool? enableIfTrueDisableIfFalseOrToggleIfNull = null;
            var saveString = false;

            // The length check counts the prefixes, so "+P" followed by 9 characters (11 in total)
            // passes and a 9-character remainder is verified. Since more than 10 characters remain
            // at this point, the indexing below always has a character to read.
            if( input.Length <= 10 ) { return false; }
            if ( input[0] == '+' )
            {
                enableIfTrueDisableIfFalseOrToggleIfNull = true;
                input                                    = input.Remove( 0, 1 );
            }
            else if ( input[0] == '-' )
            {
                enableIfTrueDisableIfFalseOrToggleIfNull = false;
                input                                    = input.Remove( 0, 1 );
            }
            if ( input[0] == 'p' || input[0] == 'P' )
            {
                input      = input.Remove( 0, 1 );
                saveString = true;
            }
            bool debug = false;
            bool userDiags = false;
            bool demo = false;
            try
            {
                debug = PasswordManager.VerifyPassword( input, Settings.SpecialSettings.DebugHash );
            }
            catch ( Exception ) { }
            if ( debug )
            {
                if ( enableIfTrueDisableIfFalseOrToggleIfNull == true )
                {
                    // The code is saved only when 'p' was given with '+'. A toggle never saves or
                    // clears it.
                    if ( saveString ) { Settings.SpecialSettings.DebugString = input; }
                    AppInfoVm.DebugEnable = true;
                }
                else if ( enableIfTrueDisableIfFalseOrToggleIfNull == false )
                {
                    if ( saveString ) { Settings.SpecialSettings.DebugString = ""; }
                    AppInfoVm.DebugEnable = false;
                }
                else
                {
                    AppInfoVm.DebugEnable = !AppInfoVm.DebugEnable;
                }
                // Replaces the typed code with the survey name, so the code does not stay in the
                // entry or become a folder name.
                this.surveyNameEntry.Text = _surveyName;
                return true;
            }
            try
            {
                userDiags = PasswordManager.VerifyPassword( input, Settings.SpecialSettings.UserDiagnosticHash );
            }
            catch ( Exception ) { }
            if ( userDiags )
            {
                if ( enableIfTrueDisableIfFalseOrToggleIfNull == true )
                {
                    if ( saveString ) { Settings.SpecialSettings.UserDiagnosticsString = input; }
                    AppInfoVm.UserDiagnosticsEnable = true;
                }
                else if ( enableIfTrueDisableIfFalseOrToggleIfNull == false )
                {
                    if ( saveString ) { Settings.SpecialSettings.UserDiagnosticsString = ""; }
                    AppInfoVm.UserDiagnosticsEnable = false;
                }
                else
                {
                    AppInfoVm.UserDiagnosticsEnable = !AppInfoVm.UserDiagnosticsEnable;
                }
                this.surveyNameEntry.Text = _surveyName;
                return true;
            }
            try
            {
                demo = PasswordManager.VerifyPassword( input, Settings.SpecialSettings.DemoHash );
            }
            catch ( Exception ) { }
            if ( demo )
            {
                if ( enableIfTrueDisableIfFalseOrToggleIfNull == true )
                {
                    if ( saveString ) { Settings.SpecialSettings.DemoString = input; }
                    AppInfoVm.DemoEnable = true;
                }
                else if ( enableIfTrueDisableIfFalseOrToggleIfNull == false )
                {
                    if ( saveString ) { Settings.SpecialSettings.DemoString = ""; }
                    AppInfoVm.DemoEnable = false;
                }
                else
                {
                    AppInfoVm.DemoEnable = !AppInfoVm.DemoEnable;
                }
                this.surveyNameEntry.Text = _surveyName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clearing first means repeated refreshes do not add duplicate items. The log info item is
        /// added before About, and OnToolbarItemAdded runs after both.
        /// </summary>
        public override void RefreshToolbarOptions()
        {
            ToolbarItems.Clear();
            AddLogInfoToolbarItemWithCommand();
            AddAboutToolbarItemWithCommand();
            OnToolbarItemAdded();
        }
    }
}
