using System.Linq;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Xunit;

namespace Pritarix.Tests.Atoms
{
    [Collection("Atoms on loopback")]
    public class DiscoveryTests
    {
        private readonly AtomsOnLoopback _net;

        public DiscoveryTests(AtomsOnLoopback net) => _net = net;

        [Fact]
        public void Discovery_reply_fills_the_atom()
        {
            _net.SendDiscoveryReply("127.0.0.2", AtomsOnLoopback.DiscoveryReply("A10001", sampleRateCode: '2', gainCode: '3'));

            AtomsOnLoopback.WaitFor(() => _net.Adapter.GetAtomByIP("127.0.0.2") != null);
            var atom = _net.Adapter.GetAtomByIP("127.0.0.2");
            Assert.Equal("A10001", atom.SerialNumber);
            Assert.Equal("v1.01", atom.CommandVersion);
            Assert.Equal(3.95f, atom.BatteryVoltageInVolt, 3);
            Assert.Equal(0.12f, atom.BatteryCurrentInAmps, 3);
            Assert.Equal(87f, atom.BatteryChargeInPercent);
            Assert.Equal(("M1.02", "T2.03", "S3.04"), (atom.MCFirmwareVersion, atom.TCFirmwareVersion, atom.SGFirmwareVersion));
            Assert.Equal(SampleRatesChoice._1ms, atom.SampleRate.SampleRatesChoice);
            Assert.Equal(GainsChoice._18db, atom.Gain.GainsChoice);
        }

        [Fact]
        public void Discovery_reply_shorter_than_133_bytes_makes_no_atom()
        {
            _net.SendDiscoveryReply("127.0.0.3", AtomsOnLoopback.DiscoveryReply("A10002", length: 132));
            // A full reply sent after it shows the receiver has handled the short one.
            _net.SendDiscoveryReply("127.0.0.4", AtomsOnLoopback.DiscoveryReply("A10003"));

            AtomsOnLoopback.WaitFor(() => _net.Adapter.GetAtomByIP("127.0.0.4") != null);
            Assert.Null(_net.Adapter.GetAtomByIP("127.0.0.3"));
        }

        [Fact]
        public void PC_view_model_lists_its_network_interfaces_groups_beside_the_usb_group()
        {
            using (var pcViewModel = new PCViewModel(_net.Adapter.PC, null))
            {
                // The PC always holds a USB interfaces group, so its view model sits in Children too.
                var groups = pcViewModel.ChildrenViewModel.ToList();
                Assert.Same(_net.Adapter.NetworkInterfacesGroup, Assert.Single(groups).NetworkInterfacesGroup);
            }
        }
    }
}
