using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;
using Itenso.TimePeriod;
using static Pritarix.Standard.Atoms.Models.BaseAtomObject;
using System.Threading.Tasks;
using System.Linq;

namespace Pritarix.Standard.Atoms.Services
{
	public static partial class AtomsCommand
	{
		public async static Task<bool> DownloadFilesData(Atom atom, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Downloading Files from Atom {atom?.SerialNumber}");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
				return await x.AtomSocket.GetFilesData(selection, timePeriod);
			}

			bool value = await Command(atom, func, true, selectionType, selectionType, timePeriodCollection);
			atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
			return value;
		}

		public async static Task<bool> DownloadFilesData(AtomsGroup atoms, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Downloading Files from {atoms?.Name}");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
				return await x.AtomSocket.GetFilesData(selection, timePeriod);
			}

			return await GroupCommand(atoms, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DownloadFilesData(NetworkInterface networkInterface, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Downloading Files from Atoms connected to Network Interface with IP {networkInterface.AdapterIP}");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
				return await x.AtomSocket.GetFilesData(selection, timePeriod);
			}

			return await NetworkInterfaceCommand(networkInterface, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DownloadFilesData(NetworkInterfacesGroup networkInterfacesGroup, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Downloading Files from Atoms connected to Network Interface");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
				return await x.AtomSocket.GetFilesData(selection, timePeriod);
			}

			return await NetworkInterfacesGroupCommand(networkInterfacesGroup, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DownloadFilesData(PC pc, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Downloading Files from Atoms connected to PC");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.FileData;
				return await x.AtomSocket.GetFilesData(selection, timePeriod);
			}

			return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DeleteFile(Atom atom, AtomFile atomFile, SelectionType selectionType = SelectionType.None)
		{
			LogManager.WriteAll($"Deleting File {atomFile?.OriginalRootNameAsString} in Atom {atom?.SerialNumber}");

			async Task<bool> func(Atom x, AtomFile file, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteFile;
				return await x.AtomSocket.DeleteFile(file, selection);
			}

			bool value = await Command(atom, func, true, selectionType, atomFile, selectionType);
			atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
			return value;
		}

		public async static Task<bool> DeleteDirectory(Atom atom, AtomDirectory atomDirectory, SelectionType selectionType = SelectionType.None)
		{
			LogManager.WriteAll($"Deleting Directory {atomDirectory?.OriginalNameAsString} in Atom {atom?.SerialNumber}");

			async Task<bool> func(Atom x, AtomDirectory directory, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteDirectory;
				return await x.AtomSocket.DeleteDirectory(directory, selection);
			}

			bool value = await Command(atom, func, true, selectionType, atomDirectory, selectionType);
			atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
			return value;
		}

		public async static Task<bool> DeleteDirectories(Atom atom, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Deleting Directories in Atom {atom?.SerialNumber}");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteDirectory;
				return await x.AtomSocket.DeleteDirectories(selection, timePeriod);
			}

			bool value = await Command(atom, func, true, selectionType, selectionType, timePeriodCollection);
			atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
			return value;
		}

		public async static Task<bool> DeleteDirectories(AtomsGroup atoms, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Deleting Directories in {atoms?.Name}");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteDirectory;
				return await x.AtomSocket.DeleteDirectories(selection, timePeriod);
			}

			return await GroupCommand(atoms, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DeleteDirectories(NetworkInterface networkInterface, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Deleting Directories in all Atoms connected to Network Interface with IP {networkInterface.AdapterIP}");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteDirectory;
				return await x.AtomSocket.DeleteDirectories(selection, timePeriod);
			}

			return await NetworkInterfaceCommand(networkInterface, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DeleteDirectories(NetworkInterfacesGroup networkInterfacesGroup, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Deleting Directories in all Atoms connected to a Network Interface");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.DeleteDirectory;
				return await x.AtomSocket.DeleteDirectories(selection, timePeriod);
			}

			return await NetworkInterfacesGroupCommand(networkInterfacesGroup, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> DeleteDirectories(PC pc, SelectionType selectionType = SelectionType.None,
			TimePeriodCollection timePeriodCollection = null)
		{
			LogManager.WriteAll($"Deleting Directories in all Atoms connected to this PC");

			async Task<bool> func(Atom x, SelectionType selection, TimePeriodCollection timePeriod)
			{
				return await x.AtomSocket.DeleteDirectories(selection, timePeriod);
			}

			return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, func, true, selectionType, selectionType, timePeriodCollection);
		}

		public async static Task<bool> Beep(Atom atom, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.Beep;
				return await x.AtomSocket.Beep(selection);
			}

			bool value = await Command(atom, func, true, selectionType, selectionType);
			atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
			return value;
		}

		public async static Task<bool> Beep(AtomsGroup atoms, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.Beep;
				return await x.AtomSocket.Beep(selection);
			}

			return await GroupCommand(atoms, func, true, selectionType, selectionType);
		}

		public async static Task<bool> Beep(NetworkInterface networkInterface, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.Beep;
				return await x.AtomSocket.Beep(selection);
			}

			return await NetworkInterfaceCommand(networkInterface, func, true, selectionType, selectionType);
		}

		public async static Task<bool> Beep(NetworkInterfacesGroup networkInterfacesGroup, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.Beep;
				return await x.AtomSocket.Beep(selection);
			}

			return await NetworkInterfacesGroupCommand(networkInterfacesGroup, func, true, selectionType, selectionType);
		}

		public async static Task<bool> Beep(PC pc, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.Beep;
				return await x.AtomSocket.Beep(selection);
			}

			return await NetworkInterfacesGroupCommand(pc.NetworkInterfacesGroup, func, true, selectionType, selectionType);
		}

		public async static Task<bool> PowerOff(Atom atom, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.PowerOff;
				return await x.AtomSocket.PowerOff(selection);
			}

			bool value = await Command(atom, func, true, selectionType, selectionType);
			atom.LastAtomCommandSent = AtomSocket.AtomCommand.None;
			if (atom.AtomsGroup.AtomsCollection.Count <= 0)
			{
				atom.AtomsGroup.RemoveFromParent(false, false);
			}
			return value;
		}

		public async static Task<bool> PowerOff(AtomsGroup atoms, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.PowerOff;
				return await x.AtomSocket.PowerOff(selection);
			}

			bool value = await GroupCommand(atoms, func, true, selectionType, selectionType);
			if (atoms.AtomsCollection.Count <= 0)
			{
				atoms.RemoveFromParent(false, false);
			}
			return value;
		}

		public async static Task<bool> PowerOff(NetworkInterface networkInterface, SelectionType selectionType = SelectionType.None)
		{
			async Task<bool> func(Atom x, SelectionType selection)
			{
				x.LastAtomCommandSent = AtomSocket.AtomCommand.PowerOff;
				return await x.AtomSocket.PowerOff(selection);
			}

			bool value = await NetworkInterfaceCommand(networkInterface, func, true, selectionType, selectionType);
			foreach (AtomsGroup atoms in networkInterface.AtomsGroupsCollection.GetList())
			{
				if (atoms.AtomsCollection.Count <= 0)
				{
					atoms.RemoveFromParent(false, false);
				}
			}
			return value;
		}
	}
}
