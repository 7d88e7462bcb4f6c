/*
 * Runs actions on the user-interface thread through delegates the host platform assigns, or calls
 * them directly when no delegates are set or the caller already is on that thread. Invoke can
 * block the caller until the UI thread finishes, using a ManualResetEvent that the dispatched
 * wrapper sets. BeginInvoke hands the action off and returns a Task it pulls by reflection from
 * whatever the begin delegate returns. Exceptions are caught and written to LogManager as
 * warnings, not rethrown. The static fields are process-wide state and must be assigned before a
 * call if marshalling is wanted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.Helpers
{
    public class Invoker
    {

        /// <summary>
        /// Marshals an action onto the UI thread; while it is null, Invoke runs every action inline
        /// on the calling thread.
        /// </summary>
        public static Action<Action> ActionInvoker;

        /// <summary>
        /// Receives the action and a null argument array; BeginInvoke searches the returned object
        /// for a public property named Task.
        /// </summary>
        public static Func<Action, object[], object> BeginInvoker;

        /// <summary>
        /// Checked before each dispatch; when it reports true, the action runs at once, so a
        /// UI-thread caller never dispatches to its own thread and waits on itself.
        /// </summary>
        public static IsOnUIThread IsOnUIThread;

        public static int UIThreadId;

        public static DisplayAlertMessage DisplayAlert;

        /// <summary>
        /// Blocks by default until the UI thread has run the action; pass false to queue it and
        /// return without waiting.
        /// </summary>
        public static void Invoke(Action action, bool waitForUIToCompleteAction = true)
        {
            try
            {
                // A missing IsOnUIThread or ActionInvoker sends every call down the direct path,
                // so actions still run before the host assigns them.
                if (IsOnUIThread == null || ActionInvoker == null || IsOnUIThread())
                {
                    action();
                }
                else
                {
                    if (waitForUIToCompleteAction)
                    {
                        // The event is disposed when this block ends, which is only after the wait
                        // below has returned.
                        using (var uiCompletedEvent = new ManualResetEvent(false))
                        {
                            // Stays false if the hand-off throws; the wait is then skipped,
                            // because no wrapper would ever set the event.
                            var dispatched = false;
                            try
                            {
                                ActionInvoker?.Invoke(() =>
                                {
                                    // Failures inside the action are caught on the UI thread so
                                    // that the finally block still releases the waiting caller.
                                    try
                                    {
                                        action();
                                    }
                                    catch (TaskCanceledException e)
                                    {
                                        LogManager.Write("Action called by Invoker was canceled", $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                                    }
                                    catch (Exception e)
                                    {
                                        var errorMessage = $"Exception when calling action for {action?.Method} in {action?.Target}:  {e.Message}";
                                        LogManager.Write(errorMessage, $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                                    }
                                    finally
                                    {
                                        // Setting the event in finally releases the waiting thread
                                        // whether the action succeeded, was canceled or threw.
                                        try
                                        {
                                            uiCompletedEvent?.Set();
                                        }
                                        catch (Exception) {; }
                                    }
                                });
                                dispatched = true;
                            }
                            catch (TaskCanceledException e)
                            {
                                LogManager.Write("Action called by Invoker was canceled", $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                            }
                            catch (Exception e)
                            {
                                LogManager.Write("Exception when Invoker dispatched action", $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                            }

                            try
                            {
                                if (dispatched)
                                {
                                    // Blocks the calling thread until the wrapper above has run on
                                    // the UI thread.
                                    uiCompletedEvent?.WaitOne();
                                }
                            }
                            catch (Exception e)
                            {
                                var errorMessage = $"Exception when waiting for uiCompletedEvent in {action?.Method} in {action?.Target}:  {e.Message}";
                                LogManager.Write(errorMessage, $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                            }
                        }
                    }
                    else
                    {
                        // Only exceptions thrown while handing off, or thrown synchronously by the
                        // invoker, reach these catches; nothing waits for the action.
                        try
                        {
                            ActionInvoker?.Invoke(action);
                        }
                        catch (TaskCanceledException e)
                        {
                            LogManager.Write("Action called by Invoker was canceled", $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                        }
                        catch (Exception e)
                        {
                            LogManager.Write("Exception when Invoker dispatched action", $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var errorMessage = $"Exception when calling Invoke for {action?.Method} in {action?.Target}:  {e.Message}";
                LogManager.Write(errorMessage, $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
            }
        }

        /// <summary>
        /// Returns a Task to await only when the action was actually dispatched; on the direct
        /// path, or when no Task can be found, the result is null.
        /// </summary>
        public static Task BeginInvoke(Action action)
        {
            try
            {
                if (IsOnUIThread == null || BeginInvoker == null || IsOnUIThread())
                {
                    action();
                    // The action has already finished here, so there is no Task to return and
                    // callers must check for null.
                    return null;
                }
                else
                {
                    var task = BeginInvoker?.Invoke(action, null);
                    if (task != null)
                    {
                        var taskType = task?.GetType();
                        // Any returned object with a public Task property whose value is a Task
                        // works; anything else yields null.
                        PropertyInfo taskPropertyInfo = taskType?.GetProperty("Task");
                        var taskPropertyValue = taskPropertyInfo?.GetValue(task);
                        if (taskPropertyValue != null && taskPropertyValue is Task)
                        {
                            return taskPropertyValue as Task;
                        }
                        else
                        {
                            return null;
                        }
                    }                   
                }
            }
            catch (Exception e)
            {
                var errorMessage = $"Exception when calling BeginInvoker for {action?.Method} in {action?.Target}:  {e.Message}";
                LogManager.Write(errorMessage, $"{e.StackTrace}", LogMessageType.Warning, LogMessageEncoding.ASCII);
            }
            return null;
        }
    }

    /// <summary>
    /// Plain data holder for an alert's title, message, cancel text and a completion callback.
    /// </summary>
    public class MessagingCenterAlert
    {
        public static void Init()
        {
            var x = DateTime.UtcNow;
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public string Cancel { get; set; }

        public Action OnCompleted { get; set; }
    }
}
