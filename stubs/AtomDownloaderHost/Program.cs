/*
 * Desktop stand-in for the Android host of the Xamarin.Forms Atom Downloader app (005): 006's
 * MainActivity and 011's platform services cannot run here (no Android), so this program does
 * their part on the desktop and shows the app as text. Start:
 *   dotnet run --project stubs/AtomDownloaderHost -- [FOLDER]
 * FOLDER holds settings, logs and downloads (default: ~/PritarixAtomDownloader). Then type lines
 * (see Screen.cs): tap X, type X TEXT, pick X ITEM, toggle X, back, show, wait TEXT.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;

using Xamarin.Forms;

using Pritarix.AtomDownloader;

namespace Pritarix.AtomDownloaderHost
{
    public static class Program
    {
        public static string DefaultFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PritarixAtomDownloader");

        /// <summary>The app as the host starts it.</summary>
        public static Application CreateApp()
        {
            var app = new App();
            // Points the app at this machine before the main view model is built (StartupPage
            // builds it later, on this UI thread): the loopback adapter's broadcast address.
            App.Settings.CommonNetworkInterfacesGroupSettings.SelectedNetworkAdaptersIP = new StringCollection { "127.0.0.255" };
            return app;
        }

        public static int Main(string[] args)
        {
            var host = Host.Start(args.Length > 0 ? args[0] : DefaultFolder, CreateApp, Console.Out);

            var inputEnded = new ManualResetEvent(false);
            var input = new Thread(() =>
            {
                string line;
                while (!host.IsClosed && (line = Console.ReadLine()) != null)
                    host.Do(line);
                inputEnded.Set();
            }) { IsBackground = true };
            input.Start();

            WaitHandle.WaitAny(new[] { host.Closed, inputEnded });
            host.Close();
            return 0;
        }
    }
}
