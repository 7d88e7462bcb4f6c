/*
 * Wraps UDP socket creation and reception so that failures come back as a logged message plus an
 * abort flag instead of an exception. UdpHost is a UdpClient with an IsDisposed flag and a guarded
 * dispose path that releases the underlying socket once. Udp.CreateUdpClient builds a UdpHost from
 * whichever of port or endpoint is given. Udp.GetUdpPacket awaits one datagram and returns it in a
 * UdpReceiveCommandResult, together with its bytes decoded as text. Callers check the abort flag
 * or the Abort property before using the client or the packet, and they own the disposal of the
 * client they receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Pritarix.Standard.ExtensionsUtils;

using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.Network
{
    /// <summary>
    /// Wrapper of UdpClient, that abort if something goes wrong on construction
    /// Other control may be implemented here
    /// </summary>
    public class UdpHost : UdpClient
    {
        /// <summary>
        /// Set to true by Dispose(bool) once release has run, so every later dispose call returns
        /// at once.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Default constructor
        /// </summary>
        public UdpHost() : base() { }
        /// <summary>
        /// Constructor with port
        /// </summary>
        /// <param name="port">udp port</param>
        public UdpHost(int port) : base(port) { }
        /// <summary>.
        /// Constructor with IP end point. For server or client.
        /// </summary>
        /// <param name="localEP">udp ip end point (ip address with port)</param>
        public UdpHost(IPEndPoint localEP) : base(localEP) { }
        /// <summary>
        /// Constructor with Address family
        /// </summary>
        /// <param name="family">address family</param>
        public UdpHost(AddressFamily family) : base(family) { }
        /// <summary>
        /// Constructor with Port and address family
        /// </summary>
        /// <param name="port">port</param>
        /// <param name="family">address family</param>
        public UdpHost(int port, AddressFamily family) : base(port, family) { }
        /// <summary>
        /// Construct with hostname and port
        /// </summary>
        /// <param name="hostname">hostname as string</param>
        /// <param name="port">port</param>
        public UdpHost(string hostname, int port) : base(hostname, port) { }

        /// <summary>
        /// Destructor class
        /// </summary>
        ~UdpHost()
        {
            // Passes false so the finalizer runs only FreeUnmanagedRessources and leaves the
            // managed socket to its own finalization.
            Dispose(false);
        }

        /// <summary>
        /// Flag indicating whether or not the object is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
            // Setting this to true from outside makes later Dispose calls return without releasing
            // the socket.
            set
            {
                _isDisposed = value;
            }
        }

        /// <summary>
        /// Dispose the connection and clear resources
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public new void Dispose()
        {
            // The new modifier hides the base Dispose. Calls through a UdpClient or IDisposable
            // reference still reach the Dispose(bool) override below, because that method is
            // virtual. The Synchronized attribute locks on the instance, so two threads disposing
            // at once run one after the other.
            Dispose(true);
            // Stops the finalizer from running after an explicit dispose, since release has
            // already happened.
            GC.SuppressFinalize(this); //this class does not have unmanaged resource
        }

        /// <summary>
        /// Cleans up managed and, if explicitly requested, non-managed (unmanaged) resources.
        /// </summary>
        /// <param name="isDisposing">True if the object is disposed, otherwise false.</param>
        protected override void Dispose(bool isDisposing)
        {
            // The flag makes disposal run once. The base UdpClient.Dispose(bool) is not called, so
            // the socket is released only through FreeManagedResources.
            if (_isDisposed) return;
            if (isDisposing) FreeManagedResources();
            FreeUnmanagedRessources();
            _isDisposed = true;

        }

        /// <summary>
        /// Frees up mannaged ressources used by this instance.
        /// </summary>
        protected virtual void FreeManagedResources()
        {
            try
            {
                // Client is the underlying Socket and may be null. Any exception is swallowed so
                // that Dispose(bool) still goes on to set the flag.
                Client?.Dispose();
            }
            catch (Exception ) { }
        }
        /// <summary>
        /// Frees up unmannaged ressources used by this instance.
        /// </summary>
        protected virtual void FreeUnmanagedRessources()
        {
        }
    }

    /// <summary>
    /// Encapsulate client packet and abort flag when necessary
    /// </summary>
    public class UdpReceiveCommandResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UdpReceiveCommandResult()
        {
            // With these defaults a failed receive still returns a non-null, empty Command.
            // ReceiveResult keeps its default value, with a null Buffer and a null endpoint.
            Abort = false;
            Command = "";
        }
        /// <summary>
        /// Receive result
        /// </summary>
        public UdpReceiveResult ReceiveResult { get; set; }
        /// <summary>
        /// Command of the packet
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Flag indicating if reception is aborted
        /// </summary>
        public bool Abort { get; set; }
    }

    /// <summary>
    /// Wrapper with abort capture
    /// </summary>
    public class Udp
    {
        /// <summary>
        /// Create the UDP client 
        /// </summary>
        /// <param name="abort"></param>
        /// <param name="localUdpPort">Local udp port</param>
        /// <param name="localEndPoint">Local udp end point (ip with port)</param>
        public UdpHost CreateUdpClient(out bool abort, int localUdpPort = -1, IPEndPoint localEndPoint = null)
        {
            string trace = null;
            abort = false;
            UdpHost udpClient = null;
            try
            {
                // Order of choice: with neither argument the client is unbound; an endpoint wins
                // over a port when both are given; a port alone binds that port. For example, (out
                // a, 5000) binds port 5000, while (out a, 5000, ep) ignores 5000.
                if (localUdpPort == -1 && localEndPoint == null)
                    udpClient = new UdpHost();
                else if (localEndPoint != null)
                    udpClient = new UdpHost(localEndPoint);
                else if (localUdpPort != -1)
                    udpClient = new UdpHost(localUdpPort);
            }
            catch (ArgumentOutOfRangeException exUdpCreate)
            {
              
                // UdpClient throws this for a port outside 0 to 65535. The client is still null
                // because its constructor did not finish, so the caller gets null with abort set.
                trace = "ArgumentOutOfRangeException when creating UDP client: " + exUdpCreate.Message;
                LogManager.WriteAll(trace, exUdpCreate.StackTrace, LogMessageType.Critical);
                abort = true;
                return udpClient;
            }
            catch (SocketException exUdpCreate)
            {
               
                // Raised for example when the port or endpoint is already in use; it is logged as
                // critical and returned as null with abort set.
                trace = "SocketException when creating UDP client: " + exUdpCreate.Message;
                LogManager.WriteAll(trace, exUdpCreate.StackTrace, LogMessageType.Critical);
                abort = true;
                return udpClient;
            }
            catch (Exception exUdpCreate)
            {
     
                // Every other failure is handled the same way, so this method never throws to its
                // caller.
                trace = "Exception when creating UDP client: " + exUdpCreate.Message;
                LogManager.WriteAll(trace, exUdpCreate.StackTrace, LogMessageType.Critical);
                abort = true;
                return udpClient;
            }
            // Reached with abort false; the caller owns the returned client and must dispose it.
            return udpClient;
        }

        /// <summary>
        /// Read from network
        /// </summary>
        /// <param name="udpClient"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<UdpReceiveCommandResult> GetUdpPacket(UdpClient udpClient)
        {
            string trace = null;
            UdpReceiveCommandResult receiveCommandResult = new UdpReceiveCommandResult();
            try
            {   // Receive network content
                // Waits with no timeout until one datagram arrives. Disposing the client during
                // the wait ends it with one of the exceptions below, which is the way a pending
                // receive can be stopped.
                var remoteClientTask = await udpClient.ReceiveAsync();
                var remoteClient = remoteClientTask;
                receiveCommandResult.ReceiveResult = remoteClient;
                // A null buffer gives an empty command; otherwise the whole datagram is decoded
                // with the BytesToString extension.
                receiveCommandResult.Command = remoteClient.Buffer?.BytesToString() ?? "";
                // Null when the result has no remote endpoint, which leaves the log line ending
                // after "IP ".
                var  remoteIpaddress = remoteClient.RemoteEndPoint?.Address?.ToString();
                var message = "Got UDP packet from IP " + remoteIpaddress;
                // Logged at verbose level, with the decoded command as the detail text.
                LogManager.WriteAll(message, receiveCommandResult?.Command, LogMessageType.Verbose);

            }
            catch (ObjectDisposedException exUdpSend)
            {
                // Thrown when the client was disposed before or during the wait; Abort tells a
                // receive loop to stop rather than retry.
                trace = "ObjectDisposedException when receiving UDP packet: " + exUdpSend.Message;
                LogManager.WriteAll(trace, exUdpSend.StackTrace, LogMessageType.Error);
                receiveCommandResult.Abort = true;
                return receiveCommandResult;
            }
            catch (SocketException exUdpSend)
            {
                // Socket errors are logged and flagged the same way, and the returned result keeps
                // its empty command.
                trace = "SocketException when receiving UDP packet: " + exUdpSend.Message;
                LogManager.WriteAll(trace, exUdpSend.StackTrace, LogMessageType.Error);
                receiveCommandResult.Abort = true;
                return receiveCommandResult;
            }
            catch (Exception exUdpSend)
            {
                // Also catches the NullReferenceException from a null udpClient, so every failure
                // yields Abort true instead of an exception.
                trace = "Exception when receiving UDP packet: " + exUdpSend.Message;
                LogManager.WriteAll(trace, exUdpSend.StackTrace, LogMessageType.Error);
                receiveCommandResult.Abort = true;
                return receiveCommandResult;
            }

            // Abort stays false here, and ReceiveResult and Command hold the received datagram.
            return receiveCommandResult;
        }

       
        
    }
}
