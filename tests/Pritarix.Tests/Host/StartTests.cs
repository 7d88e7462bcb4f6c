using System.IO;
using System.Linq;
using Pritarix.AtomDownloader;
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Views;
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

                var log = Directory.GetFiles(Path.Combine(rig.Folder, "UserLogs"), "AtomDownloader*.log").Single();
                using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    Assert.Contains("Application Started", reader.ReadToEnd());

                var first = rig.OnUi(() => rig.Host.Screen.Shown);
                rig.Do("pick Select Language French");
                Assert.True(HostRig.WaitUntil(() => rig.OnUi(() => rig.Host.Screen.Shown) is MainSetupPage page && page != first), rig.Screen);
                Assert.Equal("fr", App.Settings.WindowsSettings.UserCultureName);
                Assert.Equal("fr", AtomDownloaderAndLibrariesCultures.CulturesAssembliesManager.SelectedCulturesName);
            }
        }
    }
}
