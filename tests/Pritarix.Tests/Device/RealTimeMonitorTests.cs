/*
 * The real-time monitor run from AtomsCommand against a stand-in Atom device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AtomDevice;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms.Services.RealTimeMonitor;
using Xunit;

namespace Pritarix.Tests.Device
{
    [Collection("Atom device")]
    public class RealTimeMonitorTests
    {
        [Fact]
        public void RealTimeMonitor_FillsDataSamplesWithTheDeviceSignal_AndStops()
        {
            using var rig = new DeviceRig(components: 3);
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.StartRealTimeMonitor(atom)));
            Assert.True(DeviceRig.WaitUntil(() => atom.AtomSocket.AtomRealTimeMonitor?.DataSamples.DataSampleList.Count >= 200));

            AtomRealTimeMonitor monitor = atom.AtomSocket.AtomRealTimeMonitor;
            Assert.Equal(3, monitor.RthNumberOfComponents);
            Assert.Equal(4000, monitor.RthSampleRateInMicroSeconds);
            DataSample[] samples;
            lock (monitor.DataSamples.LockBuffer)
            {
                samples = monitor.DataSamples.DataSampleList.ToArray();
            }
            foreach (DataSample sample in samples)
            {
                long microSeconds = (sample.DateTime - DateTime.UnixEpoch).Ticks / 10;
                Assert.Equal(SimulatedAtom.SignalInMicroVolts(microSeconds, 0) / 1000.0, sample.Channel1);
                Assert.Equal(SimulatedAtom.SignalInMicroVolts(microSeconds, 1) / 1000.0, sample.Channel2);
                Assert.Equal(SimulatedAtom.SignalInMicroVolts(microSeconds, 2) / 1000.0, sample.Channel3);
            }

            Assert.True(DeviceRig.Run(() => AtomsCommand.StopRealTimeMonitor(atom)));
            Thread.Sleep(1500);
            Assert.Empty(monitor.DataSamples.DataSampleList);
            Assert.False(rig.Devices.Devices[0].RealTimeMonitor);
        }

        [Fact]
        public void RealTimeMonitor_WithSaveRealTimeDataOn_WritesTheStreamedSamplesToTheAtomsFile()
        {
            using var rig = new DeviceRig(components: 3);
            Atom atom = rig.WaitForAtoms()[0];
            string folder = Directory.CreateDirectory(Path.Combine(rig.MirrorFolder, "AtomRealTimeData")).FullName;
            string appFolder = PC.AtomRealTimeDataDirectoryInPC;
            PC.AtomRealTimeDataDirectoryInPC = folder;
            try
            {
                atom.SaveRealTimeData = true;
                Assert.True(DeviceRig.Run(() => AtomsCommand.StartRealTimeMonitor(atom)));
                Assert.True(DeviceRig.WaitUntil(() => atom.AtomSocket.AtomRealTimeMonitor?.DataSamples.DataSampleList.Count >= 200));
                Assert.True(DeviceRig.Run(() => AtomsCommand.StopRealTimeMonitor(atom)));
            }
            finally
            {
                PC.AtomRealTimeDataDirectoryInPC = appFolder;
            }

            string file = Assert.Single(Directory.GetFiles(folder));
            Assert.StartsWith(atom.SerialNumber + "_", Path.GetFileName(file));
            string[] lines = File.ReadAllLines(file);
            Assert.True(lines.Length >= 200, lines.Length + " lines");
            long previousMicroSeconds = 0;
            foreach (string line in lines)
            {
                string[] fields = line.Split('\t');
                DateTime time = DateTime.ParseExact(fields[0], "yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                long microSeconds = (time - DateTime.UnixEpoch).Ticks / 10;
                Assert.True(previousMicroSeconds == 0 || microSeconds == previousMicroSeconds + 4000, line);
                previousMicroSeconds = microSeconds;
                Assert.Equal(4, fields.Length);
                for (int channel = 0; channel < 3; channel++)
                {
                    Assert.Equal(SimulatedAtom.SignalInMicroVolts(microSeconds, channel) / 1000.0, double.Parse(fields[channel + 1], CultureInfo.InvariantCulture));
                }
            }
        }

        [Fact]
        public void DataSamples_BatchReachingTheMaximum_FillsTheBufferWithTheNewestSamples()
        {
            var buffer = new DataSamples(10);
            buffer.AddSamples(Samples(0, 6));
            buffer.AddSamples(Samples(6, 6));

            Assert.Equal(Enumerable.Range(2, 10), buffer.DataSampleList.Select(sample => (int)sample.Channel1));
            Assert.Equal(2, buffer.FirstDataSample.Channel1);
            Assert.Equal(11, buffer.LastDataSample.Channel1);
        }

        [Fact]
        public void DataSamples_FirstBatchLargerThanTheMaximum_KeepsItsNewestSamples()
        {
            var buffer = new DataSamples(10);
            buffer.AddSamples(Samples(0, 12));
            var arrayBuffer = new DataSamples(10);
            arrayBuffer.AddSamples(Samples(0, 12).ToArray(), 12);

            Assert.Equal(Enumerable.Range(2, 10), buffer.DataSampleList.Select(sample => (int)sample.Channel1));
            Assert.Equal(Enumerable.Range(2, 10), arrayBuffer.DataSampleList.Select(sample => (int)sample.Channel1));
        }

        private static List<DataSample> Samples(int first, int count) =>
            Enumerable.Range(first, count).Select(n => new DataSample { Channel1 = n }).ToList();
    }
}
