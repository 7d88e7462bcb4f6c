using Pritarix.Standard.Atoms;
using Pritarix.Standard.Atoms.Models;
using System.Threading.Tasks;
using System.Threading;

namespace Pritarix.Standard.Atoms.Services
{
    public static partial class AtomsCommand
    {
        /// <summary>
        /// Sets acquisition parameters (sample rate and gain) for a group of Atoms with IP
        /// </summary>
        /// <param name="atoms">The group of Atoms to set parameters for</param>
        /// <param name="atomSampleRate">Desired sample rate</param>
        /// <param name="atomGain">Desired gain</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetAcquisitionParameters(AtomsGroup atoms, SampleRatesChoice atomSampleRate, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetAcquisitionParameters;

                return Atom.AtomSocket.SetAcquisitionParameters(selection, sampleRate, gain);
            });

            return await GroupCommand(atoms, commandHandler, true, selectionType, atomSampleRate, atomGain, selectionType);
        }

        /// <summary>
        /// Sets acquisition parameters (sample rate and gain) for all Atoms connected to Network Interface
        /// </summary>
        /// <param name="networkInterface">The Network interface to get list of Atoms from</param>
        /// <param name="atomSampleRate">Desired sample rate</param>
        /// <param name="atomGain">Desired gain</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetAcquisitionParameters(NetworkInterface networkInterface, SampleRatesChoice atomSampleRate, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetAcquisitionParameters;

                return Atom.AtomSocket.SetAcquisitionParameters(selection, sampleRate, gain);
            });

            return await NetworkInterfaceCommand(networkInterface, commandHandler, true, selectionType, atomSampleRate, atomGain, selectionType);
        }

        /// <summary>
        /// Sets acquisition parameters (sample rate and gain) for all Atoms connected to a Network Interface
        /// </summary>
        /// <param name="networkInterfacesGroup">The Network interfaces to get list of Atoms from</param>
        /// <param name="atomSampleRate">Desired sample rate</param>
        /// <param name="atomGain">Desired gain</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetAcquisitionParameters(NetworkInterfacesGroup networkInterfacesGroup, SampleRatesChoice atomSampleRate, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetAcquisitionParameters;

                return Atom.AtomSocket.SetAcquisitionParameters(selection, sampleRate, gain);
            });

            return await NetworkInterfacesGroupCommand(networkInterfacesGroup, commandHandler, true, selectionType, atomSampleRate, atomGain, selectionType);
        }

        /// <summary>
        /// Sets acquisition parameters (sample rate and gain) for all Atoms connected to PC
        /// </summary>
        /// <param name="pc">The PC to get list of Atoms from</param>
        /// <param name="atomSampleRate">Desired sample rate</param>
        /// <param name="atomGain">Desired gain</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetAcquisitionParameters(PC pc, SampleRatesChoice atomSampleRate, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetAcquisitionParameters;

                return Atom.AtomSocket.SetAcquisitionParameters(selection, sampleRate, gain);
            });

            return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, commandHandler, true, selectionType, atomSampleRate, atomGain, selectionType);
        }

        /// <summary>
        /// Sets sample rate for a single Atom
        /// </summary>
        /// <param name="atom">The Atom to set sample rate for</param>
        /// <param name="atomSampleRate">Sample rate to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetSampleRate(Atom atom, SampleRatesChoice atomSampleRate, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var sampleRateValue = new SampleRate(atomSampleRate);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting sample rate of {sampleRateValue?.EnglishName} to "
                         + $"Atom {atom?.SerialNumber}");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetSampleRate;

                return Atom.AtomSocket.SetSampleRate(selection, sampleRate);
            });

            var retValue = await Command(atom, commandHandler, true, selectionType, atomSampleRate, selectionType);
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return retValue;
        }

        /// <summary>
        /// Sets sample rate for a group of Atoms with IP
        /// </summary>
        /// <param name="atoms">The group of Atoms to set sample rate for</param>
        /// <param name="atomSampleRate">Sample rate to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetSampleRate(AtomsGroup atoms, SampleRatesChoice atomSampleRate, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetSampleRate;

                return Atom.AtomSocket.SetSampleRate(selection, sampleRate);
            });

            return await GroupCommand(atoms, commandHandler, true, selectionType, atomSampleRate, selectionType);
        }

        /// <summary>
        /// Sets the sample rate for all Atoms connected to Network Interface
        /// </summary>
        /// <param name="networkInterface">The Network interface to get list of Atoms from</param>
        /// <param name="atomSampleRate">Sample rate to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetSampleRate(NetworkInterface networkInterface, SampleRatesChoice atomSampleRate, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var sampleRateValue = new SampleRate(atomSampleRate);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting sample rate of {sampleRateValue?.EnglishName} to "
                         + $"all Atoms connected to Network Interface with IP {networkInterface.AdapterIP}");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetSampleRate;

                return Atom.AtomSocket.SetSampleRate(selection, sampleRate);
            });

            return await NetworkInterfaceCommand(networkInterface, commandHandler, true, selectionType, atomSampleRate, selectionType);
        }

        /// <summary>
        /// Sets the sample rate for all Atoms connected to a Network Interface
        /// </summary>
        /// <param name="networkInterfacesGroup">The Network interfaces to get list of Atoms from</param>
        /// <param name="atomSampleRate">Sample rate to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetSampleRate(NetworkInterfacesGroup networkInterfacesGroup, SampleRatesChoice atomSampleRate, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var sampleRateValue = new SampleRate(atomSampleRate);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting sample rate of {sampleRateValue?.EnglishName} to "
                        + $"all Atoms connected to a Network Interface");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetSampleRate;

                return Atom.AtomSocket.SetSampleRate(selection, sampleRate);
            });

            return await NetworkInterfacesGroupCommand(networkInterfacesGroup, commandHandler, true, selectionType, atomSampleRate, selectionType);
        }

        /// <summary>
        /// Sets the sample rate for all Atoms connected to this PC
        /// </summary>
        /// <param name="pc">The PC to get list of Atoms from</param>
        /// <param name="atomSampleRate">Sample rate to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetSampleRate(PC pc, SampleRatesChoice atomSampleRate, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var sampleRateValue = new SampleRate(atomSampleRate);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting sample rate of {sampleRateValue?.EnglishName} to "
                        + $"all Atoms connected to this PC");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, SampleRatesChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, sampleRate, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetSampleRate;

                return Atom.AtomSocket.SetSampleRate(selection, sampleRate);
            });

            return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, commandHandler, true, selectionType, atomSampleRate, selectionType);
        }

        /// <summary>
        /// Sets gain for a single Atom
        /// </summary>
        /// <param name="atom">Atom to send command to</param>
        /// <param name="atomGain">Gain to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetGain(Atom atom, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var gainValue = new Gain(atomGain);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting gain of {gainValue?.EnglishName} to Atom {atom?.SerialNumber}");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetGain;

                return Atom.AtomSocket.SetGain(selection, gain);
            });

            var retValue = await Command(atom, commandHandler, true, selectionType, atomGain, selectionType);
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
            return retValue;
        }

        /// <summary>
        /// Sets gain for a group of Atoms with IP
        /// </summary>
        /// <param name="atoms">The group of Atoms to send command to</param>
        /// <param name="atomGain">Gain to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetGain(AtomsGroup atoms, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetGain;

                return Atom.AtomSocket.SetGain(selection, gain);
            });

            return await GroupCommand(atoms, commandHandler, true, selectionType, atomGain, selectionType);
        }

        /// <summary>
        /// Sets the gain for all Atoms connected to Network Interface
        /// </summary>
        /// <param name="networkInterface">The Network interface to get list of Atoms from</param>
        /// <param name="atomGain">Gain to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetGain(NetworkInterface networkInterface, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var gainValue = new Gain(atomGain);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting gain of {gainValue?.EnglishName} to "
                         + $"all Atoms connected to Network Interface with IP {networkInterface.AdapterIP}");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetGain;

                return Atom.AtomSocket.SetGain(selection, gain);
            });

            return await NetworkInterfaceCommand(networkInterface, commandHandler, true, selectionType, atomGain, selectionType);
        }

        /// <summary>
        /// Sets the gain for all Atoms connected to a Network Interface
        /// </summary>
        /// <param name="networkInterfacesGroup">The Network interfaces to get list of Atoms from</param>
        /// <param name="atomGain">Gain to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetGain(NetworkInterfacesGroup networkInterfacesGroup, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var gainValue = new Gain(atomGain);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting gain of {gainValue?.EnglishName} to "
                        + $"all Atoms connected to a Network Interface");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetGain;

                return Atom.AtomSocket.SetGain(selection, gain);
            });

            return await NetworkInterfacesGroupCommand(networkInterfacesGroup, commandHandler, true, selectionType, atomGain, selectionType);
        }

        /// <summary>
        /// Sets the gain for all Atoms connected to this PC
        /// </summary>
        /// <param name="pc">The PC to get list of Atoms from</param>
        /// <param name="atomGain">Gain to set</param>
        /// <param name="selectionType">Type of selection - Selected or All</param>
        /// <returns>true if success, otherwise false</returns>
        public static async Task<bool> SetGain(PC pc, GainsChoice atomGain, BaseAtomObject.SelectionType selectionType = BaseAtomObject.SelectionType.None)
        {
            var gainValue = new Gain(atomGain);
            Pritarix.Standard.Models.Diagnostics.LogManager.WriteAll($"Setting gain of {gainValue?.EnglishName} to "
                        + $"all Atoms connected to this PC");

            var commandHandler = new System.Func<Pritarix.Standard.Atoms.Models.Atom, GainsChoice, BaseAtomObject.SelectionType, Task<bool>>((Atom, gain, selection) =>
            {
                Atom.LastAtomCommandSent = AtomSocket.AtomCommand.SetGain;

                return Atom.AtomSocket.SetGain(selection, gain);
            });

            return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, commandHandler, true, selectionType, atomGain, selectionType);
        }

        /// <summary>
        /// Resets wifi on a single Atom
        /// </summary>
        /// <param name="atom">Atom to send command to</param>
        public static async Task ResetAtomWifi(Atom atom)
        {
            atom.LastAtomCommandSent = AtomSocket.AtomCommand.RebootWifiModule;

            var retValue = atom?.GetNetworkInterface()?.AtomsDiscoveryService;
            if (retValue != null && atom != null)
            {
                if (atom?.IP != null)
                {
                    atom.IsWifiReset = true;
                    await retValue?.ResetAtomWifi(atom?.IP);
                }
            }

            atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
        }

        /// <summary>
        /// Resets Atom wifi setup to all Atoms in a group with IP
        /// </summary>
        /// <param name="atoms">The group of Atoms to reset wifi</param>
        public static async Task ResetAtomWifi(AtomsGroup atoms)
        {
            await GroupCommand(atoms, async (Atom a) => { await ResetAtomWifi(a); return true; }, false, BaseAtomObject.SelectionType.None);
        }

        /// <summary>
        /// Resets wifi on all Atoms connected to Network Interface
        /// </summary>
        /// <param name="networkInterface">The Network interface to get list of Atoms from</param>
        public static async Task ResetAtomWifi(NetworkInterface networkInterface)
        {
            var retValue = networkInterface?.AtomsDiscoveryService;
            if (retValue != null)
            {
                networkInterface.IsWifiReset = true;
                await retValue?.ResetAtomWifi(null);
            }
        }

        /// <summary>
        /// Resets wifi on all Atoms connected to a Network Interface
        /// </summary>
        /// <param name="networkInterfacesGroup">The Network interfaces to get list of Atoms from</param>
        public static async Task ResetAtomWifi(NetworkInterfacesGroup networkInterfacesGroup)
        {
            await NetworkInterfacesGroupCommand(networkInterfacesGroup, async (Atom a) => { await ResetAtomWifi(a); return true; }, false, BaseAtomObject.SelectionType.None);
        }

        /// <summary>
        /// Resets wifi on all Atoms connected to this PC
        /// </summary>
        /// <param name="pc">The PC to get list of Atoms from</param>
        public static async Task ResetAtomWifi(PC pc)
        {
            if (pc != null)
            {
                await ResetAtomWifi(pc.NetworkInterfacesGroup);
            }
        }

        public static void StartNetworkSpeedTimer(PC pc)
        {
            //Every 1 second in millisec.
            int interval = 1 * 1000;

            if (_networkSpeedTimer == null)
            {
                //Initial invoke at _t0 (1st execution), then every _tp time (interval)
                _networkSpeedTimer = new System.Threading.Timer(OnNetworkSpeedTimerTick, pc, 0, interval);
            }
            else
            {
                _networkSpeedTimer.Change(0, interval);
            }
        }

        public static void StopNetworkSpeedTimer()
        {
        }
    }
}
