/*
 * Builds the app's main screen from three tabs (the items, the log messages and the about page),
 * each wrapped in a navigation page. The constructor points the shared static Invoker helpers at
 * this page and its thread. It then creates the main view model from the stored settings and makes
 * sure the mirror folder exists. Finally it adds the two child view models, whose positions in the
 * list the first two tabs bind to.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using Pritarix.XF.Models.Storage;
using Xamarin.Forms;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace Pritarix.AtomDownloader.Views
{
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class MainTabbedPage
    {
        private MainViewModelXF _mainViewModelXF;
        private LogViewModel _logViewModel;
        private AtomsBaseViewModel _atomsBaseViewModel;

        /// <summary>
        /// Platform file helper resolved in the constructor and used to find the public external
        /// storage path for the mirror folder.
        /// </summary>
        public IFileHelper FileHelper;

        public LogViewModel LogViewModel
        {
            get { return _logViewModel; }
            set { _logViewModel = value; }
        }

        public AtomsBaseViewModel AtomsBaseViewModel
        {
            get { return _atomsBaseViewModel; }
            set { _atomsBaseViewModel = value; }
        }

        public MainViewModelXF MainViewModelXF
        {
            get { return _mainViewModelXF; }
            set { _mainViewModelXF = value; }
        }

        public MainTabbedPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            FileHelper = DependencyService.Get<IFileHelper>();

            // Invoker is static, so this sends every caller's alerts to this page and records the
            // thread running the constructor as the UI thread; IsOnUIThread is only correct if the
            // page is built on the main thread.
            Invoker.DisplayAlert = DisplayAlert;
            Invoker.UIThreadId = Environment.CurrentManagedThreadId;
            Invoker.ActionInvoker = Device.BeginInvokeOnMainThread;
            Invoker.IsOnUIThread = () => Environment.CurrentManagedThreadId == Invoker.UIThreadId;

            var appSettings = new Settings.AppSettings();

            BindingContext = MainViewModelXF = new MainViewModelXF(appSettings);

            // Only an empty setting is replaced, so a folder already configured is kept; otherwise
            // the mirror goes to an AtomData folder under public external storage.
            if (string.IsNullOrEmpty(PC.MirrorRootDirectoryInPC))
            {
                PC.MirrorRootDirectoryInPC = System.IO.Path.Combine(FileHelper.GetPublicExternalStoragelDirectoryPath(), "AtomData");
                System.IO.Directory.CreateDirectory(PC.MirrorRootDirectoryInPC);
            }

            // ViewModels
            this.MainViewModelXF.Children.Add(this.AtomsBaseViewModel = new AtomsBaseViewModel(MainViewModel.PcGroup));
            // Order matters: the atoms view model is added first and the log view model second,
            // because the tabs below bind to Children[0] and Children[1] by position.
            this.MainViewModelXF.Children.Add(this.LogViewModel = new LogViewModel(LogManager.LogMessages));
            var atomsItemsPage = new NavigationPage(new AtomsPage(MainViewModelXF))
            {
                Title = "Atoms",
                BindingContext = MainViewModelXF.Children[0],
            };
            var logPage = new NavigationPage(new Views.LogMessagesPage())
            {
                Title = "Log Infos",
                BindingContext = MainViewModelXF.Children[1],
            };
            // The about tab gets no binding context here; its page receives the main view model
            // through its constructor instead.
            var aboutPage = new NavigationPage(new AboutPage(MainViewModelXF))
            {
                Title = "About",
            };
            // Tab icons are set only on iOS, where the log and about tabs share one image; every
            // other platform gets no icons.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    atomsItemsPage.IconImageSource = "tab_feed.png";
                    logPage.IconImageSource = "tab_about.png";
                    aboutPage.IconImageSource = "tab_about.png";
                    break;
                default:
                    logPage.IconImageSource = null;
                    aboutPage.IconImageSource = null;
                    atomsItemsPage.IconImageSource = null;
                    break;
            }

            Children.Add(atomsItemsPage);
            Children.Add(logPage);
            Children.Add(aboutPage);

            try
            {

                // Runs after the tabs are added; a failure is shown in an alert instead of ending
                // construction, so the log line below is still written.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }

            LogManager.WriteAll("Main Window Initialized", "", LogMessageType.Verbose);
        }
    }
}
