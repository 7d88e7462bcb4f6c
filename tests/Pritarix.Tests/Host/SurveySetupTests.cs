using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    [Collection("App host")]
    public class SurveySetupTests
    {
        /// <summary>The number the screen gives a control printed below a list row.</summary>
        private static string NumberBelow(string screen, string row, string control)
        {
            var lines = screen.Split('\n').ToList();
            int rowLine = lines.FindIndex(l => l.Contains(row));
            return Regex.Match(lines.Skip(rowLine).First(l => l.Contains("<" + control + ">")), @"\[(\d+)\]").Groups[1].Value;
        }

        [Fact]
        public void SampleRateAndGainForAllThenBeepAndDeleteOneThenDeleteAllAndPowerOffAll()
        {
            using (var rig = new HostRig(devices: 2))
            {
                var one = rig.Devices.Devices[0];
                var two = rig.Devices.Devices[1];
                rig.See("Data Survey Setup");
                rig.Do("tap Survey Setup");
                rig.See("100002 | 4 ms | 0 db | 01.07");

                rig.Do("pick Select Sample Rate 2 ms");
                rig.Do("pick Select Gain 12 db");
                rig.See("100001 | 2 ms | 12 db");
                rig.See("100002 | 2 ms | 12 db");
                Assert.All(rig.Devices.Devices, device => Assert.Equal((1, 2), (device.SampleRateCode, device.GainCode)));

                rig.Do("tap " + NumberBelow(rig.Screen, "100001 |", "Ping"));
                Assert.True(HostRig.WaitUntil(() => one.BeepCount == 1));
                Assert.Equal(0, two.BeepCount);

                rig.Do("tap " + NumberBelow(rig.Screen, "100002 |", "Destroy Data"));
                rig.See("--- ALERT");
                rig.Do("Yes");
                rig.See("--- ACTION SHEET");
                rig.Do("4");
                Assert.True(HostRig.WaitUntil(() => Directory.GetDirectories(two.DataFolder).Length == 0));
                Assert.NotEmpty(Directory.GetDirectories(one.DataFolder));

                rig.Do("tap Do you wish to delete seismic data files of all atoms?");
                rig.See("--- ALERT");
                rig.Do("Yes");
                rig.See("--- ACTION SHEET");
                rig.Do("4");
                Assert.True(HostRig.WaitUntil(() => Directory.GetDirectories(one.DataFolder).Length == 0));

                rig.Do("tap Power Off Atoms");
                rig.See("--- ALERT");
                rig.Do("Yes");
                Assert.True(HostRig.WaitUntil(() => one.PoweredOff && two.PoweredOff));
            }
        }
    }
}
