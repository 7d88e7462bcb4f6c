/*
 * The WPF program's start: before the main window is built (StartupUri) the version information,
 * the log directories, the log manager (WPF trace source, text and XML log files) and the log list
 * shown by the log views are set up. Skin/ChangeSkin swap the Green or Blue skin dictionary,
 * SetCulture goes through Properties.ResourceService, and Restart starts the program again when it
 * exits (switching between advanced and simple mode).
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Pritarix.DotNetFX.Diagnostics;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.AtomDownloader.WPF
{
    public partial class App : Application
    {
        public static App MyApp => (App)Current;

        public static Skin Skin { get; private set; } = Skin.Green;

        public static bool Restart { get; set; }

        public static string UserLogDirectory { get; private set; }

        public static string DebugLogDirectory { get; private set; }

        public static void SetCulture(string cultureName)
        {
            WPF.Properties.ResourceService.Current.ChangeCulture(cultureName);
            Standard.Atoms.Services.ResourceService.Current.ChangeCulture(cultureName);
        }

        public void ChangeSkin(Skin newSkin)
        {
            Skin = newSkin;

            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri(newSkin == Skin.Blue ? "Skins/BlueSkin.xaml" : "Skins/GreenSkin.xaml", UriKind.Relative)
            });
        }

        private void OnStartup(object sender, StartupEventArgs e)
        {
            AssemblyVersionInfo.MainExecutableAssembly = new AssemblyVersionInfo(Assembly.GetExecutingAssembly());

            string baseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pritarix", "AtomDownloader");
            UserLogDirectory = Path.Combine(baseDirectory, "UserLogs");
            DebugLogDirectory = Path.Combine(baseDirectory, "DebugLogs");
            Directory.CreateDirectory(UserLogDirectory);
            Directory.CreateDirectory(DebugLogDirectory);

            LogManagerWpf.CreateLogManagerInstance();
            try
            {
                LogManager.CreateAndConfigureTextLogFile(UserLogDirectory, "AtomDownloader", "log", 50,
                    LogMessageType.Information | LogMessageType.Warning | LogMessageType.Error,
                    LogMessageAttributes.All ^ LogMessageAttributes.ShortDataInsteadOfFullData);
                LogManager.CreateAndConfigureXmlLogFile(DebugLogDirectory, "AtomDownloader", "xml", 20, LogMessageType.All, LogMessageAttributes.All);
                LogManager.CreateAndConfigureTraceSource("AtomDownloader", DebugLogDirectory, "AtomDownloader", "svclog");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Could not create the log files: " + ex.Message);
            }
            LogManager.CreateAndConfigureLogList();

            LogManager.WriteAll("Application Started", "", LogMessageType.Information);
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            LogManager.Close();

            if (Restart)
            {
                Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            }
        }
    }
}
