/*
 * Extends WaitHandle with waits that a timeout or a cancellation token can end early. The blocking
 * overloads all lead to the int-millisecond WaitOne, which waits on the handle and the token's own
 * handle together. The async overloads lead to the two int-millisecond WaitOneAsync methods, which
 * register a thread-pool wait that completes a TaskCompletionSource instead of blocking a thread.
 * Async failures, cancellation included, are logged through LogManager and returned as false
 * rather than thrown.
 */
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pritarix.Standard.ExtensionsUtils
{
	public static class WaitHandleExtension
    {
        public static bool WaitOne(this WaitHandle handle, int timeoutInMilliseconds, CancellationToken cancellationToken)
        {
            // The handle is index 0, and WaitAny returns the lowest signaled index, so a signal
            // wins when the handle and the token fire together.
            int index = WaitHandle.WaitAny(new WaitHandle[] { handle, cancellationToken.WaitHandle }, timeoutInMilliseconds);
            switch (index)
            {
                case 0:
                    return true;
                case WaitHandle.WaitTimeout:
                    return false;
                default:
                    // Index 1 means the token's handle fired, so this throws
                    // OperationCanceledException and the return after it is not reached.
                    cancellationToken.ThrowIfCancellationRequested();
                    return false;
            }
        }

        public static bool WaitOne(this WaitHandle handle, CancellationToken cancellationToken)
        {
            return handle.WaitOne(Timeout.Infinite, cancellationToken);
        }

        public static bool WaitOne(this WaitHandle handle, TimeSpan timeoutSpan, CancellationToken cancellationToken)
        {
            // The cast truncates, so 1.9 ms becomes 1, and Timeout.InfiniteTimeSpan becomes -1,
            // which is Timeout.Infinite.
            return handle.WaitOne((int)timeoutSpan.TotalMilliseconds, cancellationToken);
        }

        public static async Task<bool> WaitOneAsync(this WaitHandle handle, int timeoutInMilliseconds)
        {
            RegisteredWaitHandle? registeredHandle = null;
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                // The callback gets timedOut, so the result is true when the handle was signaled
                // and false when the timeout elapsed.
                registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                    waitObject: handle,
                    callBack: (state, timedOut) => ((TaskCompletionSource<bool>?)state)?.TrySetResult(!timedOut),
                    state: tcs,
                    millisecondsTimeOutInterval: timeoutInMilliseconds,
                    executeOnlyOnce: true);
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                var msg = "Exception when calling WaitOneAsync: " + ex.Message;
                LogManager.WriteAll(msg, ex.StackTrace, LogMessageType.Error);
                return false;
            }
            finally
            {
                // Unregistering in finally releases the thread-pool registration on every path.
                if (registeredHandle != null)
                    registeredHandle.Unregister(null);
            }
        }

        public static async Task<bool> WaitOneAsync(this WaitHandle handle, int timeoutInMilliseconds,
            CancellationToken cancellationToken)
        {
            RegisteredWaitHandle? registeredHandle = null;
            CancellationTokenRegistration tokenRegistration = default(CancellationTokenRegistration);
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                    waitObject: handle,
                    callBack: (state, timedOut) => ((TaskCompletionSource<bool>?)state)?.TrySetResult(!timedOut),
                    state: tcs,
                    millisecondsTimeOutInterval: timeoutInMilliseconds,
                    executeOnlyOnce: true);
                // Cancelling makes the await throw, and the catch turns that into false. Each
                // source uses TrySet, so whichever of signal, timeout or cancel comes first
                // decides the result.
                tokenRegistration = cancellationToken.Register(
                    state => ((TaskCompletionSource<bool>)state).TrySetCanceled(),
                    state: tcs);
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                var msg = "Exception when calling WaitOneAsync: " + ex.Message;
                LogManager.WriteAll(msg, ex.StackTrace, LogMessageType.Error);
                return false;
            }
            finally
            {
                if (registeredHandle != null)
                    registeredHandle.Unregister(null);
                // Disposing the default registration when Register was never reached does nothing.
                tokenRegistration.Dispose();
            }
        }

        public static Task<bool> WaitOneAsync(this WaitHandle handle, TimeSpan timeoutSpan,
            CancellationToken cancellationToken)
        {
            return handle.WaitOneAsync((int)timeoutSpan.TotalMilliseconds, cancellationToken);
        }

        public static Task<bool> WaitOneAsync(this WaitHandle handle, TimeSpan timeoutSpan)
        {
            return handle.WaitOneAsync((int)timeoutSpan.TotalMilliseconds);
        }

        public static Task<bool> WaitOneAsync(this WaitHandle handle)
        {
            // With Timeout.Infinite the task finishes only when the handle is signaled.
            return handle.WaitOneAsync(Timeout.Infinite);
        }
    }
}
