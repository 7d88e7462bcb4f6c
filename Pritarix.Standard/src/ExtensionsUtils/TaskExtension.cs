/*
 * Races a task against a delay and returns the task's result if it finishes first, or default(T)
 * otherwise, without stopping the task.
 */
using System;
using System.Threading.Tasks;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class TaskExtension
    {
        public static async Task<T> WithTimeout<T>(this Task<T> task, int timeoutInMilliseconds)
        {
            var firstTask = await Task.WhenAny(task, Task.Delay(timeoutInMilliseconds)).ConfigureAwait(false);
            // The delay task is never a Task<T>, so this test picks the original task only when it
            // won the race; Result then rethrows a fault.
            return firstTask is Task<T> ? task.Result : default(T);
        }

        public static Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
            => WithTimeout(task, (int)timeout.TotalMilliseconds);
    }
}
