/*
 * Wraps IPEndPoint construction so that bad input returns null with an error message and stack
 * trace instead of throwing.
 */
using System.Net;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class EndPointExtension
    {
        /// <summary>
        /// Returns an IPEndPoint from the specified address and port where port is an Int32
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static IPEndPoint CreateIPEndPoint(IPAddress address, int port, out string errorMessage, out string stackTrace)
        {
            IPEndPoint endPoint = null;
            // Both outputs start empty, so an empty errorMessage marks a successful call.
            errorMessage = "";
            stackTrace = "";
            // The constructor throws ArgumentNullException for a null address and
            // ArgumentOutOfRangeException for a port outside 0 to 65535. For example, port 70000
            // gives null and the range message.
            try
            {
                endPoint = new IPEndPoint(address, port);
                return endPoint;
            }
            catch (System.ArgumentNullException nuEx)
            {
                errorMessage = nuEx.Message;
                stackTrace = nuEx.StackTrace;
                // endPoint is still null here, because the constructor threw before the
                // assignment.
                return endPoint;
            }
            catch (System.ArgumentOutOfRangeException uorEx)
            {
                errorMessage = uorEx.Message;
                stackTrace = uorEx.StackTrace;
                return endPoint;
            }
            catch (System.Exception ex)
            {
                errorMessage = ex.Message;
                stackTrace = ex.StackTrace;
                return null;
            }
        }
    }
}
