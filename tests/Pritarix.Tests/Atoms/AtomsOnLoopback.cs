using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Helpers;
using Xunit;

namespace Pritarix.Tests.Atoms
{
    /// <summary>
    /// The PC side as the program builds it (PcGroup from settings) on the loopback adapter, and a device side
    /// that answers from 127.0.0.x the way an Atom does: a discovery reply over UDP, then a TCP connection.
    /// </summary>
    public sealed class AtomsOnLoopback : IDisposable
    {
        public NetworkInterface Adapter { get; }

        public AtomsOnLoopback()
        {
            Invoker.IsOnUIThread = () => false;
            // Ports 0: the PC side takes free ports, so runs never meet other programs; no broadcasts are sent.
            var settings = new Pritarix.Tests.Device.RigSettings
            {
                AutoDiscoverAtomsOnStart = false, UdpLocalPort = 0, TcpLocalPort = 0, TcpCommandResponseTimeoutInMs = 3000,
                MirrorRootDirectoryInPC = Path.Combine(Path.GetTempPath(), "pritarix-atoms-tests"),
            };
            var pc = new PcGroup(settings).GetFirstPC();
            Adapter = pc.NetworkInterfacesGroup.NetworkInterfacesCollection.First(n => n.AdapterIP == "127.0.0.1");
            WaitFor(() => Adapter.AtomsDiscoveryService.HostUdpClient != null && Adapter.AtomsDiscoveryService.Listener != null);
        }

        public static void WaitFor(Func<bool> condition)
        {
            Assert.True(Pritarix.Tests.Device.DeviceRig.WaitUntil(condition, 5000));
        }

        /// <summary>A discovery reply laid out as an Atom sends it (Latin-1 text, fixed offsets).</summary>
        public static byte[] DiscoveryReply(string serial, char sampleRateCode = '0', char gainCode = '0', int length = 133)
        {
            var text = new StringBuilder(new string(' ', length));
            void Put(int at, string s) { for (int i = 0; i < s.Length && at + i < length; i++) text[at + i] = s[i]; }
            Put(0, "Atom A    v1.01");
            Put(23, serial);
            Put(72, "3950 00120 0087");
            Put(98, "M1.02 T2.03 S3.04");
            Put(125, sampleRateCode.ToString() + gainCode);
            return Encoding.Latin1.GetBytes(text.ToString());
        }

        public void SendDiscoveryReply(string deviceIP, byte[] reply)
        {
            using var device = new UdpClient(new IPEndPoint(IPAddress.Parse(deviceIP), 0));
            device.Send(reply, reply.Length, (IPEndPoint)Adapter.AtomsDiscoveryService.HostUdpClient.Client.LocalEndPoint);
        }

        /// <summary>Discovers an Atom at deviceIP and connects it by TCP; returns the Atom and the device's socket.</summary>
        public (Atom atom, Socket device) Connect(string deviceIP, string serial, char sampleRateCode = '0', char gainCode = '0')
        {
            SendDiscoveryReply(deviceIP, DiscoveryReply(serial, sampleRateCode, gainCode));
            WaitFor(() => Adapter.GetAtomByIP(deviceIP) != null);
            var atom = Adapter.GetAtomByIP(deviceIP);
            var device = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
            device.Bind(new IPEndPoint(IPAddress.Parse(deviceIP), 0));
            device.Connect(Adapter.AtomsDiscoveryService.Listener.LocalEndPoint);
            WaitFor(() => atom.AtomSocket?.ClientTCPSocket?.Connected == true);
            return (atom, device);
        }

        /// <summary>Reads one NUL-terminated command on the device side.</summary>
        public static string ReadCommand(Socket device)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            var one = new byte[1];
            while (device.Receive(one) == 1 && one[0] != 0) bytes.Add(one[0]);
            return Encoding.Latin1.GetString(bytes.ToArray());
        }

        /// <summary>An OK reply padded with zeros to one 1460-byte packet; fields are (offset, text) or (offset, bytes).</summary>
        public static byte[] OkPacket(params (int at, object value)[] fields)
        {
            var packet = new byte[1460];
            Encoding.Latin1.GetBytes("Atom v1.01  OK:").CopyTo(packet, 0);
            foreach (var (at, value) in fields)
                (value as byte[] ?? Encoding.Latin1.GetBytes((string)value)).CopyTo(packet, at);
            return packet;
        }

        public void Dispose()
        {
            Adapter.IsActive = false;
            Adapter.AtomsDiscoveryService.ShutdownAllSockets().Wait(5000);
        }
    }

    [CollectionDefinition("Atoms on loopback")]
    public class AtomsOnLoopbackCollection : ICollectionFixture<AtomsOnLoopback>
    {
    }
}
