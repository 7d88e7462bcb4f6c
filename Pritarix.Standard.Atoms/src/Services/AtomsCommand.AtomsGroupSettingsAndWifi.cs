/*
 * Applies sample-rate and gain settings to a group of Atoms, and resets Wi-Fi for each member of
 * an Atom group or a network-interface group. The setting methods log the change and wrap the
 * per-Atom socket call in a delegate that first records which command was sent. They then pass
 * that delegate and its arguments to GroupCommand. The reset methods loop over the collection and
 * await each single-item reset in turn.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using System;
using System.Threading.Tasks;
using static Pritarix.Standard.Atoms.Models.BaseAtomObject;

namespace Pritarix.Standard.Atoms.Services;

public static partial class AtomsCommand
{

    public static async Task<bool> SetSampleRate(AtomsGroup atoms, SampleRatesChoice atomSampleRate, SelectionType selectionType = SelectionType.Selected)
    {
        // Built only to supply the English name for the log line.
        SampleRate sampleRate = new(atomSampleRate);
        // The group index is logged one-based, so index 0 appears as Atom Group 1.
        LogManager.WriteAll($"Setting sample rate of {sampleRate?.EnglishName} to all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.Command | LogMessageType.Info, methodName: "SetSampleRate");
        Func<Atom, SampleRatesChoice, SelectionType, Task<bool>> command = (x, sampleRate, selection) =>
        {
            // Set before the send starts, so LastAtomCommandSent already names this command while
            // the socket call is in flight.
            x.LastAtomCommandSent = AtomSocket.AtomCommand.SetSampleRate;
            return x.AtomSocket.SetSampleRate(selection, sampleRate);
        };

        return await GroupCommand(atoms, command, true, selectionType, [atomSampleRate, selectionType]);
    }

    public static async Task<bool> SetGain(AtomsGroup atoms, GainsChoice atomGain, SelectionType selectionType = SelectionType.Selected)
    {
        Gain gain = new(atomGain);
        LogManager.WriteAll($"Setting gain of {gain?.EnglishName} to all Atoms in Atom Group {atoms?.Index + 1}", "", LogMessageType.Command | LogMessageType.Info, methodName: "SetGain");
        Func<Atom, GainsChoice, SelectionType, Task<bool>> command = (x, gain, selection) =>
        {
            x.LastAtomCommandSent = AtomSocket.AtomCommand.SetGain;
            return x.AtomSocket.SetGain(selection, gain);
        };

        return await GroupCommand(atoms, command, true, selectionType, [atomGain, selectionType]);
    }

    public static async Task ResetAtomWifi(AtomsGroup atoms)
    {
        foreach (Atom atom in atoms?.AtomsCollection.GetList())
        {
            // Each reset is awaited before the next starts, so the resets run one after another,
            // not in parallel.
            await ResetAtomWifi(atom);
        }
    }

    public static async Task ResetAtomWifi(NetworkInterfacesGroup networkInterfacesGroup)
    {
        foreach (NetworkInterface networkInterface in networkInterfacesGroup?.NetworkInterfacesCollection.GetList())
        {
            // Null entries are skipped instead of being passed to the single-interface overload.
            if (networkInterface is null) continue;
            await ResetAtomWifi(networkInterface);
        }
    }

}
