using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Pritarix.AtomDownloader.Views;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    [Collection("App host")]
    public class DownloadTests
    {
        [Fact]
        public void DownloadSetupRefusesABadWindowThenTheAtomsPageDownloadsCustomAndPresetWindowsFromTwoDevices()
        {
            var filesStart = DateTime.UtcNow.AddHours(-3);
            filesStart = new DateTime(filesStart.Year, filesStart.Month, filesStart.Day, filesStart.Hour, 0, 0, DateTimeKind.Utc);
            using (var rig = new HostRig(devices: 2, filesStart: filesStart))
            {
                rig.See("Data Survey Setup");
                rig.Do("tap Data Download Setup");
                rig.See("Custom Download Duration");
                rig.Do("type Give us a name survey1");

                rig.Do("tap Custom Download Duration");
                rig.See("Specify Download Range");
                rig.Do("type durationMinutes 0");
                rig.Do("tap Specify Download Range");
                rig.See("--- ALERT");
                rig.Do("1");
                Assert.IsType<DownloadSetupPage>(rig.OnUi(() => rig.Host.Screen.Shown));

                var start = filesStart.ToLocalTime().AddMinutes(-10);
                rig.Do("type downloadDatePicker " + start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                rig.Do("type downloadTimePicker " + start.ToString("HH:mm", CultureInfo.InvariantCulture));
                rig.Do("type durationDays 0");
                rig.Do("type durationHours 4");
                rig.Do("type durationMinutes 0");
                rig.Do("tap Specify Download Range");
                rig.See("(AtomsPage)");
                rig.See("100001 | 6/6 | 100%");
                rig.See("100002 | 6/6 | 100%");
                var files = Directory.GetFiles(Path.Combine(rig.Folder, "AtomData", "survey1"), "*.atm", SearchOption.AllDirectories);
                Assert.Equal(3, files.Select(Path.GetDirectoryName).Distinct().Count());
                Assert.All(rig.Devices.Devices, device => Assert.True(device.FileDataRequestCount >= 6));

                rig.Do("back");
                rig.See("(DownloadSetupPage)");
                rig.Do("tap Quick Download Predefined Duration");
                rig.Do("tap Last 12 hours");
                rig.See("(AtomsPage)");
                rig.See("100002 | 6/6 | 100%");
                rig.Do("back");
                rig.See("(DownloadSetupPage)");
            }
        }
    }
}
