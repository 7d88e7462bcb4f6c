using System.IO;
using Pritarix.AtomDownloader;
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Views;
using Pritarix.Standard.Models.Diagnostics;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    [Collection("App host")]
    public class StartTests
    {
        [Fact]
        public void StartupPageSetsUpTheLogThenMainSetupPageWhoseLanguagePickerReloadsIt()
        {
            using (var rig = new HostRig(devices: 0))
            {
                rig.See("(StartupPage)", 5);
                rig.See("Data Survey Setup");

                // The text log is the process's first (in this test run, maybe another test's).
                Assert.Equal(Path.Combine(rig.Folder, "UserLogs"), App.UserLogDirectory);
                Assert.True(HostRig.WaitUntil(() =>
                {
                    using (var reader = new StreamReader(new FileStream(LogManager.TextLogFileFullPathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        return reader.ReadToEnd().Contains("Application Started");
                }));

                var first = rig.OnUi(() => rig.Host.Screen.Shown);
                rig.Do("pick Select Language French");
                Assert.True(HostRig.WaitUntil(() => rig.OnUi(() => rig.Host.Screen.Shown) is MainSetupPage page && page != first), rig.Screen);
                Assert.Equal("fr", App.Settings.WindowsSettings.UserCultureName);
                Assert.Equal("fr", AtomDownloaderAndLibrariesCultures.CulturesAssembliesManager.SelectedCulturesName);
                rig.See("Configuration du téléchargement");
                rig.OnUi(() => { AtomDownloaderAndLibrariesCultures.ChangeCulture("en"); return 0; }); // the culture is process-wide
            }
        }
    }
}
