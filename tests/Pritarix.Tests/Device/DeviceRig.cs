/*
 * Test rig: stand-in Atom devices (stubs/AtomDevice) and the PC side of 004 (PcGroup and its
 * discovery) on loopback, with the adapter setting "127.0.0.255" and ports of the test's own.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AtomDevice;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Settings;
using Xunit;

namespace Pritarix.Tests.Device
{
    [CollectionDefinition("Atom device", DisableParallelization = true)]
    public class AtomDeviceCollection
    {
    }

    internal sealed class RigSettings : AtomNetworkSettings, IPcGroupSettings, IPcSettings, INetworkInterfacesGroupSettings
    {
        public IPcSettings CommonPcSettings => this;
        public INetworkInterfacesGroupSettings CommonNetworkInterfacesGroupSettings => this;
        public ISpecialSettings SpecialSettings => null;
        public string MirrorRootDirectoryInPC { get; set; }
        public StringCollection SelectedNetworkAdaptersIP { get; set; } = new StringCollection { "127.0.0.255" };
        public bool UpgradeSettings { get; set; }
        public void LoadSettings() { }
        public void SaveSettings() { }
        public void SetDefaultSimpleMode() { }
    }

    internal sealed class DeviceRig : IDisposable
    {
        private static int _nextPort = 17000;

        public DeviceRig(int devices = 1, int directories = 3, int filesPerDirectory = 2, string dataFolder = null, int components = 1)
        {
            int port = Interlocked.Add(ref _nextPort, 10);
            MirrorFolder = Path.Combine(Path.GetTempPath(), "AtomRig", Guid.NewGuid().ToString("N"));
            Settings = new RigSettings
            {
                MirrorRootDirectoryInPC = MirrorFolder,
                UdpLocalPort = port, UdpRemotePort = port + 1, UdpResetLocalPort = port + 2,
                UdpResetRemotePort = port + 3, TcpLocalPort = port + 4, TcpRemotePort = port + 5,
                TcpCommandResponseTimeoutInMs = 5000, BroadcastDelayAfterUdpDiscoveryCommandInMs = 1000,
            };
            Devices = new AtomDeviceSimulator(new AtomDeviceOptions
            {
                Count = devices, DiscoveryPort = port + 1, WifiResetPort = port + 3, PcTcpPort = port + 4,
                GeneratedDirectories = directories, GeneratedFilesPerDirectory = filesPerDirectory,
                DataFolder = dataFolder, Components = components,
            }).Start();

            Invoker.IsOnUIThread = () => false;
            PcGroup = new PcGroup(Settings);
        }

        public RigSettings Settings { get; }
        public AtomDeviceSimulator Devices { get; }
        public PcGroup PcGroup { get; }
        public PC PC => PcGroup.GetFirstPC();
        public string MirrorFolder { get; }

        public Atom[] Atoms => PC.NetworkInterfacesGroup.GetAllDescendentAtoms().OrderBy(a => a.SerialNumber).ToArray();

        /// <summary>Waits until every stand-in device is discovered and connected by TCP.</summary>
        public Atom[] WaitForAtoms(int count = -1)
        {
            count = count < 0 ? Devices.Devices.Count : count;
            Assert.True(WaitUntil(() => Atoms.Count(a => a.IsConnected && a.AtomSocket?.ClientTCPSocket != null) >= count, 15000), "atoms not discovered and connected");
            return Atoms;
        }

        /// <summary>
        /// Runs a job off the test's thread and waits for it. A reply completes the job's wait on
        /// the PC's TCP receiver thread, which then runs the job's continuation; the test's own code
        /// must not run (and block) there.
        /// </summary>
        public static T Run<T>(Func<Task<T>> job)
        {
            return Task.Run(job).GetAwaiter().GetResult();
        }

        public static bool WaitUntil(Func<bool> condition, int timeoutInMs = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutInMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            NetworkInterfacesGroup group = PC.NetworkInterfacesGroup;
            foreach (NetworkInterface networkInterface in group.NetworkInterfacesCollection)
            {
                networkInterface.IsActive = false;
            }
            group.ShutdownAllSockets().Wait(20000);
            Devices.Dispose();
            try
            {
                Directory.Delete(MirrorFolder, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
