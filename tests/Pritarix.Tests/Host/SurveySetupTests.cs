using System.IO;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    [Collection("App host")]
    public class SurveySetupTests
    {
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

                rig.Do("tap " + rig.NumberBelow( "100001 |", "Ping"));
                Assert.True(HostRig.WaitUntil(() => one.BeepCount == 1));
                Assert.Equal(0, two.BeepCount);

                rig.Do("tap " + rig.NumberBelow( "100002 |", "Destroy Data"));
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
