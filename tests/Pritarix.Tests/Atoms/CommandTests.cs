using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.ViewModels;
using Xunit;

namespace Pritarix.Tests.Atoms
{
    [Collection("Atoms on loopback")]
    public class CommandTests
    {
        private readonly AtomsOnLoopback _net;

        public CommandTests(AtomsOnLoopback net) => _net = net;

        [Fact]
        public async Task Sample_rate_and_gain_go_out_as_one_control_byte()
        {
            var (atom, device) = _net.Connect("127.0.0.20", "A30001");
            using (device)
            {
                // High nibble: rate code (2 = 1 ms, as the discovery reply reports it), low nibble F: gain unchanged.
                Assert.True(await AtomsCommand.SetSampleRate(atom, SampleRatesChoice._1ms));
                Assert.Equal("Atom v1.00 Cmd:0100\u002F0", AtomsOnLoopback.ReadCommand(device));

                // High nibble F: rate unchanged, low nibble: gain code (3 = 18 dB).
                Assert.True(await AtomsCommand.SetGain(atom, GainsChoice._18db));
                Assert.Equal("Atom v1.00 Cmd:0100\u00F30", AtomsOnLoopback.ReadCommand(device));
            }
        }

        [Fact]
        public async Task Common_time_window_is_where_every_atom_recorded()
        {
            var atoms = new[] { ("127.0.0.30", "24031510", "24031511", "24031512"),
                                ("127.0.0.31", "24031511", "24031512", "24031513"),
                                ("127.0.0.32", "24031512", "24031513", "24031514") }
                .Select((a, i) =>
                {
                    _net.SendDiscoveryReply(a.Item1, AtomsOnLoopback.DiscoveryReply($"A4000{i}"));
                    AtomsOnLoopback.WaitFor(() => _net.Adapter.GetAtomByIP(a.Item1) != null);
                    var atom = _net.Adapter.GetAtomByIP(a.Item1);
                    foreach (var hour in new[] { a.Item2, a.Item3, a.Item4 })
                        atom.AddDirectory(atom, Encoding.Latin1.GetBytes(hour));
                    return atom;
                }).ToList();

            var (objectType, mode) = (AtomsCommonTimesViewModel.ComputeTimeWindowsObjectType, AtomsCommonTimesViewModel.ComputeTimeWindowMode);
            AtomsCommonTimesViewModel.ComputeTimeWindowsObjectType = ObjectType.Directory;
            AtomsCommonTimesViewModel.ComputeTimeWindowMode = OperationRange.FullRange;
            using (var commonTimes = new AtomsCommonTimesViewModel(atoms))
                await commonTimes.ComputeTimeWindowsAsync();
            (AtomsCommonTimesViewModel.ComputeTimeWindowsObjectType, AtomsCommonTimesViewModel.ComputeTimeWindowMode) = (objectType, mode);

            var window = Assert.Single(AtomsCommonTimesViewModel.MarkersRangeCollection.Markers);
            Assert.Equal((new DateTime(2024, 3, 15, 12, 0, 0), new DateTime(2024, 3, 15, 13, 0, 0)), (window.StartDate, window.EndDate));
        }

        [Fact]
        public void Gain_or_sample_rate_set_to_none_shows_undefined()
        {
            var gains = new GainsViewModel();
            gains.SelectedGain = gains.GainList.First(g => g.GainsChoice == GainsChoice._12db);
            gains.SelectedGain = null;
            Assert.Equal((GainsChoice.UNDEFINED, true), (gains.SelectedGain.GainsChoice, gains.IsUndefinedGain));
            Assert.Equal(gains.GainList[0].Name ?? "", gains.DisplayedGain);

            var rates = new SampleRatesViewModel();
            rates.SelectedSampleRate = rates.SampleRateList.First(r => r.SampleRatesChoice == SampleRatesChoice._2ms);
            rates.SelectedSampleRate = null;
            Assert.Equal((SampleRatesChoice.UNDEFINED, true), (rates.SelectedSampleRate.SampleRatesChoice, rates.IsUndefinedSampleRate));
            Assert.Equal(rates.SampleRateList[0].Name ?? "", rates.DisplayedSampleRate);
        }
    }
}
