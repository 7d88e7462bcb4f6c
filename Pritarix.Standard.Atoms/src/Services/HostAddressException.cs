/*
 * Declares an exception type that adds nothing to Exception. Its three constructors forward no
 * arguments, a message, or a message with an inner exception to the matching base constructor, so
 * callers can catch it apart from other failures by its type alone.
 */
using System;

namespace Pritarix.Standard.Atoms.Services
{
    /// <summary>
    /// Holds no state beyond what Exception itself holds.
    /// </summary>
    public class HostAddressException : Exception
    {
        //
        // Summary:
        //     Initializes a new instance of the HostAddressException class.
        public HostAddressException() { }
        //
        // Summary:
        //     Initializes a new instance of the HostAddressException class with a specified error
        //     message.
        //
        // Parameters:
        //   message:
        //     The message that describes the error.
        public HostAddressException(string message) : base(message) { }
        //
        // Summary:
        //     Initializes a new instance of the HostAddressException class with a specified error
        //     message and a reference to the inner exception that is the cause of this exception.
        //
        // Parameters:
        //   message:
        //     The error message that explains the reason for the exception.
        //
        //   inner:
        //     The exception that is the cause of the current exception. If the innerException
        //     parameter is not a null reference, the current exception is raised in a catch
        //     block that handles the inner exception.
        public HostAddressException(string message, Exception inner) : base(message, inner) { }
    }
}
