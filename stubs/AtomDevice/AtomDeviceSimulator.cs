/*
 * Stand-in for Atom field recorders (the real devices are not on these machines): runs one or more
 * SimulatedAtom devices on loopback addresses. The PC broadcasts discovery to x.x.x.255 of its
 * adapter; on Linux's loopback that address (127.0.0.255) is an ordinary local address, so one
 * socket bound to it takes every discovery and Wi-Fi reset datagram and hands it to all devices.
 * Datagrams sent to a device's own address reach that device's sockets.
 *
 *   using (var devices = new AtomDeviceSimulator(new AtomDeviceOptions { Count = 2 }).Start()) { ... }
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AtomDevice
{
    public class AtomDeviceSimulator : IDisposable
    {
        private readonly AtomDeviceOptions _options;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly List<UdpClient> _broadcastClients = new List<UdpClient>();

        public AtomDeviceSimulator(AtomDeviceOptions options)
        {
            _options = options ?? new AtomDeviceOptions();
            Devices = Enumerable.Range(0, Math.Max(1, _options.Count)).Select(i => new SimulatedAtom(_options, i)).ToList();
        }

        public IReadOnlyList<SimulatedAtom> Devices { get; }

        public AtomDeviceSimulator Start()
        {
            IPAddress broadcast = IPAddress.Parse(_options.BroadcastAddress);
            _ = SimulatedAtom.ReceiveDatagrams(Bind(broadcast, _options.DiscoveryPort), r => Devices.ToList().ForEach(d => d.OnDiscovery(r.Buffer, r.RemoteEndPoint)), _cancel.Token);
            _ = SimulatedAtom.ReceiveDatagrams(Bind(broadcast, _options.WifiResetPort), r => Devices.ToList().ForEach(d => d.OnWifiReset(r.Buffer)), _cancel.Token);
            foreach (SimulatedAtom device in Devices)
            {
                device.Start();
            }
            return this;
        }

        private UdpClient Bind(IPAddress address, int port)
        {
            UdpClient client = new UdpClient(new IPEndPoint(address, port));
            _broadcastClients.Add(client);
            return client;
        }

        public void Dispose()
        {
            _cancel.Cancel();
            _broadcastClients.ForEach(c => c.Dispose());
            foreach (SimulatedAtom device in Devices)
            {
                device.Dispose();
            }
        }
    }
}
