/*
 * The core's device jobs, run from 004's own entry points (PcGroup discovery, AtomsCommand,
 * AtomsAutoDownload) against the stand-in Atom devices on loopback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AtomDevice;
using Itenso.TimePeriod;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Xunit;

namespace Pritarix.Tests.Device
{
    [Collection("Atom device")]
    public class DeviceJobTests
    {
        private static TimePeriodCollection Window(DateTime start, DateTime end)
        {
            return new TimePeriodCollection { new TimeRange(start, end) };
        }

        [Fact]
        public void Discovery_FindsTwoAtomsWithTheirSerialBatteryAndFirmware()
        {
            using var rig = new DeviceRig(devices: 2);
            Atom[] atoms = rig.WaitForAtoms();

            Assert.Equal(new[] { "100001", "100002" }, atoms.Select(a => a.SerialNumber));
            for (int i = 0; i < 2; i++)
            {
                SimulatedAtom device = rig.Devices.Devices[i];
                Assert.Equal(device.Address.ToString(), atoms[i].IP);
                Assert.Equal(device.BatteryMilliVolts / 1000f, atoms[i].BatteryVoltageInVolt, 3);
                Assert.Equal(device.BatteryMilliAmps / 1000f, atoms[i].BatteryCurrentInAmps, 3);
                Assert.Equal(device.ChargePercent, atoms[i].BatteryChargeInPercent);
                Assert.Equal(device.MCFirmwareVersion, atoms[i].MCFirmwareVersion);
                Assert.Equal(device.TCFirmwareVersion, atoms[i].TCFirmwareVersion);
                Assert.Equal(device.SGFirmwareVersion, atoms[i].SGFirmwareVersion);
            }
        }

        [Fact]
        public void DirectoriesList_ReadsEveryPage()
        {
            using var rig = new DeviceRig(directories: 180, filesPerDirectory: 1);
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.DirectoriesList(atom, BaseAtomObject.SelectionType.None, true)));

            string[] onDevice = Directory.GetDirectories(rig.Devices.Devices[0].DataFolder).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(180, onDevice.Length);
            Assert.Equal(onDevice, atom.AtomDirectories.Select(d => d.OriginalNameAsString));
        }

        [Fact]
        public void FilesList_ListsEveryFileWithItsSizeAndTime()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.FilesList(atom, BaseAtomObject.SelectionType.None, true)));

            AtomFile[] files = atom.AtomDirectories.SelectMany(d => d.AtomFiles).ToArray();
            string[] onDevice = Directory.GetFiles(rig.Devices.Devices[0].DataFolder, "*.atm", SearchOption.AllDirectories);
            Assert.Equal(onDevice.Length, files.Length);
            foreach (AtomFile file in files)
            {
                string path = Path.Combine(rig.Devices.Devices[0].DataFolder, file.AtomDirectory.OriginalNameAsString, file.FileNameForCommand);
                Assert.Equal(new FileInfo(path).Length, file.FileSizeInBytes);
                Assert.Equal(File.GetLastWriteTimeUtc(path), file.DateTime);
            }
        }

        [Fact]
        public void DownloadFilesData_CopiesTheWindowByteForByte_AndSkipsFilesAlreadyThere()
        {
            using var rig = new DeviceRig();
            SimulatedAtom device = rig.Devices.Devices[0];
            string[] window = { "24030110/00100000.atm", "24030110/00100110.atm", "24030111/00100000.atm", "24030111/00100110.atm" };
            Directory.CreateDirectory(Path.Combine(rig.MirrorFolder, "24030110"));
            File.Copy(Path.Combine(device.DataFolder, window[0]), Path.Combine(rig.MirrorFolder, window[0]));
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.DownloadFilesData(atom, BaseAtomObject.SelectionType.None,
                Window(new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc), new DateTime(2024, 3, 1, 11, 30, 0, DateTimeKind.Utc)))));

            string[] downloaded = Directory.GetFiles(rig.MirrorFolder, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(rig.MirrorFolder, f).Replace('\\', '/')).OrderBy(f => f).ToArray();
            Assert.Equal(window, downloaded);
            foreach (string file in window)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(device.DataFolder, file)), File.ReadAllBytes(Path.Combine(rig.MirrorFolder, file)));
            }
            Assert.Equal(3, device.FileDataRequestCount);
        }

        [Fact]
        public void DeleteFileAndDirectory_RemoveThemOnTheDeviceAndInTheTree()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];
            string folder = rig.Devices.Devices[0].DataFolder;
            Assert.True(DeviceRig.Run(() => AtomsCommand.FilesList(atom, BaseAtomObject.SelectionType.None, true)));
            AtomDirectory first = atom.AtomDirectories[0];
            AtomFile file = first.AtomFiles[0];
            AtomDirectory last = atom.AtomDirectories[2];

            Assert.True(DeviceRig.Run(() => AtomsCommand.DeleteFile(atom, file)));
            Assert.True(DeviceRig.Run(() => AtomsCommand.DeleteDirectory(atom, last)));

            Assert.False(File.Exists(Path.Combine(folder, "24030110", file.FileNameForCommand)));
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "24030110")));
            Assert.DoesNotContain(file, first.AtomFiles);
            Assert.False(Directory.Exists(Path.Combine(folder, "24030112")));
            Assert.Equal(new[] { "24030110", "24030111" }, atom.AtomDirectories.Select(d => d.OriginalNameAsString));
        }

        [Fact]
        public void QuickFormat_EmptiesTheDevice()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.QuickFormat(atom)));

            Assert.Empty(Directory.GetDirectories(rig.Devices.Devices[0].DataFolder));
            Assert.Empty(atom.AtomDirectories);
        }

        [Fact]
        public void PowerOff_TurnsTheDeviceOffAndDropsTheAtom()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.PowerOff(atom)));

            Assert.True(DeviceRig.WaitUntil(() => rig.Devices.Devices[0].PoweredOff));
            Assert.Empty(rig.Atoms);
        }

        [Fact]
        public void Beep_ReachesTheDevice()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.Beep(atom)));

            Assert.True(DeviceRig.WaitUntil(() => rig.Devices.Devices[0].BeepCount == 1));
        }

        [Fact]
        public void Beep_ReachesTheDevice_AfterACommandThatFailedWithASocketError()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];
            Func<Atom, Task<bool>> failing = x => throw new SocketException((int)SocketError.ConnectionReset);

            Assert.False(DeviceRig.Run(() => AtomsCommand.Command(atom, failing, true, BaseAtomObject.SelectionType.None)));
            Assert.True(DeviceRig.Run(() => AtomsCommand.Beep(atom)));

            Assert.True(DeviceRig.WaitUntil(() => rig.Devices.Devices[0].BeepCount == 1));
        }

        [Fact]
        public void Beep_SentToAListOfAtoms_ReachesEachDevice()
        {
            using var rig = new DeviceRig(devices: 2);
            Atom[] atoms = rig.WaitForAtoms();
            Func<Atom, Task<bool>> beep = x => x.AtomSocket.Beep(BaseAtomObject.SelectionType.None);

            Assert.True(DeviceRig.Run(() => AtomsCommand.AtomsListCommand(atoms.ToList(), beep, BaseAtomObject.SelectionType.None)));

            Assert.True(DeviceRig.WaitUntil(() => rig.Devices.Devices.All(d => d.BeepCount == 1)));
        }

        [Fact]
        public void StartAndStopRecording_SwitchTheDevice()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];
            SimulatedAtom device = rig.Devices.Devices[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.StartRecordingData(atom)));
            Assert.True(DeviceRig.WaitUntil(() => device.Recording));
            Assert.True(DeviceRig.Run(() => AtomsCommand.StopRecordingData(atom)));
            Assert.True(DeviceRig.WaitUntil(() => !device.Recording));
        }

        [Fact]
        public void SetSampleRateAndGain_DeviceTakesThem_AndTheAtomShowsThemAfterDiscovery()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];
            SimulatedAtom device = rig.Devices.Devices[0];

            Assert.True(DeviceRig.Run(() => AtomsCommand.SetSampleRate(atom, SampleRatesChoice._1ms)));
            Assert.True(DeviceRig.Run(() => AtomsCommand.SetGain(atom, GainsChoice._12db)));

            Assert.True(DeviceRig.WaitUntil(() => device.SampleRateCode == 2 && device.GainCode == 2));
            Assert.True(DeviceRig.WaitUntil(() => atom.SampleRate.InMilliSeconds == 1 && atom.Gain.InDB == 12));
        }

        [Fact]
        public void ResetAtomWifi_DropsTheConnection_AndTheAtomComesBackWithOneReceiver()
        {
            string data = Path.Combine(Path.GetTempPath(), "AtomRigData", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "24030110"));
            for (int i = 0; i < 3; i++)
            {
                File.WriteAllBytes(Path.Combine(data, "24030110", $"REC00{i}00.atm"), "Atom"u8.ToArray().Concat(Enumerable.Range(0, 200000).Select(b => (byte)(b * 7 + i))).ToArray());
            }
            try
            {
                using var rig = new DeviceRig(dataFolder: data);
                Atom atom = rig.WaitForAtoms()[0];
                SimulatedAtom device = rig.Devices.Devices[0];

                DeviceRig.Run(async () => { await AtomsCommand.ResetAtomWifi(atom); return true; });

                Assert.True(DeviceRig.WaitUntil(() => device.WifiResetCount == 1));
                Assert.True(DeviceRig.WaitUntil(() => device.IsConnected && atom.IsConnected, 15000));

                // Files of many packets each: a second receiver on the socket takes some of them.
                Assert.True(DeviceRig.Run(() => AtomsCommand.DownloadFilesData(atom)));
                Assert.Equal(3, Directory.GetFiles(rig.MirrorFolder, "*.atm", SearchOption.AllDirectories).Length);
                Assert.Equal(3, device.FileDataRequestCount);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void AtomsAutoDownload_FetchesTheLastMinutes_UntilCanceled()
        {
            using var rig = new DeviceRig();
            Atom atom = rig.WaitForAtoms()[0];
            string lastHour = Path.Combine(rig.MirrorFolder, "24030112");
            var autoDownload = new AtomsAutoDownload(rig.PcGroup, new DateTime(2024, 3, 1, 13, 0, 0, DateTimeKind.Utc), 60) { UpdateIntervalInMS = 200 };

            autoDownload.StartDownload();

            Assert.True(DeviceRig.WaitUntil(() => Directory.Exists(lastHour) && Directory.GetFiles(lastHour).Length == 2));
            Assert.False(Directory.Exists(Path.Combine(rig.MirrorFolder, "24030111")));

            bool canceled = false;
            autoDownload.CancelDownloadAndExecuteAction(() => canceled = true);
            Assert.True(DeviceRig.WaitUntil(() => canceled));
            int requests = rig.Devices.Devices[0].FileDataRequestCount;
            Directory.Delete(lastHour, true);
            atom.DirectoriesListCommandCompleted = atom.FilesListCommandCompleted = atom.FilesDataCommandCompleted = false;
            Thread.Sleep(1000);
            Assert.Equal(requests, rig.Devices.Devices[0].FileDataRequestCount);
        }

        [Fact]
        public void DownloadFilesData_LeavesAFileSmallerThan512BytesOnTheDevice()
        {
            string data = Path.Combine(Path.GetTempPath(), "AtomRigData", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "24030110"));
            File.WriteAllBytes(Path.Combine(data, "24030110", "REC00000.atm"), "Atom"u8.ToArray().Concat(new byte[596]).ToArray());
            File.WriteAllBytes(Path.Combine(data, "24030110", "REC00100.atm"), "Atom"u8.ToArray().Concat(new byte[96]).ToArray());
            try
            {
                using var rig = new DeviceRig(dataFolder: data);
                Atom atom = rig.WaitForAtoms()[0];

                Assert.True(DeviceRig.Run(() => AtomsCommand.DownloadFilesData(atom)));

                Assert.Equal(new[] { "REC00000.atm" }, Directory.GetFiles(Path.Combine(rig.MirrorFolder, "24030110")).Select(Path.GetFileName));
                Assert.Equal(1, rig.Devices.Devices[0].FileDataRequestCount);
                Assert.False(atom.AtomDirectories[0].AtomFiles.Single(f => f.FileSizeInBytes == 0).CanRetrieveFileData);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
