/*
 * Discovers Atom devices on one network adapter and accepts their TCP connections.
 * DiscoverByEthernet starts a TCP listener task, opens one UDP client, then starts a receiver task
 * and a sender task that share it. The sender broadcasts a discovery packet, or unicasts it while
 * a command is in progress, and the receiver turns replies into Atom objects grouped on the
 * NetworkInterface. The listener matches each accepted socket to an Atom by MAC address or IP and
 * hands the socket over. Each task resets its exit event when it starts and sets it when it exits,
 * and ShutdownAllSockets closes the sockets first, then waits on those events.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Network;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Pritarix.Standard.Atoms.Services
{
  /// <summary>
  /// One instance serves one NetworkInterface. HostUdpClient, Listener and the exit events belong
  /// to the current discovery session and are replaced by each DiscoverByEthernet or StartListener
  /// call. AtomConnected, CancelListenerToken and AllowNullAtomSerialNumber are static and
  /// therefore shared by every instance and every adapter.
  /// </summary>
  public class AtomsDiscoveryService
  {
    #region event
    // イベント定義
    public static event EventHandler<Atom> AtomConnected;
    #endregion
    private string _hostIP;
    /// <summary>
    /// Written by the sender just before each unicast attempt to an unserialized address or a swept
    /// subnet address. The receiver's error handlers read it to tell whether a receive failure
    /// follows a send to an address an Atom already owns, which decides between Critical and
    /// quieter logging.
    /// </summary>
    public string lastIpBroadcasted = "";
    private readonly object packetListLock;
    /// <summary>
    /// Static, so with several adapters it holds the token source of whichever instance called
    /// StartListener last. The listener task itself checks the instance field
    /// _listenerCancelTokenSource, not this one.
    /// </summary>
    private static CancellationTokenSource _cancelListenerToken;
    /// <summary>
    /// Replaced on every StartListener call and cancelled by CancelListener. The listener task
    /// checks it only between Accept calls, so cancelling alone does not release an Accept that is
    /// already blocking; closing the listener socket does.
    /// </summary>
    private CancellationTokenSource _listenerCancelTokenSource;
    private NetworkInterface _networkInterface;
    private Socket _listener;
    /// <summary>
    /// Pairs the sender and receiver exit events so ShutdownAllSockets can wait on both. It stays
    /// null until the first DiscoverByEthernet call, and while it is null shutdown skips the wait.
    /// </summary>
    private ManualResetEvent[] _discoveryThreadsExitHandle;
    private ManualResetEvent _discoverySenderThreadExitEvent;
    private ManualResetEvent _discoveryReceiverThreadExitEvent;
    private UdpHost _hostUdpClient;
    /// <summary>
    /// Addresses that opened a TCP connection while serial numbers were required and no Atom
    /// matched their MAC address or IP. The listener adds such an address and closes its socket.
    /// The sender then unicasts discovery to each entry that still has no Atom, and the listener
    /// drops the entry when it later creates a TCP receiver for that IP.
    /// </summary>
    private List<IPAddress> _atomWithNoSerialNumberList = new List<IPAddress>();
    /// <summary>
    /// Signalled whenever no listener task is running: it is created signalled, reset when the task
    /// body starts, and set when the task leaves its Accept loop. ShutdownAllSockets closes it and
    /// sets the field to null.
    /// </summary>
    private ManualResetEvent _tcpListenerTaskExitEvent;
    public object _listenerSocketClosingLock;
    /// <summary>
    /// True while there is no open listener socket. The constructor and CloseListenerSocket set it,
    /// and StartListener clears it right after creating the socket. Because it is cleared that
    /// early, the CloseListenerSocket calls on StartListener's later failure paths actually close
    /// the socket.
    /// </summary>
    private bool _listenerSocketClosed;
    // when true Atoms are not required to send the MCU Serial Number during discover and do not need to match an empty MCUSerial Number specified in Atom Setup
    public static bool AllowNullAtomSerialNumber;
    /// <summary>
    /// True only while ShutdownAllSockets runs. On macOS the exiting sender and receiver tasks
    /// check it and skip their call to AdapterAddressChanged during a deliberate shutdown.
    /// </summary>
    private bool shuttingDownSockets;

    /// <summary>
    /// Opens nothing: sockets and tasks are created later by DiscoverByEthernet and StartListener.
    /// The listener starts out marked closed, so CloseListenerSocket called before any listener
    /// exists only logs and returns.
    /// </summary>
    public AtomsDiscoveryService(NetworkInterface networkInterface)
    {
      _listenerSocketClosed = true;
      _listenerSocketClosingLock = new object();

      _listenerCancelTokenSource = new CancellationTokenSource();
      packetListLock = new object();
      _networkInterface = networkInterface;
    }
    #region properties
    public string HostIP { get => _hostIP; set => _hostIP = value; }
    public static CancellationTokenSource CancelListenerToken { get => _cancelListenerToken; set => _cancelListenerToken = value; }
    public NetworkInterface NetworkInterface { get => _networkInterface; set => _networkInterface = value; }
    /// <summary>
    /// Returns null when NetworkInterface is null. Most methods read their settings through this
    /// property, so a NetworkInterface must be assigned before discovery starts.
    /// </summary>
    public AtomNetworkSettings AtomNetworkSettings { get => NetworkInterface?.AtomNetworkSettings; }
    public Socket Listener { get => _listener; set => _listener = value; }
    public UdpHost HostUdpClient { get => _hostUdpClient; set => _hostUdpClient = value; }
    public ManualResetEvent TcpListenerTaskExitEvent { get => _tcpListenerTaskExitEvent; set => _tcpListenerTaskExitEvent = value; }
    /// <summary>
    /// Read live on every sender pass. While it is false the sender keeps running but only sleeps
    /// one second per pass instead of sending.
    /// </summary>
    public bool DiscoverAtoms => NetworkInterface.DiscoverAtoms;
    public List<IPAddress> AtomWithNoSerialNumberList { get => _atomWithNoSerialNumberList; set => _atomWithNoSerialNumberList = value; }
    public bool ShuttingDownSockets { get => shuttingDownSockets; set => shuttingDownSockets = value; }
    #endregion

    /// <summary>
    /// Only requests cancellation. The listener task sees it on its next loop pass, which follows
    /// the next Accept result, so ShutdownAllSockets also closes the listener socket.
    /// </summary>
    public void CancelListener()
    {
      _listenerCancelTokenSource?.Cancel();
    }

    /// <summary>
    /// Returns true only when Bind succeeds, and abort is always the opposite of the result. Every
    /// exception type is handled the same way: the message and stack trace are captured, the
    /// finally block logs them as Critical, and the method returns false with abort set. A null
    /// localEndPoint therefore also ends up as a false result.
    /// </summary>
    public bool BindPC(out bool abort, UdpClient udpClientPC, IPEndPoint localEndPoint)
    {
      string errorMessage = null;
      string stackTrace = "";
      abort = false;

      try
      {
        udpClientPC.Client.Bind(localEndPoint);
      }
      catch (ArgumentNullException e)
      {
        errorMessage = e.Message;
        stackTrace = e.StackTrace;
        abort = true;
      }
      catch (SocketException e)
      {
        errorMessage = e.Message;
        stackTrace = e.StackTrace;
        abort = true;
      }
      catch (ObjectDisposedException e)
      {
        errorMessage = e.Message;
        stackTrace = e.StackTrace;
        abort = true;
      }
      catch (System.Security.SecurityException e)
      {
        errorMessage = e.Message;
        stackTrace = e.StackTrace;
        abort = true;
      }
      catch (Exception e)
      {
        errorMessage = e.Message;
        stackTrace = e.StackTrace;
        abort = true;
      }
      finally
      {
        if (errorMessage != null)
          LogManager.WriteAll(errorMessage, stackTrace, LogMessageType.Critical);
      }

      if (abort)
        return false;

      return true;
    }

    /// <summary>
    /// Validates adapterIP, stores it on the NetworkInterface, then runs the normal discovery path.
    /// An unparsable string throws HostAddressException before anything is stored.
    /// </summary>
    [Obsolete]
    public async Task DiscoverByEthernetUsingAdapterIP(string adapterIP)
    {
      if (!IPAddress.TryParse(adapterIP, out IPAddress pcAddress))
      {
        throw new HostAddressException("Specified IP address is not valid. Please enter correct PC or Tablet IP address.");
      }

      NetworkInterface.AdapterIP = adapterIP;
      await DiscoverByEthernet();
    }

    [Obsolete]
    public async Task DiscoverByEthernetUsingGatewayIP(string gatewayIP)
    {
      IPAddress localIP = IpAddresses.GetLocalIP(gatewayIP, "255.255.255.0");

      if (localIP == null)
      {
        throw new HostAddressException("Could not get PC or Tablet IP address. Make sure Access Point is turned on and its IP address is set correctly. Make sure PC or Tablet WIFI is connected to Access Point.");
      }

      NetworkInterface.AdapterIP = localIP.ToString();
      await DiscoverByEthernet();
    }


    /// <summary>
    /// Starts one discovery session on NetworkInterface.AdapterIP and returns as soon as the UDP
    /// receiver and sender tasks have been started, without waiting for them. It returns early,
    /// without starting those tasks and without setting IsConnected, when the interface becomes
    /// inactive or a UDP client cannot be created. Each call overwrites the exit events and
    /// HostUdpClient of the previous session.
    /// </summary>
    public async Task DiscoverByEthernet()
    {
      #region initializations
      /*
        * Create the events used to wait for the TCP listener task and for the Atom discovery UDP sender and receiver tasks to exit
        */
      _tcpListenerTaskExitEvent = new ManualResetEvent(true);
      // All three events start signalled, meaning not running. Each task resets its own event when
      // it starts, so a shutdown that comes before a task has started does not wait on it.
      _discoverySenderThreadExitEvent = new ManualResetEvent(true);
      _discoveryReceiverThreadExitEvent = new ManualResetEvent(true);
      _discoveryThreadsExitHandle = new[] { _discoverySenderThreadExitEvent, _discoveryReceiverThreadExitEvent };

      // AdapterIP must parse as an IP address. Otherwise HostAddressException is thrown after the
      // events are created but before any socket is opened.
      if (!IPAddress.TryParse(NetworkInterface.AdapterIP, out IPAddress pcAddress))
      {
        throw new HostAddressException("Specified IP address is not valid. Please enter correct PC or Tablet IP address.");
      }
      #endregion

      bool isSocketError = false;
      Udp udp = null;
      Task<bool>[] tasks;
      int tasksIndex = 0;

      // With ResetAtomsWifiModuleOnStart the reset command is sent, and awaited, before the
      // listener and discovery start. It uses its own UDP client on UdpResetLocalPort.
      if (AtomNetworkSettings.ResetAtomsWifiModuleOnStart)
      {
        await ResetAtomWifi();
      }
      if (NetworkInterface?.IsActive == true)
      {
        if (NetworkInterface?.IsActive == true)
        {
          // Starts the blocking TCP listener task on pcAddress and TcpLocalPort. StartListener
          // first waits up to ten seconds for any earlier listener task to finish.
          this.StartListener(pcAddress);
          if (NetworkInterface?.IsActive == true)
          {
            IPEndPoint pcEndPoint = new IPEndPoint(pcAddress, AtomNetworkSettings.UdpLocalPort);
            try
            {
              udp = new Udp();

            }
            catch (Exception e)
            {
              string error = "Exception when creating UDP object on adapter " + NetworkInterface.AdapterIP + ": " + e.Message;
              LogManager.WriteAll(error, e.StackTrace, LogMessageType.Critical);

              return;
            }
            // Loops until CreateUdpClient yields a client, waiting 3 s between attempts. A null
            // result without a socket error simply retries. A reported socket error or an inactive
            // interface returns at once, leaving the listener running and IsConnected unchanged.
            this.HostUdpClient = null;
            while (this.HostUdpClient == null)
            {
              LogManager.WriteAll($"Creating UDP client for Atom Discovery on port {this.AtomNetworkSettings.UdpLocalPort} for network interface {this.NetworkInterface.AdapterIP}");
              HostUdpClient = udp?.CreateUdpClient(out isSocketError, -1, pcEndPoint);

              if (isSocketError || NetworkInterface?.IsActive != true)
              {
                return;
              }

              if (this.HostUdpClient == null)
              {
                await Task.Delay(3000);
                if (NetworkInterface?.IsActive != true)
                {
                  return;
                }
              }
            }

            if (NetworkInterface?.IsActive != true)
            {
              return;
            }

            if (this.HostUdpClient != null)
            {
              // Multicast loopback is turned off on the shared client. Packets whose source equals
              // HostIP are filtered separately in ParseUdpReceivedPacket.
              this.HostUdpClient.MulticastLoopback = false;
            }
            // The two tasks are not awaited and their bool results are never read. Their
            // completion is observed only through the exit events that ShutdownAllSockets waits
            // on.
            tasks = new Task<bool>[2];
            tasks[tasksIndex++] = Task.Run(() => this.DiscoveryReceiverThread());
            tasks[tasksIndex++] = Task.Run(() => this.DiscoverySenderThread(pcAddress));

            NetworkInterface.IsConnected = true;
          }
        }
      }
    }

    /// <summary>
    /// Reset the WiFi module of the Atom with the given IP, or of all Atoms by broadcast when no IP is given.
    /// </summary>
    public async Task ResetAtomWifi(string atomIP = null)
    {
      // An unparsable AdapterIP is only logged and no exception reaches the caller, unlike in
      // DiscoverByEthernet. Failures inside the try below are also caught and logged rather than
      // thrown.
      if (!IPAddress.TryParse(NetworkInterface.AdapterIP, out IPAddress pcAddress))
      {
        string error = "Specified network interface IP address is not valid for initiating a WiFi Module Reset command. Please enter correct PC or Tablet IP address for network adapter with IP " + NetworkInterface.AdapterIP + ".";
        LogManager.WriteAll(error, "", LogMessageType.Error);
        return;
      }

      UdpClient udpClient = null;
      try
      {
        IPEndPoint pcEndPoint = new IPEndPoint(pcAddress, AtomNetworkSettings.UdpResetLocalPort);
        Udp udp = new Udp();

        // Retries every 3 s while CreateUdpClient returns null. Unlike the discovery loop, it does
        // not check whether the interface is active. It stops only on a reported socket error or
        // once a client exists.
        while (udpClient == null)
        {
          LogManager.WriteAll($"Creating UDP client for Atom WiFi Module Reset on port {this.AtomNetworkSettings.UdpResetLocalPort} for network adapter with IP {this.NetworkInterface.AdapterIP}");
          udpClient = udp.CreateUdpClient(out bool isSocketError, -1, pcEndPoint);

          if (isSocketError)
          {
            return;
          }

          if (udpClient == null)
          {
            await Task.Delay(3000);
          }
        }

        // The command carries the adapter's own IP followed by four NUL characters. A null result
        // from StringExtensions.StringToBytes is treated as a failed encoding.
        string commandString = "RESET WIFI " + NetworkInterface.AdapterIP + "\0\0\0\0";
        byte[] commandPacket = StringExtensions.StringToBytes(commandString);
        if (commandPacket == null)
        {
          string error = "Could not prepare Reset WiFi command";
          LogManager.WriteAll(error, "", LogMessageType.Error);
          return;
        }

        string log = "";
        IPEndPoint endPoint = null;
        // With no atomIP the command is broadcast. The last octet of the adapter address is
        // replaced by 255, so an adapter at a.b.c.20 sends to a.b.c.255 on UdpResetRemotePort.
        // Addresses with fewer than four bytes keep the global broadcast address.
        if (atomIP == null)
        {
          udpClient.EnableBroadcast = true;
          // Broadcast to all atoms
          IPAddress broadcast = IPAddress.Broadcast;
          byte[] broadcastBytes = pcAddress.GetAddressBytes();
          if (broadcastBytes.Length >= 4)
          {
            broadcastBytes[3] = 255;
            broadcast = new IPAddress(broadcastBytes);
          }

          endPoint = new IPEndPoint(broadcast, AtomNetworkSettings.UdpResetRemotePort);

          log = "Broadcasting Reset Atom WiFi Module command on network adapter with IP " + NetworkInterface.AdapterIP;
        }
        else if (IPAddress.TryParse(atomIP, out IPAddress targetIP))
        {
          // A parsable atomIP gets a unicast, with broadcast disabled on the client.
          udpClient.EnableBroadcast = false;

          // unicast to one
          endPoint = new IPEndPoint(targetIP, AtomNetworkSettings.UdpResetRemotePort);
          log = "Sending Reset Atom WiFi Module command on network adapter with IP " + NetworkInterface.AdapterIP + " to Atom with IP " + atomIP;
        }

        // The byte count returned by SendAsync is not checked. The log entry is written after the
        // send completes, with the command text as its detail.
        int result = await udpClient.SendAsync(commandPacket, commandPacket.Length, endPoint);
        string logCommand = "Command sent: " + commandString;
        LogManager.WriteAll(log, logCommand);
      }
      catch (Exception e)
      {
        string error = "Exception when resetting Atom WiFi Module: " + e.Message;
        LogManager.WriteAll(error, e.StackTrace, LogMessageType.Error);
      }

      // The reset client is disposed in its own try, which runs after the send or after a caught
      // exception. A dispose failure is therefore logged separately from a send failure.
      try
      {
        udpClient?.Dispose();
      }
      catch (Exception e)
      {
        string error = "Exception when disposing UDP socket used for resetting Atom WiFi Module: " + e.Message;
        LogManager.WriteAll(error, e.StackTrace, LogMessageType.Error);
      }
    }

    /// <summary>
    /// Tells whether the socket error means that the network or the host is unreachable, which is expected.
    /// </summary>
    /// <param name="ex">Thrown exception</param>
    /// <returns>True if should ignore, false otherwise</returns>
    private bool IgnoreSocketException(SocketException ex)
    {
      // Returns true without logging for exactly five codes. Every other code is logged as
      // Critical, with the error code in the detail, and returns false. Each caller in the sender
      // then rethrows, handing the exception to the sender loop's SocketException handler.
      switch (ex.SocketErrorCode)
      {
        case SocketError.NetworkUnreachable:
        case SocketError.HostUnreachable:
        case SocketError.HostDown:
        case SocketError.HostNotFound:
        case SocketError.NoData:
          return true;
      }
      LogManager.WriteAll(ex.Message, " Error Code:" + ex.SocketErrorCode.ToString() + " " + ex.StackTrace, LogMessageType.Critical);

      return false;
    }

    /// <summary>
    /// Runs until returnValue turns false or the interface goes inactive. Each pass either sends
    /// one broadcast or, while a command is in progress and Atoms exist, runs a unicast round:
    /// unserialized addresses first, then known Atoms, then a sweep of the subnet. Any exit
    /// disposes HostUdpClient, which the receiver shares, and sets the sender's exit event. Returns
    /// false when an error or a missing client ended the loop.
    /// </summary>
    private async Task<bool> DiscoverySenderThread(IPAddress pcAddress)
    {
      // Marks the sender as running; ShutdownAllSockets waits until this event is set again.
      this._discoverySenderThreadExitEvent?.Reset();

      /*
       * Prepare UDP discovery packet.
       * The packet has the string "Atom box discovery" followed by the protocol version and zeros
       * The IP address of the network adapter is included at the end of the packet, followed by null characters
       */
      IPAddress broadcast = IPAddress.Broadcast;
      // Uses the same last-octet rule as ResetAtomWifi, so an adapter at a.b.c.20 broadcasts to
      // a.b.c.255 on UdpRemotePort. The endpoint is built once and reused by every broadcast pass.
      byte[] broadcastBytes = pcAddress.GetAddressBytes();
      if (broadcastBytes.Length >= 4)
      {
        broadcastBytes[3] = 255;
        broadcast = new IPAddress(broadcastBytes);
      }

      IPEndPoint endPoint = new IPEndPoint(broadcast, AtomNetworkSettings.UdpRemotePort);
      // The packet is built once from the fixed discovery text, the adapter IP and four NUL
      // characters, and every send in every pass reuses it. If StringToBytes returns null, the
      // task ends at once with false.
      string commandString = "Atom box discovery v1.00 00000000000" + NetworkInterface.AdapterIP + "\0\0\0\0";
      byte[] commandPacket = StringExtensions.StringToBytes(commandString);
      if (commandPacket == null)
      {
        string error = "Could not prepare Atom box discovery command";
        LogManager.WriteAll(error, "", LogMessageType.Error);
        Trace.WriteLine("DiscoverySenderThread() exited on network adapter with IP " + NetworkInterface?.AdapterIP + " because " + error);
        return false;
      }

      LogManager.WriteAll("Started discovery sender thread on network adapter with IP " + NetworkInterface?.AdapterIP);
      Trace.WriteLine("Started discovery sender thread on network adapter with IP " + NetworkInterface?.AdapterIP);

      bool returnValue = true;
      // returnValue doubles as the loop condition. Catch blocks and a missing HostUdpClient end
      // the loop by clearing it, while an inactive interface ends it through break or an early
      // return.
      while (returnValue)
      {
        try
        {
          if (NetworkInterface?.IsActive != true)
          {
            break;
          }

          // While discovery is switched off the task stays alive and polls once per second.
          // Setting DiscoverAtoms back to true therefore resumes sending without restarting the
          // session.
          if (DiscoverAtoms == false)
          {
            await Task.Delay(1000);
            continue;
          }

          // Unicast mode requires both an in-progress command and at least one Atom; otherwise a
          // broadcast is sent. Broadcast is disabled on the shared client for the unicast round
          // and re-enabled by the next broadcast pass.
          if (NetworkInterface.IsCommandInProgress && NetworkInterface.TotalAtoms > 0)
          {
            // send unicast to the known atoms. This is required because broadcasts are unreliable.
            HostUdpClient.EnableBroadcast = false;

            // Runs only when serial numbers are required: addresses recorded by the listener are
            // probed first. Null entries are skipped, and an entry is also skipped once
            // GetAtomByIP finds an Atom for it.
            if (!AtomsDiscoveryService.AllowNullAtomSerialNumber)
            {
              foreach (var ip in AtomWithNoSerialNumberList.GetList())
              {
                if (ip == null) { continue; }

                // Recorded before the lookup, so after a skipped entry it names the address last
                // considered rather than the last one actually sent to.
                lastIpBroadcasted = ip.ToString();
                if (NetworkInterface?.GetAtomByIP(lastIpBroadcasted) != null)
                {
                  continue;
                }

                int bytesSent = 0;
                IPEndPoint atomEndPoint = new IPEndPoint(ip, AtomNetworkSettings.UdpRemotePort);

                // A null HostUdpClient only clears returnValue here. The remaining entries are
                // still visited, and the loop ends later.
                if (HostUdpClient != null)
                {
                  if (atomEndPoint != null)
                  {
                    try
                    {
                      bytesSent = await HostUdpClient.SendAsync(commandPacket, commandPacket.Length, atomEndPoint);
                    }
                    catch (SocketException ex)
                    {
                      if (!IgnoreSocketException(ex))
                      {
                        throw;
                      }
                    }
                  }
                }
                else
                {
                  returnValue = false;
                }

                // Every send in the round is followed by this check, so deactivating the interface
                // stops the round after at most one more send. This exit disposes the client and
                // sets the exit event itself.
                if (NetworkInterface?.IsActive != true)
                {
                  try
                  {
                    HostUdpClient?.Dispose();
                  }
                  catch (Exception ex)
                  {
                    string err10 = "NetworkInterface is not active anymore so the dispose error message is normal " + ex.Message;
                    LogManager.WriteAll(err10, ex.StackTrace, LogMessageType.Warning);
                  }
                  _discoverySenderThreadExitEvent?.Set();
                  Trace.WriteLine("DiscoverySenderThread() on network adapter with IP " + NetworkInterface?.AdapterIP);
                  return returnValue;
                }
                if (NetworkInterface != null)
                {
                  // Counts attempts, including sends whose socket error was ignored.
                  NetworkInterface.DiscoveryUnicastCommandCount++;
                }

                // The pause between unserialized addresses uses the delay configured for existing
                // Atoms.
                await Task.Delay(AtomNetworkSettings.UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs);
              }
            }

            // Second, every known Atom with a parsable IP gets a unicast, except an Atom that is
            // both connected and running a command. Its DiscoveryCommandCount rises before the
            // send, so the count also includes sends that failed.
            foreach (var atomGroup in NetworkInterface.AtomsGroupsCollection.GetList())
            {
              if (atomGroup == null)
              {
                continue;
              }
              foreach (var atom in atomGroup.AtomsCollection.GetList())
              {
                if (atom == null)
                {
                  continue;
                }
                if ((atom.IsConnected && atom.IsCommandInProgress) || !IPAddress.TryParse(atom.IP, out IPAddress atomAddress))
                {
                  continue;
                }

                atom.DiscoveryCommandCount++;
                IPEndPoint atomEndPoint = new IPEndPoint(atomAddress, AtomNetworkSettings.UdpRemotePort);
                int bytesSent = 0;

                if (HostUdpClient != null)
                {
                  if (atomEndPoint != null)
                  {
                    try
                    {
                      bytesSent = await HostUdpClient.SendAsync(commandPacket, commandPacket.Length, atomEndPoint);
                    }
                    catch (SocketException ex)
                    {
                      if (!IgnoreSocketException(ex))
                      {
                        throw;
                      }
                    }
                  }
                }
                else
                {
                  returnValue = false;
                }

                // Unlike the other two loops, a missing client here ends the task immediately. The
                // task sets its exit event and returns false; the null-conditional Dispose does
                // nothing in that case.
                if (HostUdpClient == null || NetworkInterface?.IsActive != true)
                {
                  try
                  {
                    HostUdpClient?.Dispose();
                  }
                  catch (Exception ex)
                  {
                    string err11 = "NetworkInterface is not active anymore so Dispose error message is normal " + ex.Message;
                    LogManager.WriteAll(err11, ex.StackTrace, LogMessageType.Warning);
                  }
                  _discoverySenderThreadExitEvent?.Set();
                  Trace.WriteLine("DiscoverySenderThread() on network adapter with IP " + NetworkInterface?.AdapterIP);
                  return returnValue;
                }

                // An Atom with a command in progress reaches this point only when it is not
                // connected, and it is not followed by the usual pause.
                if (atom.IsCommandInProgress)
                {
                  continue;
                }

                await Task.Delay(AtomNetworkSettings.UnicastDelayBetweenUdpDiscoveryCommandForExistingAtomsInMs);
              }
            }

            // unicast to the remaining addresses of the subnet
            byte[] localIP = NetworkInterface?.GatewayIPAddress?.GetAddressBytes();
            byte[] dhcpServerIP = NetworkInterface?.DhcpServerAddress?.GetAddressBytes();
            byte[] localAdapter = pcAddress.GetAddressBytes();
            byte[] broadCastIP = pcAddress.GetAddressBytes();
            // Third, the sweep covers host numbers 100 to 254 on the adapter's first three octets.
            // It skips the adapter, the gateway and the DHCP server by last octet, and any address
            // GetAtomByIP already maps. With the adapter at a.b.c.120 and the gateway and DHCP
            // server outside that range, that is 154 sends, each followed by the unknown-Atom
            // delay.
            if (broadCastIP.Length >= 4)
            {
              // b is a byte, so the loop stops when b++ reaches 255 and the condition fails,
              // before the value could wrap to 0.
              for (byte b = 100; b < 255; b++)
              {
                // Only the last octet is compared, and a null gateway or DHCP address simply
                // removes that exclusion.
                broadCastIP[3] = b;

                // skip the router IP address, the DHCP server and current adapter
                if (broadCastIP[3] == localAdapter[3] || (localIP?.Length >= 4 && broadCastIP[3] == localIP[3]) || (dhcpServerIP?.Length >= 4 && broadCastIP[3] == dhcpServerIP[3]))
                {
                  continue;
                }
                IPAddress unicastAddress = new IPAddress(broadCastIP);
                lastIpBroadcasted = unicastAddress.ToString();
                if (NetworkInterface?.GetAtomByIP(lastIpBroadcasted) != null)
                {
                  continue;
                }

                int bytesSent = 0;
                IPEndPoint unicastEndPoint = new IPEndPoint(unicastAddress, AtomNetworkSettings.UdpRemotePort);
                if (HostUdpClient != null)
                {
                  if (unicastEndPoint != null)
                  {
                    try
                    {
                      bytesSent = await HostUdpClient.SendAsync(commandPacket, commandPacket.Length, unicastEndPoint);
                    }
                    catch (SocketException ex)
                    {
                      if (!IgnoreSocketException(ex))
                      {
                        throw;
                      }
                    }
                  }
                }
                else
                {
                  returnValue = false;
                }

                if (NetworkInterface?.IsActive != true)
                {
                  try
                  {
                    HostUdpClient?.Dispose();
                  }
                  catch (Exception ex)
                  {
                    string err12 = "NetworkInterface is not active anymore so the dispose error message is normal " + ex.Message;
                    LogManager.WriteAll(err12, ex.StackTrace, LogMessageType.Warning);
                  }
                  _discoverySenderThreadExitEvent?.Set();
                  Trace.WriteLine("DiscoverySenderThread() exited on network adapter with IP " + NetworkInterface?.AdapterIP);
                  return returnValue;
                }
                if (NetworkInterface != null)
                {
                  NetworkInterface.DiscoveryUnicastCommandCount++;
                }
                await Task.Delay(AtomNetworkSettings.UnicastDelayBetweenUdpDiscoveryCommandForUnknownAtomsInMs);
              }
            }
          }
          else
          {
            // Broadcast pass: broadcast is re-enabled because a previous unicast round may have
            // turned it off on the shared client.
            HostUdpClient.EnableBroadcast = true;
            int length = await HostUdpClient.SendAsync(commandPacket, commandPacket.Length, endPoint);
            if (NetworkInterface?.IsActive != true)
            {
              break;
            }
            // Only a send that reports bytes counts as a discovery command for the Atoms, and
            // every Atom in every group gets one added. The broadcast counter below rises on every
            // pass.
            if (length > 0)
            {
              foreach (var atomGroup in NetworkInterface.AtomsGroupsCollection.GetList())
              {
                if (atomGroup == null)
                {
                  continue;
                }
                foreach (var atom in atomGroup.AtomsCollection.GetList())
                {
                  if (atom == null)
                  {
                    continue;
                  }
                  atom.DiscoveryCommandCount++;
                }
              }
            }

            if (NetworkInterface != null)
            {
              NetworkInterface.DiscoveryCommandBroadcastCount++;
            }

            // A zero-length send is logged as a warning and followed by an extra 3 s pause on top
            // of the normal delay below. Successful broadcasts are logged only while
            // AtomSocket.LogPacket is set.
            if (length <= 0)
            {
              string log = "UDP Discovery command number " + NetworkInterface?.DiscoveryCommandBroadcastCount + $" broadcast {length} bytes to network adapter with IP {NetworkInterface?.AdapterIP}";
              string logCommand = "Command sent: " + commandString;
              LogManager.WriteAll(log, logCommand, LogMessageType.Warning);

              // Sleep on error
              await Task.Delay(3000);
            }
            else if (AtomSocket.LogPacket)
            {
              string log = "UDP Discovery command number " + NetworkInterface?.DiscoveryCommandBroadcastCount + " was broadcast to network adapter with IP " + NetworkInterface?.AdapterIP;
              string logCommand = "Command sent: " + commandString;
              LogManager.WriteAll(log, logCommand);
            }
          }

          // Chooses the pause before the next pass. The broadcast delay applies when groups exist
          // and no command is running. Otherwise the unicast delay applies, which also covers
          // broadcasts while no group exists yet.
          if (NetworkInterface?.AtomsGroupsCollection.Count > 0 && NetworkInterface?.IsCommandInProgress != true)
          {
            await Task.Delay(AtomNetworkSettings.BroadcastDelayAfterUdpDiscoveryCommandInMs);
          }
          else
          {
            await Task.Delay(AtomNetworkSettings.UnicastDelayAfterUdpDiscoveryCommandInMs);
          }
        }
        catch (ArgumentNullException e)
        {
          // ArgumentNullException and InvalidOperationException end the loop only when the
          // interface is already inactive. While it is active they are logged, and the next pass
          // starts at once.
          if (NetworkInterface?.IsActive != true)
          {
            string err1 = "NetworkInterface is not active anymore so ArgumentNullException message is normal " + e.Message;
            LogManager.WriteAll(err1, e.StackTrace, LogMessageType.Warning);
            returnValue = false;
          }
          else
          {
            LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
          }
        }
        catch (ObjectDisposedException e)
        {
          // A disposed client always ends the loop, whatever the interface state; only the log
          // level differs.
          if (NetworkInterface?.IsActive != true)
          {
            string err2 = "NetworkInterface is not active anymore so ObjectDisposedException message is normal " + e.Message;
            LogManager.WriteAll(err2, e.StackTrace, LogMessageType.Warning);
          }
          else
          {
            LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Critical);
          }
          returnValue = false;
        }
        catch (InvalidOperationException e)
        {
          if (NetworkInterface?.IsActive != true)
          {
            string err3 = "NetworkInterface is not active anymore so InvalidOperationException message is normal " + e.Message;
            LogManager.WriteAll(err3, e.StackTrace, LogMessageType.Warning);
            returnValue = false;
          }
          else
          {
            LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
          }
        }
        catch (SocketException e)
        {
          // While the interface is active, an ignorable code pauses and continues, and any other
          // code pauses and then ends the loop. IgnoreSocketException has already logged the
          // non-ignorable codes.
          SocketError errCode = e.SocketErrorCode;
          if (NetworkInterface?.IsActive != true)
          {
            string err3 = "NetworkInterface is not active anymore so SocketException message is normal " + e.Message;
            LogManager.WriteAll(err3, " Error Code:" + errCode.ToString() + " " + e.StackTrace, LogMessageType.Warning);
            returnValue = false;
          }
          else if (IgnoreSocketException(e))
          {
            await Task.Delay(AtomNetworkSettings.UnicastDelayAfterUdpDiscoveryCommandInMs);
          }
          else
          {
            returnValue = false;
            await Task.Delay(AtomNetworkSettings.UnicastDelayAfterUdpDiscoveryCommandInMs);
          }
        }
        catch (Exception e)
        {
          // Any other exception is logged and never ends the loop by itself. If the interface has
          // gone inactive, the check at the top of the next pass ends it.
          if (NetworkInterface?.IsActive != true)
          {
            string err4 = "NetworkInterface is not active anymore so Exception message is normal " + e.Message;
            LogManager.WriteAll(err4, e.StackTrace, LogMessageType.Warning);
          }
          else
          {
            LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
          }
        }
      }

      // Disposing the shared client after the loop also ends the receiver, whose pending
      // ReceiveAsync then fails and leads to its exit.
      try
      {
        HostUdpClient?.Dispose();
      }
      catch (Exception e)
      {
        if (NetworkInterface?.IsActive != true)
        {
          string err5 = "NetworkInterface is not active anymore so Dispose message is normal " + e.Message;
          LogManager.WriteAll(err5, e.StackTrace, LogMessageType.Warning);
        }
        else
        {
          LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
        }
      }
      try
      {
        LogManager.WriteAll("Setting _discoverySenderThreadExitEvent for network adapter with IP " + NetworkInterface.AdapterIP, "");
        _discoverySenderThreadExitEvent?.Set();
      }
      catch (Exception e)
      {
        LogManager.WriteAll(e.Message, e.StackTrace, LogMessageType.Error);
      }
      LogManager.WriteAll("DiscoverySenderThread for network adapter with IP " + NetworkInterface.AdapterIP + " exited", "");
      Trace.WriteLine("DiscoverySenderThread() exited on network adapter with IP " + NetworkInterface?.AdapterIP);

      // Runs on macOS only. An unexpected exit while the adapter still counts as connected marks
      // it disconnected and asks the NetworkInterfacesGroup to re-evaluate adapter addresses.
      // ShuttingDownSockets keeps this from running during ShutdownAllSockets.
      if (OSVersions.isOSX() && NetworkInterface.IsConnected == true && this.ShuttingDownSockets == false)
      {
        NetworkInterface.IsConnected = false;
        LogManager.WriteAll($"DiscoverySenderThread for network adapter with IP {NetworkInterface.AdapterIP} exited calling AdapterAddressChanged");

        await NetworkInterface.NetworkInterfacesGroup.AdapterAddressChanged();
      }
      return returnValue;
    }

    /// <summary>
    /// Reads from the shared HostUdpClient and passes each datagram to ParseUdpReceivedPacket.
    /// While the interface is active, socket errors and other exceptions pause 100 ms and continue.
    /// A disposed client or an inactive interface ends the loop. On exit the task disposes the
    /// client, which makes the sender's next send fail with ObjectDisposedException and end its
    /// loop, and then sets its exit event.
    /// </summary>
    private async Task<bool> DiscoveryReceiverThread()
    {
      bool returnValue = true;
      this._discoveryReceiverThreadExitEvent?.Reset();

      // getting listening port
      IPEndPoint localEndPoint = HostUdpClient?.Client?.LocalEndPoint as IPEndPoint;
      // HostIP is the local address the shared client is bound to, and ParseUdpReceivedPacket
      // compares each sender address against it. It stays null if the client or its socket is
      // already gone.
      HostIP = localEndPoint?.Address?.ToString();
      LogManager.WriteAll("Started discovery receiver thread on network adapter with IP " + HostIP);
      Trace.WriteLine("Started discovery receiver thread on network adapter with IP " + HostIP);

      try
      {
        for (; ; )
        {
          try
          {
            // Interface activity is checked both after a datagram arrives and after it is parsed,
            // so a packet arriving after deactivation is dropped unparsed.
            UdpReceiveResult receivedResults = await HostUdpClient?.ReceiveAsync();
            if (NetworkInterface?.IsActive != true)
            {
              break;
            }

            this.ParseUdpReceivedPacket(receivedResults);

            if (NetworkInterface?.IsActive != true)
            {
              break;
            }
          }
          catch (ObjectDisposedException ex)
          {
            // A disposed client always ends the loop. It is logged as a warning when the interface
            // is inactive, as Critical when the last unicast target belongs to an Atom, and not at
            // all otherwise.
            string lastIPastAdapterError = lastIpBroadcasted;
            if (NetworkInterface?.IsActive != true)
            {
              string err5 = "ObjectDisposedException error on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + " but Network Interface is not active anymore so SocketException message is normal: " + ex.Message;
              LogManager.WriteAll(err5, ex.StackTrace, LogMessageType.Warning);
            }
            else
            {
              Atom atomThatReceivedLastIP = NetworkInterface?.GetAtomByIP(lastIPastAdapterError);
              if (atomThatReceivedLastIP != null)
              {
                string err7 = "ObjectDisposed Exception on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + ": " + ex.Message;
                LogManager.WriteAll(err7, ex.StackTrace, LogMessageType.Critical);
              }
            }
            returnValue = false;
            break;
          }
          catch (SocketException ex)
          {
            // While the interface is active, a socket error never ends the loop. It is logged only
            // when lastIpBroadcasted belongs to an Atom, then the task waits 100 ms and receives
            // again.
            string lastIPastAdapterError = lastIpBroadcasted;
            if (NetworkInterface?.IsActive != true)
            {
              string err6 = "Socket Exception on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + " but Network Interface is not active anymore so SocketException message is normal: " + ex.Message;
              LogManager.WriteAll(err6, ex.StackTrace, LogMessageType.Warning);
              returnValue = false;
              break;
            }
            else
            {
              Atom atomThatReceivedLastIP = NetworkInterface?.GetAtomByIP(lastIPastAdapterError);
              if (atomThatReceivedLastIP != null)
              {
                string err7 = "Socket Exception on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + ": " + ex.Message;
                LogManager.WriteAll(err7, ex.StackTrace, LogMessageType.Critical);
              }
            }

            await Task.Delay(100);
          }
          catch (Exception ex)
          {
            // Handled like the socket case, except that an error following a send to an address no
            // Atom owns is still logged, as a warning.
            string lastIPastAdapterError = lastIpBroadcasted;
            if (NetworkInterface?.IsActive != true)
            {
              string err8 = "Exception on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + " but Network Interface is not active anymore so SocketException message is normal: " + ex.Message;
              LogManager.WriteAll(err8, ex.StackTrace, LogMessageType.Warning);
              returnValue = false;
              break;
            }
            Atom atomThatReceivedLastIP = NetworkInterface?.GetAtomByIP(lastIPastAdapterError);
            if (atomThatReceivedLastIP == null)
            {
              string err8 = "Exception on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + " but that IP was not used by an Atom yet and may not be from an Atom, so this error may be normal: " + ex.Message;
              LogManager.WriteAll(err8, ex.StackTrace, LogMessageType.Warning);
            }
            else
            {
              string err7 = "Exception on adapter " + HostIP + " when receiving UDP packet. Last command sent was to " + lastIPastAdapterError + ": " + ex.Message;
              LogManager.WriteAll(err7, ex.StackTrace, LogMessageType.Critical);
            }

            await Task.Delay(100);
          }
        }
      }
      catch (OperationCanceledException canceledEx)
      {
        // Reachable only through exceptions thrown inside the inner catch blocks, since the inner
        // catch of Exception takes everything thrown by the receive and parse calls.
        string lastIPastAdapterError = lastIpBroadcasted;
        string err1 = "OperationCanceledException on adapter " + HostIP + " where last command sent was to " + lastIPastAdapterError + ": " + canceledEx.Message;
        LogManager.WriteAll(err1, canceledEx.StackTrace, LogMessageType.Warning);
        returnValue = false;
      }
      catch (Exception ex)
      {
        string lastIPastAdapterError = lastIpBroadcasted;
        string err2 = "Exception in loop on adapter " + HostIP + " where last command sent was to " + lastIPastAdapterError + ": " + ex.Message;
        LogManager.WriteAll(err2, ex.StackTrace, LogMessageType.Critical);
        returnValue = false;
      }
      // The sender may already have disposed the same client. Both tasks dispose it on exit, and
      // both dispose and the exit event are attempted on every exit path.
      try
      {
        string err9 = "Disposing UDP socket on adapter " + HostIP;
        LogManager.WriteAll(err9, "");
        HostUdpClient?.Dispose();
      }
      catch (Exception ex)
      {
        if (NetworkInterface?.IsActive != true)
        {
          string err3 = "NetworkInterface is not active anymore so Exception when disposing UDP socket on adapter " + HostIP + " is normal: " + ex.Message;
          LogManager.WriteAll(err3, ex.StackTrace, LogMessageType.Warning);
        }
        else
        {
          string err4 = "Exception when disposing UDP socket on adapter " + HostIP + ": " + ex.Message;
          LogManager.WriteAll(err4, ex.StackTrace, LogMessageType.Critical);
        }
      }
      try
      {
        string err5 = "Setting _discoveryReceiverThreadExitEvent for adapter IP " + HostIP;
        LogManager.WriteAll(err5, "");
        _discoveryReceiverThreadExitEvent?.Set();
      }
      catch (Exception ex)
      {
        string err6 = "Exception when setting _discoveryReceiverThreadExitEvent on adapter " + HostIP + ": " + ex.Message;
        LogManager.WriteAll(err6, ex.StackTrace, LogMessageType.Error);
      }
      // An exit while the interface is still active is logged as Critical.
      if (NetworkInterface?.IsActive != true)
      {
        LogManager.WriteAll("Discovery receiver thread exited for adapter IP " + HostIP);
      }
      else
      {
        string err = "Discovery receiver thread exited for adapter IP " + HostIP;
        LogManager.WriteAll(err, "", LogMessageType.Critical);
      }
      Trace.WriteLine("DiscoveryReceiverThread() exited for adapter IP " + HostIP);

      // Follows the same macOS rule as the sender's exit: it runs only when the adapter is still
      // connected and no shutdown is in progress.
      if (OSVersions.isOSX() && NetworkInterface.IsConnected == true && this.ShuttingDownSockets == false)
      {
        NetworkInterface.IsConnected = false;
        LogManager.WriteAll($"DiscoveryReceiverThread for network adapter with IP {NetworkInterface.AdapterIP} exited calling AdapterAddressChanged");

        await NetworkInterface.NetworkInterfacesGroup.AdapterAddressChanged();
      }
      return returnValue;
    }

    /// <summary>
    /// Tears down one adapter's session in dependency order. It closes the UDP socket so both UDP
    /// tasks leave their loops, waits for their exit events, optionally sends the WiFi reset,
    /// cancels and closes the TCP listener, and waits for its task. Then it closes every Atom's TCP
    /// socket and waits for their receivers. Although declared async it contains no await, so it
    /// runs synchronously and blocks the caller in each wait.
    /// </summary>
    public async Task ShutdownAllSockets()
    {
      try
      {
        // AddressChangedの中からShutdowAllSocketsが呼ばれるので、それを防止する。
        this.ShuttingDownSockets = true;

        try
        {
          LogManager.WriteAll("-------------Shutdown All Sockets on " + NetworkInterface?.AdapterIP + "-------------", "");
          string log = "Closing UDP socket on " + NetworkInterface?.AdapterIP;
          LogManager.WriteAll(log, "");
          // Closing the socket underneath HostUdpClient ends the receiver's pending receive and
          // makes the sender's next send fail, which is how both UDP tasks are told to stop.
          this.HostUdpClient?.Client?.Close();
        }
        catch (Exception e)
        {
          string warning = "Exception when closing UDP socket on " + NetworkInterface?.AdapterIP + ": " + e.Message;
          LogManager.WriteAll(warning, e.StackTrace, LogMessageType.Warning);
        }

        try
        {
          if (_discoveryThreadsExitHandle != null)
          {
            string log = "Waiting for UDP receiver and sender tasks to exit on " + NetworkInterface?.AdapterIP;
            LogManager.WriteAll(log, "");
            // On an STA thread, WaitHandle.WaitAll with more than one handle is not supported. The
            // two events are therefore waited on one at a time, for up to 30 s each, stopping at
            // the first timeout. Other threads wait for both together for up to 15 s. Either way a
            // timeout is only logged and shutdown continues.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
              foreach (var waitHandle in _discoveryThreadsExitHandle)
              {
                var waitHandles = new ManualResetEvent[] { waitHandle };
                if (WaitHandle.WaitAny(waitHandles, 30000) == WaitHandle.WaitTimeout)
                {
                  LogManager.WriteAll("Exiting UDP task on " + NetworkInterface?.AdapterIP + " Timed out", "", LogMessageType.Warning);
                  break;
                }
                else
                {
                  LogManager.WriteAll("Exited one UDP task on " + NetworkInterface?.AdapterIP, "");
                }
              }
            }
            else
            {
              var waitHandles = this._discoveryThreadsExitHandle;
              if (WaitHandle.WaitAll(waitHandles, 15000))
              {
                LogManager.WriteAll("Exited all UDP tasks on " + NetworkInterface?.AdapterIP, "");
              }
              else
              {
                LogManager.WriteAll("Exiting UDP tasks on " + NetworkInterface?.AdapterIP + " Timed out", "", LogMessageType.Warning);
              }
            }
          }
          // The events are closed and cleared even after a timeout, so a task that exits later
          // finds the fields null and its null-conditional Set does nothing.
          _discoverySenderThreadExitEvent?.Close();
          _discoverySenderThreadExitEvent = null;
          _discoveryReceiverThreadExitEvent?.Close();
          _discoveryReceiverThreadExitEvent = null;
        }
        catch (Exception e)
        {
          string err1 = "Exception when waiting for UDP tasks to exit on " + NetworkInterface?.AdapterIP + ": " + e.Message;
          LogManager.WriteAll(err1, e.StackTrace, LogMessageType.Error);
        }

        if (this.AtomNetworkSettings.ResetAtomsWifiModuleOnExit)
        {
          try
          {
            string log = "Resetting Atom Wifi module on adapter " + NetworkInterface?.AdapterIP;
            LogManager.WriteAll(log, "");

            // The reset is started without awaiting, so it runs alongside the rest of the
            // shutdown. Its own errors are logged inside ResetAtomWifi.
            _ = ResetAtomWifi();
          }
          catch (Exception e)
          {
            string warning = "Exception when resetting Atom Wifi module on adapter " + NetworkInterface?.AdapterIP + ": " + e.Message;
            LogManager.WriteAll(warning, e.StackTrace, LogMessageType.Warning);
          }
        }


        try
        {
          string log = "Canceling Listener on adapter " + NetworkInterface?.AdapterIP;
          LogManager.WriteAll(log, "");
          // Cancellation comes first and the socket close second. The task checks the token only
          // after Accept returns, and closing the socket is what makes a blocked Accept return.
          CancelListener();
        }
        catch (Exception e)
        {
          string warning = "Exception when canceling Listener on adapter " + NetworkInterface?.AdapterIP + ": " + e.Message;
          LogManager.WriteAll(warning, e.StackTrace, LogMessageType.Warning);
        }

        CloseListenerSocket("ShutdownAllSockets");

        string log10 = "Calling WaitForTCPListenerTaskToExitIfNeeded on adapter " + NetworkInterface?.AdapterIP;
        LogManager.WriteAll(log10, "");
        // Waits up to the default 10 s for the listener task's exit event. A timeout is logged and
        // shutdown continues.
        WaitForTCPListenerTaskToExitIfNeeded();
        string log11 = "Finished executing WaitForTCPListenerTaskToExitIfNeeded on adapter " + NetworkInterface?.AdapterIP;
        LogManager.WriteAll(log11, "");

        try
        {
          log11 = "Closing _tcpListenerTaskExitEvent on adapter " + NetworkInterface?.AdapterIP;
          LogManager.WriteAll(log11, "");
          _tcpListenerTaskExitEvent?.Close();
        }
        catch (Exception e)
        {
          string warning = "Exception when closing _tcpListenerTaskExitEvent on adapter " + NetworkInterface?.AdapterIP + ": " + e.Message;
          LogManager.WriteAll(warning, e.StackTrace, LogMessageType.Warning);
        }
        // Cleared after closing, so later waits see null. WaitForTCPListenerTaskToExitIfNeeded
        // then returns at once with the aborted-wait message until DiscoverByEthernet creates a
        // new event.
        _tcpListenerTaskExitEvent = null;
        // The per-Atom TCP sockets are closed only after the listener has been stopped and waited
        // for. After that, the Atoms' receiver tasks are waited on.
        NetworkInterface.CloseAllAtomsTCPSocket();

        NetworkInterface.WaitForAllClientTCPReceiverTasksToExitIfNeeded();
      }
      catch (Exception e)
      {
        string error = "Exception when shutting down all sockets on " + NetworkInterface?.AdapterIP + ": " + e.Message;
        LogManager.WriteAll(error, e.StackTrace, LogMessageType.Error);

      }

      // Runs after the outer catch, so a failed step still clears the shutdown flag and marks the
      // adapter disconnected.
      this.ShuttingDownSockets = false;

      this.NetworkInterface.IsConnected = false;
    }

    /// <summary>
    /// Closes the listener socket once, whether called from ShutdownAllSockets, from StartListener
    /// failure paths or from the listener task's own exit. The lock makes the check and the flag
    /// update one step, so only the first caller closes the socket; later callers find the flag set
    /// and only log. functionName only labels the log messages.
    /// </summary>
    public void CloseListenerSocket(string functionName = "")
    {
      string displayMessage = "";
      string error = "";
      string errorStackTrace = "";

      lock (_listenerSocketClosingLock)
      {
        if (this.Listener == null || this._listenerSocketClosed == true)
        {
          _listenerSocketClosed = true;
          this.Listener = null;
          LogManager.WriteAll(functionName + ": " + "Listener Socket already closed, so not " + "Shutting down listener socket on " + NetworkInterface?.AdapterIP, "");
          return;
        }
        // The flag is set before Close, so the next caller to enter the lock sees the socket as
        // closed even if Close throws. Listener is cleared in either case.
        this._listenerSocketClosed = true;

        try
        {
          displayMessage = functionName + ": " + "Closing Listener Socket on " + NetworkInterface?.AdapterIP;
          LogManager.WriteAll(displayMessage, "");
          Listener?.Close();
        }
        catch (Exception ex)
        {
          error = functionName + ": " + "Exception when closing Listener Socket on " + NetworkInterface?.AdapterIP + " " + ex.Message;
          errorStackTrace = ex.StackTrace;
          LogManager.WriteAll(error, ex.StackTrace, LogMessageType.Warning);
        }
        this.Listener = null;
      }

      // The outcome is logged again after the lock is released, as Information. When Close threw,
      // the error is also logged again as a warning.
      LogManager.WriteAll(displayMessage, "", LogMessageType.Information);
      if (error != "")
      {
        LogManager.WriteAll(error, errorStackTrace, LogMessageType.Warning);
      }
    }

    /// <summary>
    /// If Listener task is still in progress on this network adapter then wait for it to exit before starting a new one
    /// </summary>
    public void WaitForTCPListenerTaskToExitIfNeeded(int waitTimeoutInMs = 10 * 1000)
    {
      try
      {
        // Proceeds only when the event is signalled within waitTimeoutInMs. A null event makes the
        // condition false, so the method logs the aborted-wait message without waiting. After a
        // successful wait nothing is logged when Listener is already null.
        if (_tcpListenerTaskExitEvent?.WaitOne(waitTimeoutInMs) == true)
        {
          if (Listener == null)
          {
            return;
          }
          var log = "Finished waiting for TCP Listener task to exit on network adapter with IP " + NetworkInterface?.AdapterIP;
          LogManager.WriteAll(log, "");
        }
        else
        {
          var log = string.Format("Aborted waiting after {0} ms for TCP Listener task to exit on network adapter with IP {1}", waitTimeoutInMs, NetworkInterface?.AdapterIP);
          LogManager.WriteAll(log, "");
        }
      }
      catch (Exception e)
      {
        var log = "Exception when waiting for TCP Listener task to exit on adapter " + NetworkInterface?.AdapterIP + ": " + e.Message;
        LogManager.WriteAll(log, e.StackTrace, LogMessageType.Error);
      }
    }

    #region Socket
    /// <summary>
    /// Starts a listener task that blocks in Accept on a dedicated thread and turns each incoming
    /// TCP connection into an Atom's client socket. Returns false when the interface is inactive or
    /// socket creation, bind or listen fails, closing any socket already created; true only means
    /// the task was started. Each accepted connection is matched to an Atom by MAC address, then by
    /// IP, and may create a new Atom.
    /// </summary>
    public bool StartListener(IPAddress pcAddress = null)
    {
      Trace.WriteLine("StartListener() started");

      /* if a Listener is still currently running, then wait for it to stop to avoid using several listeners and not the right
      * one when processing Accept below
      */
      WaitForTCPListenerTaskToExitIfNeeded();

      if (NetworkInterface?.IsActive != true)
      {
        Trace.WriteLine("StartListener() exited");
        return false;
      }

      // A fresh token source replaces the previous one. The listener task reads this field on
      // every pass, so it checks whichever source was created last. The static CancelListenerToken
      // is pointed at it too.
      _listenerCancelTokenSource = new CancellationTokenSource();
      CancelListenerToken = _listenerCancelTokenSource;

      IPEndPoint localEndPoint = null;
      if (pcAddress == null)
      {
        // A null pcAddress listens on all local addresses, IPAddress.Any, at TcpLocalPort.
        pcAddress = IPAddress.Any;
      }
      string errorMessage = null;
      string stackTrace = null;
      localEndPoint = EndPointExtension.CreateIPEndPoint(pcAddress, AtomNetworkSettings.TcpLocalPort, out errorMessage, out stackTrace);
      if (localEndPoint == null)
      {
        string error = "Error when calling CreateIPEndPoint in Listener " + errorMessage;
        LogManager.WriteAll(error, stackTrace, LogMessageType.Critical);
        Trace.WriteLine("StartListener() exited");
        return false;
      }

      string listenerIP = localEndPoint?.Address?.ToString();

      string displayInfo = string.Format("Starting Listener on network adapter with IP {0} Port {1}", listenerIP, AtomNetworkSettings?.TcpLocalPort);
      Trace.WriteLine(string.Format("Starting Listener on network adapter with IP {0} Port {1}", listenerIP, AtomNetworkSettings?.TcpLocalPort));
      LogManager.WriteAll(displayInfo, "");

      Listener = SocketExtension.Create(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, out errorMessage, out stackTrace);
      if (Listener == null)
      {
        string error = "Error when creating listener socket on network adapter with IP " + listenerIP + " " + errorMessage;
        LogManager.WriteAll(error, stackTrace, LogMessageType.Critical);
        Trace.WriteLine("StartListener() exited on network adapter with IP " + listenerIP);
        return false;
      }

      this._listenerSocketClosed = false;
      // Failures to set the receive or send timeout are only warnings, and the listener continues
      // without them. Bind and Listen failures are fatal and close the socket.
      if (SocketExtension.SetReceiveTimeOut(Listener, 0, out errorMessage, out stackTrace) == false)
      {
        string error = "Error when setting listener socket receive timeout on network adapter with IP " + listenerIP + " " + errorMessage;
        LogManager.WriteAll(error, stackTrace, LogMessageType.Warning);
      }
      if (SocketExtension.SetSendTimeOut(Listener, AtomNetworkSettings.TcpPacketSendTimeoutInMs, out errorMessage, out stackTrace) == false)
      {
        string error = "Error when setting listener socket send timeout on network adapter with IP " + listenerIP + " " + errorMessage;
        LogManager.WriteAll(error, stackTrace, LogMessageType.Warning);
      }
      if (SocketExtension.Bind(Listener, localEndPoint, out errorMessage, out stackTrace) == false)
      {
        string error = "Error when binding listener socket to local IP and port on network adapter with IP " + listenerIP + " " + errorMessage;
        LogManager.WriteAll(error, stackTrace, LogMessageType.Critical);

        CloseListenerSocket("StartListener");
        Trace.WriteLine("StartListener() exited on network adapter with IP " + listenerIP);
        return false;
      }
      if (SocketExtension.Listen(Listener, AtomNetworkSettings.TcpConnectionQueueLength, out errorMessage, out stackTrace) == false)
      {
        string error = "Error when listener socket is listening on network adapter with IP " + listenerIP + " " + errorMessage;
        LogManager.WriteAll(error, stackTrace, LogMessageType.Critical);
        CloseListenerSocket("StartListener");
        Trace.WriteLine("StartListener() exited on network adapter with IP " + listenerIP);
        return false;
      }

      displayInfo = string.Format("Listener created on network adapter with IP {0} Port {1}", listenerIP, AtomNetworkSettings?.TcpLocalPort);
      LogManager.WriteAll(displayInfo, "");

      try
      {
        // LongRunning asks the scheduler for a dedicated thread, which suits a loop that spends
        // its life blocked in Accept rather than tying up a pool thread.
        TaskFactory factory = new TaskFactory(TaskCreationOptions.LongRunning, TaskContinuationOptions.None);
        if (factory == null)
        {
          string error = "Could not create the listener Task object on network adapter with IP " + listenerIP;
          LogManager.WriteAll(error, "", LogMessageType.Critical);
          CloseListenerSocket("StartListener");
          Trace.WriteLine("StartListener() exited on network adapter with IP " + listenerIP);
          return false;
        }

        // Passing the token means a cancellation requested before the task is scheduled keeps the
        // body from running at all.
        Task task1 = factory.StartNew(() =>
        {
          // The exit event is reset inside the task body, so it stays signalled until the task
          // actually runs.
          _tcpListenerTaskExitEvent?.Reset();

          displayInfo = "Listener Task started on network adapter with IP " + listenerIP + " and waiting for Atom to connect (Accept)";
          LogManager.WriteAll(displayInfo, "");
          Trace.WriteLine(displayInfo);

          while (true)
          {
            // Endless loop until break
            if (NetworkInterface?.IsActive != true)
            {
              break;
            }

            // Check for cancellation by the user
            if (_listenerCancelTokenSource?.Token.IsCancellationRequested == true)
            {
              displayInfo = "Cancellation requested on Listener for network adapter with IP " + listenerIP;
              LogManager.WriteAll(displayInfo, "");
              break;
            }

            string error;
            Socket clientSocket = null;
            clientSocket = Listener?.Accept(out errorMessage, out stackTrace);

            // A null socket is treated as a failed Accept. It ends the task when the interface is
            // inactive; otherwise it is logged as an error and retried after 1 s. After
            // ShutdownAllSockets has cancelled and closed the listener, the retry reaches the
            // cancellation check at the top of the loop, and the loop ends there.
            if (clientSocket == null)
            {
              if (NetworkInterface?.IsActive != true)
              {
                error = "Listener did not accept an incoming TCP connection on network adapter with IP  " + listenerIP + " because network interface is not active: " + errorMessage;
                LogManager.WriteAll(error, stackTrace, LogMessageType.Warning);
                break;
              }
              else
              {
                error = "Listener did not accept an incoming TCP connection on network adapter with IP " + listenerIP + ": " + errorMessage;
                LogManager.WriteAll(error, stackTrace, LogMessageType.Error);
                Task.Delay(1000).Wait();
                // Don't death spiral
                continue;
              }
            }

            IPAddress atomIPAddress = (clientSocket?.RemoteEndPoint as IPEndPoint)?.Address;
            string atomIP = atomIPAddress?.ToString();

            displayInfo = "Listener accepted a TCP connection from IP " + atomIP + " on network adapter with IP " + listenerIP;
            LogManager.WriteAll(displayInfo, "");

            // A connection accepted after the interface went inactive is shut down and closed
            // rather than given to an Atom, and the loop ends.
            if (NetworkInterface?.IsActive != true)
            {
              try
              {
                displayInfo = "Aborting and shutting down socket for this accepted new TCP connection from IP " + atomIP + " on network adapter with IP " + listenerIP + " because network interface is not active";
                LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                clientSocket?.Shutdown(SocketShutdown.Both);
              }
              catch (Exception e)
              {
                error = "Exception error when shutting down this accepted new TCP connection from IP " + atomIP + " on network adapter with IP " + listenerIP + ":  " + e.Message;
                LogManager.WriteAll(error, e.StackTrace, LogMessageType.Warning);
              }
              try
              {
                displayInfo = "Aborting and closing socket for this accepted new connection from IP " + atomIP + " on network adapter with IP " + listenerIP + " because network interface is not active";
                LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                clientSocket?.Close();
              }
              catch (Exception e)
              {
                error = "Exception error when closing this accepted new connection from IP " + atomIP + " on network adapter with IP " + listenerIP + ": " + e.Message;
                LogManager.WriteAll(error, e.StackTrace, LogMessageType.Warning);
              }
              break;
            }

            // A socket reported as not connected only draws a warning and processing continues.
            // The Atom's IsConnected is later copied from this same flag.
            if (clientSocket?.Connected != true)
            {
              error = "A new socket was created on network adapter with IP " + listenerIP + " for atom " + atomIP + " from Accept but the socket connection flag shows not connected";
              LogManager.WriteAll(error, "", LogMessageType.Warning);
            }


            // Each timeout is set in its own try, so a failure of one does not skip the other;
            // both only warn.
            try
            {
              displayInfo = "Setting send timeout for this new socket connection from " + atomIP + " on network adapter with IP " + listenerIP;
              LogManager.WriteAll(displayInfo, "");
              if (clientSocket?.SetSendTimeOut(AtomNetworkSettings.TcpPacketSendTimeoutInMs, out errorMessage, out stackTrace) != true)
              {
                error = "Error when setting send timeout for this new socket connection from " + atomIP + " on network adapter with IP " + listenerIP + " " + errorMessage;
                LogManager.WriteAll(error, stackTrace, LogMessageType.Warning);
              }

            }
            catch (Exception e)
            {
              error = "Exception error for this new socket connection from " + atomIP + " on network adapter with IP " + listenerIP + " " + e.Message;
              LogManager.WriteAll(error, e.StackTrace, LogMessageType.Warning);
            }

            try
            {
              displayInfo = "Setting listener socket receive timeout for this new socket connection from " + atomIP + " on network adapter with IP " + listenerIP;
              LogManager.WriteAll(displayInfo, "");
              if (clientSocket?.SetReceiveTimeOut(AtomNetworkSettings.TcpPacketReceiveTimeoutInMs, out errorMessage, out stackTrace) != true)
              {
                error = "Error when setting listener socket receive timeout for this new socket connection from " + atomIP + " on network adapter with IP " + listenerIP + " " + errorMessage;
                LogManager.WriteAll(error, stackTrace, LogMessageType.Warning);
              }

            }
            catch (Exception e)
            {
              error = "Exception error for this new socket connection from " + atomIP + " on network adapter with IP " + listenerIP + " " + e.Message;
              LogManager.WriteAll(error, e.StackTrace, LogMessageType.Warning);
            }

            // Atom matching and creation run in the delegate passed to Helpers.Invoker.Invoke,
            // with the same grouping rule as ParseDiscoveryResponsePacket.
            Helpers.Invoker.Invoke(() =>
            {
              displayInfo = "Getting MAC Address for new TCP connection IP " + atomIP + " on network adapter with IP " + listenerIP;
              LogManager.WriteAll(displayInfo, "");
              string atomMACAddressString = MacAddresses.GetMacAddressString(atomIPAddress);
              Atom atom = null;
              // IsValidMacAddress takes the string by ref and may rewrite it; the possibly
              // rewritten value is what gets logged and stored on the Atom. Only a valid MAC is
              // used for lookup; otherwise matching falls back to IP.
              if (MacAddresses.IsValidMacAddress(ref atomMACAddressString))
              {
                displayInfo = "MAC Address for new TCP connection IP " + atomIP + " is " + atomMACAddressString + " on network adapter with IP " + listenerIP + ". Checking if an Atom with that MAC Address already exist";
                LogManager.WriteAll(displayInfo, "");
                atom = NetworkInterface.GetAtomByMacAddress(atomMACAddressString);
              }
              else
              {
                displayInfo = "MAC Address for new TCP connection IP " + atomIP + " is " + atomMACAddressString + " and is an invalid MAC Address on network adapter with IP " + listenerIP;
                LogManager.WriteAll(displayInfo, "", LogMessageType.Error);
              }

              if (atom == null)
              {
                displayInfo = "No Atom currently exists with MAC address " + atomMACAddressString + " on network adapter with IP " + listenerIP + ". Checking if an Atom with the new TCP connection IP " + atomIP + " already exist";
                LogManager.WriteAll(displayInfo, "");
                atom = NetworkInterface.GetAtomByIP(atomIP);
                if (atom == null)
                {
                  displayInfo = "No Atom currently exists with the new TCP connection IP " + atomIP + " or MAC address " + atomMACAddressString + " on network adapter with IP " + listenerIP;
                  LogManager.WriteAll(displayInfo, "");

                  displayInfo = "Discovered a new Atom from a TCP connection with IP " + atomIP + " and MAC address " + atomMACAddressString + " on network adapter with IP " + listenerIP;
                  LogManager.WriteAll(displayInfo, "", LogMessageType.Information);

                  // With serial numbers required, an unknown device is not turned into an Atom
                  // here. Its IP is recorded for unicast discovery and its socket closed. atom
                  // stays null, so nothing below runs for it.
                  if (AtomsDiscoveryService.AllowNullAtomSerialNumber == false)
                  {
                    // Seven characters is the shortest dotted IPv4 text, as in 0.0.0.0. Entries
                    // are compared by string form, so one address is added at most once through
                    // this path.
                    if (atomIP != null && atomIP.Length >= 7)
                    {
                      IPAddress ip = AtomWithNoSerialNumberList.FirstElement((address) => address.ToString() == atomIP);
                      if (ip == null)
                      {
                        AtomWithNoSerialNumberList.Add(atomIPAddress);
                      }
                    }
                    clientSocket.Close();
                  }
                  else
                  {
                    AtomsGroup currentAtomsGroup = null;
                    // Groups fill in order: the last group receives the new Atom while it holds
                    // fewer than MaxAtomsPerGroup. Otherwise, or when no group exists, a new group
                    // is added. With a limit of 8 and a last group holding 8, the ninth Atom
                    // starts a second group.
                    int size = NetworkInterface.AtomsGroupsCollection.Count;
                    if (size <= 0)
                    {
                      currentAtomsGroup = new AtomsGroup(NetworkInterface);
                      NetworkInterface.AddAtomsGroup(currentAtomsGroup);
                    }
                    else
                    {
                      AtomsGroup currentGroup = NetworkInterface.AtomsGroupsCollection[size - 1];
                      if (currentGroup != null && currentGroup.AtomsCollection.Count < NetworkInterface.AtomNetworkSettings.MaxAtomsPerGroup)
                      {
                        currentAtomsGroup = currentGroup;
                      }
                      else
                      {
                        currentAtomsGroup = new AtomsGroup(NetworkInterface);
                        NetworkInterface.AddAtomsGroup(currentAtomsGroup);
                      }
                    }
                    atom = new Atom(currentAtomsGroup);
                    if (atom != null)
                    {
                      currentAtomsGroup.AddAtom(atom);
                      displayInfo = string.Format("Added Atom with IP {0} and MAC Address {1} to Atom Group {2} on network adapter with IP {3}", atomIP, atomMACAddressString, currentAtomsGroup.Index + 1, listenerIP);
                      LogManager.WriteAll(displayInfo, "");
                    }
                  }
                }
                else
                {
                  // Found by IP but not by MAC: the existing Atom is still used, and the
                  // connection goes through the handover below.
                  displayInfo = "This new TCP connection has an Invalid Mac Address or Mac Address " + atomMACAddressString + " not used by any Atom but that IP " + atomIP + " was already used by Atom with serial number " + atom?.SerialNumber + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP;
                  LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                }
              }
              else
              {
                // Current atom connected already, check to see if this is a redundant discovery
                if (atom.IsConnected)
                {
                  if (atom.SerialNumber == null || atom.SerialNumber.Length < 1)
                  {
                    displayInfo = "TCP connection from IP " + atomIP + " and MAC Address " + atomMACAddressString + " is from an existing connected Atom with no Serial Number retrieved yet but with IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP;
                    LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                  }
                  else
                  {
                    displayInfo = "TCP connection from IP " + atomIP + " and MAC Address " + atomMACAddressString + " is from an existing connected Atom with Serial Number " + atom?.SerialNumber + ", IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP;
                    LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                  }
                }
                else
                {
                  if (atom.SerialNumber == null || atom.SerialNumber.Length < 1)
                  {
                    displayInfo = "TCP connection from IP " + atomIP + " and MAC Address " + atomMACAddressString + " is from an existing Atom not connected and no Serial Number retrieved yet but with IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP;
                    LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                  }
                  else
                  {
                    displayInfo = "TCP connection from IP " + atomIP + " and MAC Address " + atomMACAddressString + " is from an existing discovered Atom not connected with Serial Number " + atom?.SerialNumber + ", IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP + " ";
                    LogManager.WriteAll(displayInfo, "");
                  }
                }
              }
              // Handover for a matched or new Atom. The MAC is updated when non-empty, and an
              // older client socket on the Atom is closed unless it is this same socket. A
              // receiver is created only for a socket the Atom did not already hold.
              if (atom != null)
              {
                bool shouldCreateAtomThreads = true;

                if (atomMACAddressString != "")
                {
                  atom.MacAddress = atomMACAddressString;
                }
                if (atom.AtomSocket?.ClientTCPSocket != null)
                {
                  if (atom.AtomSocket?.ClientTCPSocket == clientSocket)
                  {
                    displayInfo = "TCP connection from IP " + atomIP + " is from same socket as Atom with Serial Number " + atom?.SerialNumber + " IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP;
                    LogManager.WriteAll(displayInfo, "", LogMessageType.Warning);
                    shouldCreateAtomThreads = false;
                  }
                  else
                  {
                    try
                    {
                      displayInfo = "Closing any existing TCP socket that exist on Atom with Serial Number " + atom?.SerialNumber + " IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP;
                      LogManager.WriteAll(displayInfo, "");
                      atom.AtomSocket?.CloseSocket("Listener task");
                    }
                    catch (Exception ex)
                    {
                      LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);
                    }
                  }
                }
                else
                {
                  displayInfo = "Atom with Serial Number " + atom?.SerialNumber + " IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " on network adapter with IP " + listenerIP + " has no client TCP socket before";
                  LogManager.WriteAll(displayInfo, "");
                }

                // IP and IsConnected are taken from the new connection. AtomConnected is static
                // and is raised with a null sender, only when the socket reports connected.
                atom.IP = atomIP;
                atom.IsConnected = clientSocket.Connected;
                if (atom.IsConnected == true)
                {
                  // イベントを発行する。
                  AtomConnected?.Invoke(null, atom);
                }

                // create post socket
                if (shouldCreateAtomThreads)
                {
                  // Once a TCP receiver is about to be created for this IP, the address leaves the
                  // unserialized list, so the sender stops probing it.
                  if (AtomsDiscoveryService.AllowNullAtomSerialNumber == false && atomIP != null && atomIP.Length >= 7)
                  {
                    IPAddress ip = AtomWithNoSerialNumberList.FirstElement((address) => address.ToString() == atomIP);
                    if (ip != null)
                    {
                      AtomWithNoSerialNumberList.Remove(ip);
                    }
                  }
                  displayInfo = string.Format(
                      "Creating TCP client receiver for Atom {0} with IP {1}:{2} and MAC address {3} which is now connected to network adapter with IP {4}:{5}",
                      atom?.SerialNumber,
                      atom?.IP,
                      ((IPEndPoint)clientSocket.RemoteEndPoint).Port,
                      atom?.MacAddress,
                      ((IPEndPoint)clientSocket.LocalEndPoint).Address,
                      ((IPEndPoint)clientSocket.LocalEndPoint).Port);
                  LogManager.WriteAll(displayInfo, "");

                  // Ownership of clientSocket passes to the Atom's AtomSocket here; the listener
                  // keeps no reference to it.
                  atom.AtomSocket.CreateTcpClientReceiver(clientSocket);
                }
              }
            }, true);
          }
          // Reached only through a break. The task closes its own listener socket, which does
          // nothing if shutdown already closed it, then signals its exit event and marks the
          // adapter disconnected.
          CloseListenerSocket("Listener task");

          displayInfo = "Listener task on network adapter with IP " + listenerIP + " is exiting";
          LogManager.WriteAll(displayInfo, "");

          _tcpListenerTaskExitEvent?.Set();
          Trace.WriteLine("StartListener() exited on network adapter with IP " + listenerIP);
          NetworkInterface.IsConnected = false;
        }, _listenerCancelTokenSource.Token);
      }
      catch (Exception ex)
      {
        string error = "Could not start the listener Task for adapter " + listenerIP + " " + ex.Message;
        LogManager.WriteAll(error, ex.StackTrace, LogMessageType.Critical);
        CloseListenerSocket("StartListener");
        Trace.WriteLine("StartListener() exited on network adapter with IP " + listenerIP);
        return false;
      }
      return true;
    }

    #endregion

    #region Parse Packet
    /// <summary>
    /// Classifies each datagram by source and content. A packet from HostIP is only logged as hex,
    /// and one containing the simulator marker is logged and ignored. One containing Atom A is
    /// parsed as a discovery response, and anything else is logged as coming from an unknown
    /// device. Always returns true; the result of ParseDiscoveryResponsePacket is not used.
    /// </summary>
    protected bool ParseUdpReceivedPacket(UdpReceiveResult receivedResults)
    {
      byte[] atomPacket = receivedResults.Buffer;
      string atomPacketString = atomPacket.BytesToString();
      IPAddress atomIPAddress = receivedResults.RemoteEndPoint.Address;
      string atomIPString = atomIPAddress.ToString();
      string log;

      // Checked first, so a packet from the adapter's own address is never parsed, even if it
      // carries the Atom marker.
      if (HostIP == atomIPString)   // Remote adapter IP address is same as the one which we are attached to, ignore it
      {
        log = "Received UDP packet from PC with IP " + atomIPString;
        atomPacketString = atomPacket.BytesToHexString('-');
        LogManager.WriteAll(log, atomPacketString, LogMessageType.Information, LogMessageEncoding.BytesToHexString);
      }
      else if (atomPacketString.Contains("Atom Simulator Discovered"))  // Ignore the Atom Simulator
      {
        log = "Received UDP Packet from Atom Simulator " + atomIPString;
        atomPacketString = atomPacket.BytesToHexString();
        LogManager.WriteAll(log, atomPacketString);
      }
      else if (atomPacketString.Contains("Atom A"))
      {
        if (AtomSocket.LogPacket == true)
        {
          log = "Received UDP Packet from Atom " + atomIPString;
          atomPacketString = atomPacket.BytesToHexString('-');
          LogManager.WriteAll(log, atomPacketString, LogMessageType.Information, LogMessageEncoding.BytesToHexString);
        }
        // Process the incoming packet which contains the response to our discovery command
        ParseDiscoveryResponsePacket(atomPacket, atomIPAddress);
      }
      else
      {
        // Unexpected packet received
        log = "Received UDP Packet from Unknown Device " + atomIPString;
        atomPacketString = atomPacket.BytesToHexString();
        LogManager.WriteAll(log, atomPacketString, LogMessageType.Warning);
      }
      return true;
    }

    /// <summary>
    /// Turns one discovery reply into Atom state. Replies shorter than 133 bytes are rejected with
    /// a warning, and the fields are decoded before the activity check. The Atom is found by serial
    /// number and IP, then by MAC address, or created and placed in a group. Its fields are then
    /// overwritten from the packet, and a new Atom joins its group only after they are filled.
    /// Returns true once the delegate is handed to Invoker, even if the delegate then finds the
    /// interface inactive.
    /// </summary>
    protected bool ParseDiscoveryResponsePacket(byte[] atomPacket, IPAddress atomIPAddress)
    {

      Atom atom = null;
      string atomIP = atomIPAddress.ToString();


      if (atomPacket.Length < 133)
      {
        string log = string.Format("UDP Discovery Response Packet length from Atom with IP {0} has a length of {1} < {2}", atomIP, atomPacket.Length, 133);
        LogManager.WriteAll(log, "", LogMessageType.Warning);
        return false;
      }

      string commandVersion = atomPacket.ParseCommandVersionInDiscoveryPacket();
      string serialNumber = atomPacket.ParseSerialNumberInDiscoveryPacket();
      float batteryVoltageInVolt = atomPacket.ParseBatteryVoltageInDiscoveryPacket();
      float batteryCurrentInAmps = atomPacket.ParseBatteryCurrentInDiscoveryPacket();
      float batteryChargeInPercent = atomPacket.ParseBatteryChargeInDiscoveryPacket();
      string mCFirmwareVersion = atomPacket.ParseMCFirmwareVersionInDiscoveryPacket();
      string tCFirmwareVersion = atomPacket.ParseTCFirmwareVersionInDiscoveryPacket();
      string sGFirmwareVersion = atomPacket.ParseSGFirmwareVersionInDiscoveryPacket();
      float sampleRateinMS = atomPacket.ParseSampleRateInDiscoveryPacket();
      int preampGainInDB = atomPacket.ParsePreampGainInDiscoveryPacket();

      if (NetworkInterface?.IsActive != true)
      {
        return false;
      }

      Helpers.Invoker.Invoke(() =>
      {
        // Checked again inside the delegate because the interface can become inactive between
        // parsing and the delegate's run.
        if (NetworkInterface?.IsActive != true)
        {
          return;
        }

        // GetAtom receives the serial number and IP, with null as its third argument. The MAC
        // address is looked up only when that finds nothing.
        atom = NetworkInterface.GetAtom(serialNumber, atomIP, null);

        string log;
        bool shouldCreateAtomsGroup = false;
        AtomsGroup currentAtomsGroup = null;
        string atomMacAddressString = "";

        if (atom == null)
        {
          log = string.Format("No Atom currently exist with Serial Number {0} and IP {1}. Retrieving MAC Address for IP {1} ", serialNumber, atomIP);
          LogManager.WriteAll(log, "", LogMessageType.Information);

          atomMacAddressString = MacAddresses.GetMacAddressString(atomIPAddress);

          if (MacAddresses.IsValidMacAddress(ref atomMacAddressString))
          {
            log = "MAC Address for IP " + atomIP + " is " + atomMacAddressString + ". Checking if an Atom with that MAC Address already exist";
            LogManager.WriteAll(log, "", LogMessageType.Information);
            atom = NetworkInterface.GetAtomByMacAddress(atomMacAddressString);
          }
          if (atom == null)
          {
            // try to create a new atom
            log = "No Atom currently exist with MAC address " + atomMacAddressString + ". Creating Atom with IP " + atomIP;
            LogManager.WriteAll(log, "", LogMessageType.Information);
            // Uses the same fill-the-last-group rule as the listener: a new group is created only
            // when none exists or the last one has reached MaxAtomsPerGroup.
            int size = NetworkInterface.AtomsGroupsCollection.Count;
            if (size <= 0)
            {
              currentAtomsGroup = new AtomsGroup(NetworkInterface);
              NetworkInterface.AddAtomsGroup(currentAtomsGroup);
            }
            else
            {
              AtomsGroup currentGroup = NetworkInterface.AtomsGroupsCollection[size - 1];
              if (currentGroup != null && currentGroup.AtomsCollection.Count < NetworkInterface.AtomNetworkSettings.MaxAtomsPerGroup)
              {
                currentAtomsGroup = currentGroup;
              }
              else
              {
                currentAtomsGroup = new AtomsGroup(NetworkInterface);
                NetworkInterface.AddAtomsGroup(currentAtomsGroup);
              }
            }
            // The new Atom is not added to currentAtomsGroup yet; shouldCreateAtomsGroup defers
            // AddAtom until its fields below are set.
            atom = new Atom(currentAtomsGroup);
            shouldCreateAtomsGroup = true;
            if (MacAddresses.IsValidMacAddress(ref atomMacAddressString))
            {
              log = string.Format("Discovered a new Atom with Serial Number {0}, IP {1} and MAC Address {2} on network adapter with IP {3}", serialNumber, atomIP, atomMacAddressString, NetworkInterface.AdapterIP);
            }
            else
            {
              log = string.Format("Discovered a new Atom with Serial Number {0} and IP {1} on network adapter with IP {2}", serialNumber, atomIP, NetworkInterface.AdapterIP);
            }


            LogManager.WriteAll(log, "", LogMessageType.Information);
          }
          else
          {
            // Found by MAC under a different serial number or IP: that Atom is reused, and its
            // serial number and IP are overwritten below.
            log = "Atom with Serial Number " + atom?.SerialNumber + ", IP " + atom?.IP + " and MAC Address " + atom?.MacAddress + " is using that MAC Address " + atomMacAddressString + " with IP " + atomIP;
            LogManager.WriteAll(log, "", LogMessageType.Warning);
          }
        }
        if (atom != null)
        {
          // atomMacAddressString stays empty when the Atom was found by serial number or IP, so an
          // existing MAC is kept in that case.
          if (atomMacAddressString != "")
          {
            atom.MacAddress = atomMacAddressString;
          }

          // An Atom whose DiscoveryCommandCount is still 0 gets its counters restarted at one
          // command and zero responses. After the increment below it shows 1 response for 1
          // command rather than more responses than commands.
          if (atom.DiscoveryCommandCount == 0)
          {
            atom.DiscoveryCommandCount = 1;
            atom.DiscoveryResponsePacketCount = 0;
          }

          atom.DiscoveryResponsePacketCount++;
          atom.SerialNumber = serialNumber;
          atom.IP = atomIP;
          atom.BatteryVoltageInVolt = batteryVoltageInVolt;
          atom.BatteryCurrentInAmps = batteryCurrentInAmps;
          atom.BatteryChargeInPercent = batteryChargeInPercent;
          atom.MCFirmwareVersion = mCFirmwareVersion;
          atom.TCFirmwareVersion = tCFirmwareVersion;
          atom.SGFirmwareVersion = sGFirmwareVersion;
          atom.CommandVersion = commandVersion;
          // The sample rate and gain reported by the device replace the local values, and
          // PendingUpdate is cleared on both.
          atom.SampleRate.InMilliSeconds = sampleRateinMS;
          atom.SampleRate.PendingUpdate = false;
          atom.Gain.InDB = preampGainInDB;
          atom.Gain.PendingUpdate = false;

          if (shouldCreateAtomsGroup)
          {
            currentAtomsGroup?.AddAtom(atom);
            log = string.Format("Added Atom with Serial Number {0}, IP {1} and MAC Address {2} to Atom Group {3}", atom?.SerialNumber, atom?.IP, atom?.MacAddress, currentAtomsGroup.Index + 1);
            LogManager.WriteAll(log, "", LogMessageType.Information);
          }
        }
      }, true);
      return true;
    }

    #endregion
  }
}
