/*
 * Writes a per-atom listing of directories and files to the log, and handles a timer tick that
 * refreshes a PC's atom status and network speed figures. The tick callback runs its work through
 * Invoker and uses the static _count, shared across all ticks, to restart real-time speed
 * measurement on every third tick.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Helpers;
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Globalization;

namespace Pritarix.Standard.Atoms.Services
{
    public static partial class AtomsCommand
    {
        public static void DisplayFilesList(AtomsGroup atoms)
        {
            foreach (var atom in atoms.AtomsCollection.GetList())
            {
                LogManager.Write("Atom: " + atom?.SerialNumber);
                LogManager.Write($"Total Directories: {atom.AtomDirectories.Count}");
                foreach (var directory in atom.AtomDirectories.GetList())
                {
                    LogManager.Write($"------------------------------------------------------");
                    LogManager.Write($"Directory: " + directory.DisplayName);
                    LogManager.Write($"Total Files: {directory.AtomFiles.Count}");
                    foreach (var file in directory.AtomFiles.GetList())
                    {
                        // Sizes use en-US grouping and are right-aligned to 15 characters, so
                        // 1234567 becomes "1,234,567" with six leading spaces, which keeps the
                        // columns lined up.
                        var displayText = string.Format("{0}   {1} {2}    (Downloaded: {3})", file.DateTime, file.FileSizeInBytes.ToString("N0", new CultureInfo("en-US")).PadLeft(15),
                            file.DisplayName, file.TotalBytesDownloaded.ToString("N0", new CultureInfo("en-US")).PadLeft(15));
                        LogManager.Write("--->" + displayText);
                    }

                    LogManager.Write("");
                }
            }
        }

        #region Commands mapping
        private static bool _isBusy = false;

        private static void OnNetworkSpeedTimerTick(object state)
        {
            Invoker.Invoke(() =>
            {
                // The timer state is expected to be the PC; any other state makes the tick do
                // nothing.
                if (state is PC)
                {
                    var pc = state as PC;
                    if (pc == null) return;

                    // Update Atoms active status and last update time
                    pc.UpdateActiveAtoms();

                    // Start or Restart network speed measurement in burst if required
                    if (!pc.IsRealTimeNetworkSpeedMeasurementStarted)
                    {
                        pc.RestartRealTimeNetworkSpeedMeasurement(true);
                    }
                    pc?.UpdateAverageNetworkSpeed(true);

                    // The post-decrement compares the old value: starting from 2, ticks see 2, 1
                    // and then 0, so the third tick restarts measurement and resets the counter.
                    if (_count-- <= 0)
                    {
                        pc?.RestartRealTimeNetworkSpeedMeasurement(true);
                        _count = 2;
                    }
                }
            }, true);
        }


        private static int _count = 2;
        #endregion

    }
}
