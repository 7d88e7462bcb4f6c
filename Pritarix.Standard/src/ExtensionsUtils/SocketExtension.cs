/*
 * Wraps the main blocking Socket calls so that their failures come back as values rather than
 * exceptions. A failure is reported through a false, null or -1 return plus the errorMessage and
 * stackTrace out strings; both strings are set to empty at the start and stay empty on success. A
 * server path runs Create, SetSendTimeOut and SetReceiveTimeOut, then Bind, Listen and Accept,
 * then Send and Receive on the accepted socket, because .NET needs Bind before Listen and Listen
 * before Accept. The buffered Receive overload calls the offset overload one byte at a time, so a
 * silent peer only ends its loop once a timeout set through SetReceiveTimeOut expires. A null
 * socket is reported by message with an empty stackTrace, except in IsSocketConnected.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class SocketExtension
    {
        /// <summary>
        /// Returns the new socket, or null with the exception text when the constructor throws, for
        /// example a SocketException for a family, type and protocol combination the platform does
        /// not support.
        /// </summary>
        public static Socket Create(AddressFamily addressFamily, SocketType socketType,
            ProtocolType protocolType, out string errorMessage, out string stackTrace)
        {
            Socket socket = null;
            errorMessage = "";
            stackTrace = "";
            try
            {
                socket = new Socket(addressFamily, socketType, protocolType);
                return socket;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                var socketErrorCode = ex.SocketErrorCode;
                // socket is still null here because the constructor threw before the assignment,
                // so this path returns null just as the generic catch does.
                return socket;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return null;
            }
        }
        /// <summary>
        /// Sets Socket.SendTimeout, where 0 or -1 means no timeout; a value below -1 makes the
        /// setter throw ArgumentOutOfRangeException, which becomes a false return, as does a
        /// disposed socket.
        /// </summary>
        public static bool SetSendTimeOut(this Socket socket, int iTimeOutInMS, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            if (socket == null)
            {
                errorMessage = "socket object is null";
                return false;
            }
            try
            {
                socket.SendTimeout = iTimeOutInMS;
                return true;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
        }
        /// <summary>
        /// Sets Socket.ReceiveTimeout with the same rules; this timeout is what lets both Receive
        /// overloads turn a silent peer into a return of 0 instead of blocking.
        /// </summary>
        public static bool SetReceiveTimeOut(this Socket socket, int iTimeOutInMS, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            if (socket == null)
            {
                errorMessage = "socket object is null";
                return false;
            }
            try
            {
                socket.ReceiveTimeout = iTimeOutInMS;
                return true;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
        }
        /// <summary>
        /// Binds to a local endpoint; a port already in use raises SocketException and gives false,
        /// and a null endpoint is reported before Socket.Bind is reached.
        /// </summary>
        public static bool Bind(this Socket socket, IPEndPoint endpoint, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            if (socket == null)
            {
                errorMessage = "socket object is null";
                return false;
            }
            if (endpoint == null)
            {
                errorMessage = "endpoint object is null";
                return false;
            }
            try
            {
                socket.Bind(endpoint);
                return true;
            }
            catch (ArgumentNullException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (System.Security.SecurityException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
        }
        /// <summary>
        /// backlog is the maximum length of the queue of connections waiting to be accepted.
        /// </summary>
        public static bool Listen(this Socket socket, int backlog, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            if (socket == null)
            {
                errorMessage = "socket object is null";
                return false;
            }

            try
            {
                socket.Listen(backlog);
                return true;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return false;
            }
        }
        /// <summary>
        /// Blocks until a client connects and returns a new socket for that connection, while the
        /// listening socket stays open for further calls; a socket that is not listening raises
        /// InvalidOperationException, and the result is null.
        /// </summary>
        public static Socket Accept(this Socket socket, out string errorMessage, out string stackTrace)
        {
            Socket serverSocket = null;
            errorMessage = "";
            stackTrace = "";

            if (socket == null)
            {
                errorMessage = "socket object is null";
                return null;
            }

            try
            {
                serverSocket = socket?.Accept();
                return serverSocket;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                // serverSocket is still null in every catch, because Accept threw before assigning
                // it.
                return serverSocket;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return serverSocket;
            }
            catch (System.InvalidOperationException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return serverSocket;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return serverSocket;
            }
        }
        /// <summary>
        /// Returns the byte count reported by Socket.Send, or -1 on failure, so 0 for an empty
        /// buffer still counts as success; a null buffer raises ArgumentNullException and gives -1.
        /// </summary>
        public static int Send(this Socket socket, byte[] buffer, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            int sent = -1;

            if (socket == null)
            {
                errorMessage = "socket object is null";
                return sent;
            }

            try
            {
                sent = socket.Send(buffer);
                return sent;
            }
            catch (SocketException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return sent;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return sent;
            }
            catch (ArgumentNullException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return sent;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return sent;
            }
        }
        /// <summary>
        /// Reads up to size bytes into buffer at offset and returns the count, 0 on a timeout with
        /// an empty errorMessage, or -1 on any other failure. Socket.Receive also returns 0 when
        /// the peer closes, so a caller of this method cannot tell a timeout from a closed
        /// connection.
        /// </summary>
        public static int Receive(this Socket socket, byte[] buffer, int offset, int size, SocketFlags socketFlags, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            int readingCount = -1;

            if (socket == null)
            {
                errorMessage = "socket object is null";
                return readingCount;
            }

            try
            {
                readingCount = socket.Receive(buffer, offset, size, socketFlags);
            }
            catch (ArgumentException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
            }
            catch (NotSupportedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
            }
            catch (ObjectDisposedException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
            }
            catch (System.InvalidOperationException ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
            }
            catch (SocketException ex)
            {
                // A timeout counts as "no data yet" rather than as an error: with ReceiveTimeout
                // at 500 and nothing arriving, the method returns 0 and errorMessage stays "".
                if (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    readingCount = 0;
                }
                else
                {
                    // The numeric code is appended so that the message alone is enough to identify
                    // the socket error.
                    errorMessage = ex.Message + $" Socket Error Code {ex.ErrorCode}";
                    stackTrace = ex.StackTrace;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
            }

            return readingCount;
        }
        /// <summary>
        /// Fills buffer from index 0 with up to size bytes, clamped to buffer.Length, and returns
        /// the number read, or -1 if the first read gets nothing. The buffer.Length check lies
        /// outside any try, so a null buffer throws here.
        /// </summary>
        public static int Receive(this Socket socket, byte[] buffer,  int size, SocketFlags socketFlags, out string errorMessage, out string stackTrace)
        {
            errorMessage = "";
            stackTrace = "";
            string data = "";

            if (socket == null)
            {
                errorMessage = "socket object is null";
                return -1;
            }

            int bufferIndex = 0;
            int sizeLeft = size;
            // The clamp keeps reads inside the array: a size of 10 with a 4-byte buffer reads at
            // most 4 bytes.
            if (sizeLeft > buffer.Length)
                sizeLeft = buffer.Length;
            int chunkSize = sizeLeft;
            do
            {
                // Each call asks for exactly one byte at bufferIndex, so the total can never
                // overshoot the requested size; the out strings are overwritten on each pass and
                // hold the latest call's result.
                var count = Receive(socket, buffer, bufferIndex, 1, socketFlags, out errorMessage, out stackTrace);
                if (count > 0)
                {
                    data += $"Read {count} bytes at buffer[{bufferIndex}],  ";
                    bufferIndex += count;
                    sizeLeft -= count;
                }
                else
                {
                    // When nothing at all was read the method returns -1, which lets a caller tell
                    // a total failure from a short read, since a short read keeps its byte count.
                    if (bufferIndex <= 0)
                        bufferIndex = -1;
                    // Appends to whatever the inner call reported, which after a timeout or a
                    // closed peer is empty. For example, with size 4, if two bytes arrive and then
                    // the read times out, the method returns 2 and the message is "Socket Receive
                    // error".
                    errorMessage += $"Socket Receive error";
                    break;
                }

            } while (sizeLeft > 0);

            // Only a complete read clears the message, so a positive count together with a
            // non-empty errorMessage marks a short read.
            if (sizeLeft == 0)
                errorMessage = "";

            return bufferIndex;
        }

        /// <summary>
        /// Treats the socket as connected only when Connected is true, an ICMP ping to the remote
        /// address succeeds, and Poll does not show a closed peer. A host that drops ping is
        /// therefore reported as disconnected even when the TCP link works. The timeout is in
        /// microseconds, so 1000 is 1 ms, and a null socket throws at Connected.
        /// </summary>
        private static bool IsSocketConnected(this Socket socket, bool pingDestination = true, int timeoutInMicroSeconds = 1000)
        {
            bool isConnected = true;

            if (socket.Connected)
            {
                try
                {
                    Ping myPing = new Ping();
                    // Only an IPEndPoint supplies an address; for any other endpoint the ping is
                    // skipped and the Poll check alone decides.
                    IPAddress remoteIP = (socket?.RemoteEndPoint as IPEndPoint)?.Address;

                    if(remoteIP != null)
                    {
                        PingReply reply = myPing.Send(remoteIP);

                        if (reply.Status != IPStatus.Success)
                            isConnected = false;
                    }
                }
                catch (PingException)
                {
                    isConnected = false;
                }

                // SelectRead returns true if connection closed
                if ((socket.Poll(timeoutInMicroSeconds, SelectMode.SelectRead) && socket.Available == 0) || !socket.Connected)
                {
                    // Poll reports readable both for a closed peer and for pending data, so
                    // Available being 0 is what separates a closed connection from data that is
                    // waiting.
                    isConnected = false;
                }
            }
            else
            {
                isConnected = false;
            }

            return isConnected;
        }
    }
}
