using System;
using System.IO;
using Plugin.Settings;
using Pritarix.AtomDownloader;
using Pritarix.AtomDownloader.Settings;
using Xunit;

namespace Pritarix.Tests.AtomDownloaderApp
{
    public class AppSettingsTests
    {
        [Fact]
        public void SettingsWrittenThroughAppSettingsAreReadBackAfterARestart()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pritarix-settings-" + Guid.NewGuid().ToString("N"));
            CrossSettings.SettingsDirectory = folder;
            App.Settings = new AppSettings();

            App.Settings.WindowsSettings.UserCultureName = "fr";
            App.VoiceFeedback = true;
            App.Settings.CommonPcSettings.MirrorRootDirectoryInPC = "/data/AtomData/Site1";
            App.Settings.RealTimeMonitorSettings.AmountOfDataToDisplayInSeconds = 12;
            App.Settings.RealTimeMonitorSettings.HalfScaleValueInMilliVolt = 0.25;

            // Another app folder holds none of these, so the defaults come back there.
            CrossSettings.SettingsDirectory = Path.Combine(folder, "other");
            var fresh = new AppSettings();
            Assert.Equal("", fresh.WindowsSettings.UserCultureName);
            Assert.Equal(5, fresh.RealTimeMonitorSettings.AmountOfDataToDisplayInSeconds);

            // Back in the first folder, a new start reads what was saved there.
            CrossSettings.SettingsDirectory = folder;
            App.Settings = new AppSettings();
            Assert.Equal("fr", App.Settings.WindowsSettings.UserCultureName);
            Assert.True(App.VoiceFeedback);
            Assert.Equal("/data/AtomData/Site1", App.Settings.CommonPcSettings.MirrorRootDirectoryInPC);
            Assert.Equal(12, App.Settings.RealTimeMonitorSettings.AmountOfDataToDisplayInSeconds);
            Assert.Equal(0.25, App.Settings.RealTimeMonitorSettings.HalfScaleValueInMilliVolt);
            Assert.Equal(80, App.Settings.RealTimeMonitorSettings.GraphHeight);

            Directory.Delete(folder, true);
        }
    }
}
