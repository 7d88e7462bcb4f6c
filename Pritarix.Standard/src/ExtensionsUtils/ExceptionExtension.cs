/*
 * Appends a message, optionally prefixed with the local time and milliseconds, to a bindable
 * string list. The Add is marshalled onto the UI thread through Invoker.
 */
using Pritarix.Standard.Helpers;
using Pritarix.Standard.MVVM;
using System;
using System.Collections.ObjectModel;

namespace Pritarix.Standard.ExtensionsUtils
{
    public static class ExceptionExtension
    {
        public static void WriteAll(this System.Exception ex, ObservableCollection<string> list, string message, bool addTime = true)
        {
            // While the application reports it is closing, nothing is dispatched or written.
            if(MainAppViewModel.ApplicationClosing)
            {
                return;
            }
            var time = "";
            if (addTime)
            {
                var x = DateTime.Now;
                // The default ToString stops at seconds, so milliseconds follow a dot; 5 ms prints
                // as .5, not .005.
                time = $"{x.ToString()}.{x.Millisecond.ToString()}: ";
            }
            // Invoke waits by default, so the entry is in the list when WriteAll returns.
            Invoker.Invoke(() =>
            {
                // A null list is skipped rather than throwing on the UI thread.
                list?.Add($"{time}{message}");
            }
            );
        }

        public static void WriteLine(this System.Exception ex, string message, bool addTime = true)
        {
            var time = "";
            if (addTime)
            {
                var x = DateTime.Now;
                time = $"{x.ToString()}.{x.Millisecond.ToString()}: ";
            }
        }
    }
}
