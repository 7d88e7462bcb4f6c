/*
 * Sends power-off, start/stop recording, real-time monitor, quick format and acquisition-parameter
 * commands to atoms at five scopes: one Atom, an AtomsGroup, a NetworkInterface, a
 * NetworkInterfacesGroup, or a PC via its NetworkInterfacesGroup. Every method builds a lambda
 * that first stamps the atom's LastAtomCommandSent with the command being issued and then awaits
 * the matching AtomSocket call. That lambda goes to the helper for the scope (Command,
 * GroupCommand, NetworkInterfaceCommand or NetworkInterfacesGroupCommand), and the helper's bool
 * is returned. Single-atom overloads then overwrite LastAtomCommandSent; the wider-scope overloads
 * leave each atom's stamp as the lambda set it.
 */
using System.Threading.Tasks;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using static Pritarix.Standard.Atoms.Models.BaseAtomObject;
using Pritarix.Standard.Atoms.Models;
using static Pritarix.Standard.Atoms.Services.AtomSocket;

namespace Pritarix.Standard.Atoms.Services
{
    public static partial class AtomsCommand
    {
        /// <summary>
        /// Powers off every atom reachable from the group, then prunes atom groups that hold no
        /// atoms. The returned flag is the command's result only; the pruning never changes it.
        /// </summary>
        public static async Task<bool> PowerOff(NetworkInterfacesGroup networkInterfacesGroup,
            SelectionType selectionType = SelectionType.None)
        {
        
            // The lambda's SelectionType parameter receives one of the two selectionType values
            // passed after true, and it is forwarded unchanged to the socket call.
            var success = await NetworkInterfacesGroupCommand(networkInterfacesGroup,
                async (Atom x, SelectionType selection) =>
                {
                    // The stamp is written before the socket call is awaited, so the atom already
                    // shows PowerOff while the request is in flight and still shows it if the call
                    // fails.
                    x.LastAtomCommandSent = AtomCommand.PowerOff;
                    return await x.AtomSocket.PowerOff(selection);
                }, true, selectionType, selectionType);
            // The pruning runs whether or not the command succeeded. Only groups whose
            // AtomsCollection.Count is zero or less are detached via RemoveFromParent. Groups that
            // still hold atoms, and the network interfaces themselves, are left in place.
            foreach (var networkInterface in networkInterfacesGroup.NetworkInterfacesCollection.GetList())
                foreach (var atomsGroup in networkInterface.AtomsGroupsCollection.GetList())
                    if (atomsGroup.AtomsCollection.Count <= 0) atomsGroup.RemoveFromParent();

            return success;
        }
        /// <summary>
        /// Same power-off and pruning sequence as the NetworkInterfacesGroup overload, reached
        /// through the PC's NetworkInterfacesGroup.
        /// </summary>
        public static async Task<bool> PowerOff(PC pc, SelectionType selectionType = SelectionType.None)
        {
            var success = await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup,
                async (Atom x, SelectionType selection) =>
                {
                    x.LastAtomCommandSent = AtomCommand.PowerOff;
                    return await x.AtomSocket.PowerOff(selection);
                }, true, selectionType, selectionType);
            foreach (var networkInterface in pc.NetworkInterfacesGroup.NetworkInterfacesCollection.GetList())
                foreach (var atomsGroup in networkInterface.AtomsGroupsCollection.GetList())
                    if (atomsGroup.AtomsCollection.Count <= 0) atomsGroup.RemoveFromParent();

            return success;
        }
        /// <summary>
        /// Logs the request, runs the start-recording command on one atom, then clears
        /// LastAtomCommandSent to None. The stamp therefore reads StartRecording only while the
        /// command is in progress.
        /// </summary>
        public static async Task<bool> StartRecordingData(Atom atom,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Start Recording in Atom " + atom?.SerialNumber);
            // The log line uses atom?.SerialNumber, so a null atom only yields an empty serial in
            // the message; the dereference after the await does not use the null-conditional.
            var success = await Command(atom, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StartRecording;
                return await x.AtomSocket.StartRecordingData(selection);
            }, true, selectionType, selectionType);
            // Cleared regardless of the returned success value, so a failed start leaves no
            // StartRecording marker behind.
            atom.LastAtomCommandSent = AtomCommand.None;
            return success;
        }

        /// <summary>
        /// Unlike the other overloads, the group variant writes no log line, and it does not reset
        /// LastAtomCommandSent, so each atom keeps StartRecording after the call.
        /// </summary>
        public static async Task<bool> StartRecordingData(AtomsGroup atoms,
            SelectionType selectionType = SelectionType.None)
        {
            var success = await GroupCommand(atoms, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StartRecording;
                return await x.AtomSocket.StartRecordingData(selection);
            }, true, selectionType, selectionType);
            return success;
        }

        /// <summary>
        /// The log line includes the adapter IP to identify which interface's atoms were addressed.
        /// </summary>
        public static async Task<bool> StartRecordingData(NetworkInterface networkInterface,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Start Recording in all Atoms connected to Network Interface with IP " +
                                networkInterface.AdapterIP);
            var success = await NetworkInterfaceCommand(networkInterface, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StartRecording;
                return await x.AtomSocket.StartRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        /// <summary>
        /// Recording starts on atoms across all interfaces in the group; each atom's stamp stays
        /// StartRecording afterwards.
        /// </summary>
        public static async Task<bool> StartRecordingData(NetworkInterfacesGroup networkInterfacesGroup,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Start Recording in all Atoms connected to a Network Interface");
            var success = await NetworkInterfacesGroupCommand(networkInterfacesGroup, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StartRecording;
                return await x.AtomSocket.StartRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        /// <summary>
        /// Delegates to the PC's NetworkInterfacesGroup. Unlike PowerOff, it does no empty-group
        /// cleanup afterwards.
        /// </summary>
        public static async Task<bool> StartRecordingData(PC pc, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Start Recording in all Atoms in PC");
            var success = await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StartRecording;
                return await x.AtomSocket.StartRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        /// <summary>
        /// Mirrors the single-atom start: stamp StopRecording inside the lambda, await the socket,
        /// then reset to None whatever the outcome.
        /// </summary>
        public static async Task<bool> StopRecordingData(Atom atom, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Stop Recording in Atom " + atom?.SerialNumber);
            var success = await Command(atom, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StopRecording;
                return await x.AtomSocket.StopRecordingData(selection);
            }, true, selectionType, selectionType);
            // Reset happens after the await completes, so during the call the atom reports
            // StopRecording.
            atom.LastAtomCommandSent = AtomCommand.None;

            return success;
        }

        /// <summary>
        /// No log line and no reset; each atom in the group keeps StopRecording as its last
        /// command.
        /// </summary>
        public static async Task<bool> StopRecordingData(AtomsGroup atoms, SelectionType selectionType = SelectionType.None)
        {
            var success = await GroupCommand(atoms, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StopRecording;
                return await x.AtomSocket.StopRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        public static async Task<bool> StopRecordingData(NetworkInterface networkInterface,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Stop Recording in all Atoms connected to Network Interface with IP " +
                                networkInterface.AdapterIP);
            var success = await NetworkInterfaceCommand(networkInterface, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StopRecording;
                return await x.AtomSocket.StopRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        public static async Task<bool> StopRecordingData(NetworkInterfacesGroup networkInterfacesGroup,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Stop Recording in all Atoms connected to a Network Interface");
            var success = await NetworkInterfacesGroupCommand(networkInterfacesGroup, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StopRecording;
                return await x.AtomSocket.StopRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        public static async Task<bool> StopRecordingData(PC pc, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Stop Recording in all Atoms in PC");
            var success = await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StopRecording;
                return await x.AtomSocket.StopRecordingData(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        /// <summary>
        /// Starts real-time monitoring on one atom and returns the helper's result.
        /// </summary>
        public static async Task<bool> StartRealTimeMonitor(Atom atom, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Start Real Time Monitor in Atom " + atom?.SerialNumber);
            var success = await Command(atom, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StartRealTimeMonitor;
                return await x.AtomSocket.StartRealTimeMonitor(selection);
            }, true, selectionType, selectionType);
            // Unlike the other single-atom methods, this sets the stamp back to
            // StartRealTimeMonitor rather than None. The atom keeps reporting an active monitor
            // command after the call returns, even when success is false.
            atom.LastAtomCommandSent = AtomCommand.StartRealTimeMonitor;
            return success;
        }

        /// <summary>
        /// Stopping the monitor is what clears the StartRealTimeMonitor stamp left by
        /// StartRealTimeMonitor; it is reset to None after the await.
        /// </summary>
        public static async Task<bool> StopRealTimeMonitor(Atom atom, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Stop Real Time Monitor in Atom " + atom?.SerialNumber);
            var success = await Command(atom, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.StopRealTimeMonitor;
                return await x.AtomSocket.StopRealTimeMonitor(selection);
            }, true, selectionType, selectionType);
            atom.LastAtomCommandSent = AtomCommand.None;
            return success;
        }

        /// <summary>
        /// Quick-formats one atom. The stamp is set twice, once before logging and again inside the
        /// lambda, and reset to None after the await.
        /// </summary>
        public static async Task<bool> QuickFormat(Atom atom, SelectionType selectionType = SelectionType.None)
        {
            // Set before the helper runs, so the atom already reports QuickFormat before the
            // helper invokes the lambda, not only once the socket call begins.
            atom.LastAtomCommandSent = AtomCommand.QuickFormat;
            LogManager.WriteAll("Quick Format of Atom " + atom?.SerialNumber);
            var success = await Command(atom, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.QuickFormat;
                return await x.AtomSocket.QuickFormat(selection);
            }, true, selectionType, selectionType);

            atom.LastAtomCommandSent = AtomCommand.None;
            return success;
        }

        /// <summary>
        /// Group variant with no logging and no reset; every atom in the group keeps QuickFormat
        /// afterwards.
        /// </summary>
        public static async Task<bool> QuickFormat(AtomsGroup atoms, SelectionType selectionType = SelectionType.None)
        {
            var success = await GroupCommand(atoms, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.QuickFormat;
                return await x.AtomSocket.QuickFormat(selection);
            }, true, selectionType, selectionType);
            return success;
        }

        /// <summary>
        /// The log names the adapter IP of the interface whose atoms are formatted.
        /// </summary>
        public static async Task<bool> QuickFormat(NetworkInterface networkInterface,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Quick Format of all Atoms connected to Network Interface with IP " +
                                networkInterface.AdapterIP);
            var success = await NetworkInterfaceCommand(networkInterface, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.QuickFormat;
                return await x.AtomSocket.QuickFormat(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        public static async Task<bool> QuickFormat(NetworkInterfacesGroup networkInterfacesGroup,
            SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Quick Format of all Atoms connected to a Network Interface");
            var success = await NetworkInterfacesGroupCommand(networkInterfacesGroup, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.QuickFormat;
                return await x.AtomSocket.QuickFormat(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        /// <summary>
        /// Formats every atom under the PC through its NetworkInterfacesGroup; no reset of stamps
        /// follows.
        /// </summary>
        public static async Task<bool> QuickFormat(PC pc, SelectionType selectionType = SelectionType.None)
        {
            LogManager.WriteAll("Quick Format of all Atoms in PC");
            var success = await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, async (Atom x, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.QuickFormat;
                return await x.AtomSocket.QuickFormat(selection);
            }, true, selectionType, selectionType);

            return success;
        }

        /// <summary>
        /// Applies a sample-rate choice and a gain choice to one atom, then resets
        /// LastAtomCommandSent to None. Only a single-atom overload exists for this command.
        /// </summary>
        public static async Task<bool> SetAcquisitionParameters(Atom atom, SampleRatesChoice atomSampleRate, GainsChoice atomGain, SelectionType selectionType = SelectionType.None)
        {
            // This helper overload's lambda takes the sample rate and gain besides the atom and
            // selection. The arguments after true are selectionType, atomSampleRate, atomGain,
            // selectionType, matching that lambda shape. Inside, the socket call takes them in a
            // different order: selection first, then sample rate, then gain.
            var success = await Command(atom, async (Atom x, SampleRatesChoice sampleRate, GainsChoice gain, SelectionType selection) =>
            {
                x.LastAtomCommandSent = AtomCommand.SetAcquisitionParameters;
                return await x.AtomSocket.SetAcquisitionParameters(selection, sampleRate, gain);
            }, true, selectionType, atomSampleRate, atomGain, selectionType);
            // Reset runs whether or not the parameters were accepted, so a caller checks the
            // returned success, not the stamp, to know the outcome.
            atom.LastAtomCommandSent = AtomCommand.None;

            return success;
        }
    }
}
