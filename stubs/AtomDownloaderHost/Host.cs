/*
 * What 006's MainActivity does on Android, on the desktop: the Essentials / Forms init
 * equivalents (the platform of DesktopPlatform.cs), the platform services that 011's
 * Helper.Init registers (DesktopServices.cs), LoadApplication (Application.Current, start, the
 * main page shown on the Screen), the back button, and closing. Typed lines go to the Screen;
 * "wait TEXT" waits until the screen shows TEXT.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Pritarix.Standard.Models.Cultures;
using Pritarix.XF.Models.App;
using Pritarix.XF.Models.Hardware;
using Pritarix.XF.Models.Storage;
using Pritarix.XF.UI.Controls;

namespace Pritarix.AtomDownloaderHost
{
    public class Host
    {
        /// <summary>The screen of a phone, in device-independent units.</summary>
        public const double ScreenWidth = 400, ScreenHeight = 800;

        public static Host Current { get; private set; }

        readonly TextWriter _output;
        readonly object _printLock = new object();
        readonly ManualResetEventSlim _closed = new ManualResetEventSlim();

        public UiThread Ui { get; }
        public Screen Screen { get; private set; }
        public string Folder { get; }
        public Application App { get; private set; }
        public WaitHandle Closed => _closed.WaitHandle;
        public bool IsClosed => _closed.IsSet;

        Host(string folder, TextWriter output)
        {
            Folder = Directory.CreateDirectory(folder).FullName;
            _output = output;
            Ui = new UiThread();
        }

        /// <summary>Starts the platform and the app on a new UI thread; prints the first screen.</summary>
        public static Host Start(string folder, Func<Application> createApp, TextWriter output)
        {
            Current?.Close();
            var host = Current = new Host(folder, output);
            host.Ui.Invoke(() =>
            {
                // Xamarin.Essentials.Platform.Init and Forms.Init
                Device.PlatformServices = new DesktopPlatformServices(host.Ui, host.Print, host.Close);
                Device.Info = new DesktopDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Ticker.SetDefault(null);
                DependencyService.Register<ISystemResourcesProvider, DesktopSystemResources>();

                // Pritarix.XF.Droid.Helper.Init
                Pritarix.XF.Helper.Init();
                DesktopFileHelper.Folder = host.Folder;
                Plugin.Settings.CrossSettings.SettingsDirectory = host.Folder;
                DesktopNativeAppHelper.Close = host.Close;
                DependencyService.Register<ITextSize, DesktopTextSize>();
                DependencyService.Register<ILocale, DesktopLocale>();
                DependencyService.Register<IFileHelper, DesktopFileHelper>();
                DependencyService.Register<INativeAppHelper, DesktopNativeAppHelper>();
                DependencyService.Register<IPermissions, DesktopPermissions>();

                // LoadApplication(new App())
                host.Screen = new Screen(host.Ui, host.Print);
                host.App = createApp();
                Application.Current = host.App;
                host.App.SendStart();
                host.Screen.Refresh(true);
            });
            return host;
        }

        public void Print(string text)
        {
            lock (_printLock)
                _output.WriteLine(text);
        }

        /// <summary>Carries out a typed line on the UI thread; prints and returns what went wrong (null: nothing).</summary>
        public string Do(string line)
        {
            if (IsClosed)
                return "the app is closed";
            string error = null;
            if (line.StartsWith("wait ", StringComparison.OrdinalIgnoreCase))
            {
                string text = line.Substring(5).Trim();
                if (!WaitFor(text, TimeSpan.FromSeconds(60)))
                    error = "gave up waiting for \"" + text + "\"";
            }
            else
                error = Ui.Invoke(() => Screen.Execute(line));
            if (error != null)
                Print("? " + error);
            return error;
        }

        /// <summary>Waits until the screen shows the text; false when the time is up or the app closed.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!IsClosed)
            {
                if (Ui.Invoke(() => { Screen.Refresh(false); return Screen.Text; }).Contains(text, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>The back button, as MainActivity.OnBackPressed: the page's own back action, else the main page's; unhandled, the app closes.</summary>
        public void Back()
        {
            var page = Application.Current?.MainPage?.Navigation.NavigationStack.LastOrDefault() as ContentPageExtended;
            if (page?.CustomBackButtonAction != null)
            {
                page.CustomBackButtonAction();
                return;
            }
            if (!(Application.Current?.MainPage?.SendBackButtonPressed() ?? false))
                Close();
        }

        /// <summary>Ends the app: its UI thread stops and the host program ends.</summary>
        public void Close()
        {
            if (_closed.IsSet)
                return;
            _closed.Set();
            Print("=== (closed)");
            Screen?.Detach();
            Ui.Stop();
            if (Application.Current == App)
                Application.Current = null;
        }
    }
}
