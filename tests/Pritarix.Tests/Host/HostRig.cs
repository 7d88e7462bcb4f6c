/*
 * Test rig: the app (005) started from new App() through the desktop stand-in host, as its start
 * command does, against stand-in Atom devices on loopback, with ports of the test's own. Tests
 * drive it with the host's typed lines and read its screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AtomDevice;
using Pritarix.AtomDownloader;
using Pritarix.AtomDownloaderHost;
using Pritarix.Standard.Helpers;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    internal sealed class HostRig : IDisposable
    {
        private static int _nextPort = 18000;

        public HostRig(int devices = 2, DateTime? filesStart = null, Action afterNewApp = null)
        {
            _restore = SaveProcessWideState();
            int port = Interlocked.Add(ref _nextPort, 10);
            Folder = Path.Combine(Path.GetTempPath(), "AtomHost", Guid.NewGuid().ToString("N"));
            var options = new AtomDeviceOptions { Count = devices, DiscoveryPort = port + 1, WifiResetPort = port + 3, PcTcpPort = port + 4 };
            if (filesStart != null)
                options.GeneratedStart = filesStart.Value;
            if (devices > 0)
                Devices = new AtomDeviceSimulator(options).Start();
            Host = AtomDownloaderHost.Host.Start(Folder, () =>
            {
                var app = AtomDownloaderHost.Program.CreateApp();
                var network = App.Settings.CommonNetworkInterfacesGroupSettings;
                network.UdpLocalPort = port;
                network.UdpRemotePort = port + 1;
                network.UdpResetLocalPort = port + 2;
                network.UdpResetRemotePort = port + 3;
                network.TcpLocalPort = port + 4;
                network.TcpRemotePort = port + 5;
                afterNewApp?.Invoke();
                return app;
            }, TextWriter.Null);
        }

        public AtomDownloaderHost.Host Host { get; }
        public AtomDeviceSimulator Devices { get; }
        public string Folder { get; }
        public string Screen => Host.Screen.Text;

        /// <summary>A typed line; it must be understood.</summary>
        public void Do(string line) => Assert.Null(Host.Do(line));

        /// <summary>Waits until the screen shows the text.</summary>
        public void See(string text, int seconds = 30) => Assert.True(Host.WaitFor(text, TimeSpan.FromSeconds(seconds)), "not on the screen: " + text + "\n" + Screen);

        /// <summary>The number the screen gives the first control of that text printed below a line.</summary>
        public string NumberBelow(string line, string control)
        {
            var lines = Screen.Split('\n').ToList();
            int start = lines.FindIndex(l => l.Contains(line));
            return Regex.Match(lines.Skip(start).First(l => l.Contains("<" + control + ">")), @"\[(\d+)\]").Groups[1].Value;
        }

        public T OnUi<T>(Func<T> func) => Host.Ui.Invoke(func);

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        private readonly Action _restore;

        /// <summary>
        /// The app hooks the process-wide UI helpers to its UI thread, which ends with the host: they are put
        /// back for the tests that follow. The folder stays: the process's log files may be in it.
        /// </summary>
        private static Action SaveProcessWideState()
        {
            Xamarin.Forms.Internals.IPlatformServices platform = null;
            try { platform = Xamarin.Forms.Device.PlatformServices; } catch (InvalidOperationException) { } // none yet
            var (invoker, isOnUiThread, uiThreadId, displayAlert) = (Invoker.ActionInvoker, Invoker.IsOnUIThread, Invoker.UIThreadId, Invoker.DisplayAlert);
            return () =>
            {
                if (platform != null) Xamarin.Forms.Device.PlatformServices = platform; else XF.TestPlatform.Init(); // late callbacks of the closed app still find a platform
                (Invoker.ActionInvoker, Invoker.IsOnUIThread, Invoker.UIThreadId, Invoker.DisplayAlert) = (invoker, isOnUiThread, uiThreadId, displayAlert);
            };
        }

        public void Dispose()
        {
            Host.Close();
            Devices?.Dispose();
            _restore();
        }
    }
}
