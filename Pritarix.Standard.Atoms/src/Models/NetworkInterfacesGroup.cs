/*
 * Builds and keeps up to date the set of local network adapters that sit under a PC node in a tree
 * of PC, adapters, atom groups and atoms. At construction it lists the operating system's adapters
 * and passes each through CreateNetworkInterface, which filters them and adds each accepted
 * adapter to NetworkInterfacesCollection before starting its discovery. The filters are: IPv4
 * support, adapter type, up status, an IPv4 address, the user's IP selection, and one adapter per
 * subnet. NetworkChange address events lead to AdapterAddressChanged, which re-lists adapters,
 * creates newly seen ones, restarts discovery on Linux and macOS when addresses change, and
 * removes adapters that vanished. Static settings and the static IsNetworkActive flag are shared
 * with every instance; ExitingApplication clears that flag so no further adapters are created. The
 * remaining methods push commands to the parent PC and to the children, or roll scheduling, speed
 * and selection totals up from atoms to this node.
 */
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.MVVM;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.Network;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pritarix.Standard.Helpers;

namespace Pritarix.Standard.Atoms.Models
{
	/// <summary>
	/// Tree node whose children are the NetworkInterface objects in NetworkInterfacesCollection;
	/// GetChildrenCollection and the roll-up methods below all walk that collection.
	/// </summary>
	public class NetworkInterfacesGroup : BaseAtomObject
	{
		/// <summary>
		/// Raised only from the SelectedNetworkAdaptersIP setter when the value actually changes,
		/// with a null sender and the new collection as the argument.
		/// </summary>
		public event EventHandler<StringCollection> SelectedNetworkAdaptersIPChanged;

		/// <summary>
		/// Order matters here: the settings and the IP selection must be loaded before the adapter
		/// loop, because CreateNetworkInterface filters against SelectedNetworkAdaptersIP.
		/// </summary>
		public NetworkInterfacesGroup(PC pc) : base(pc)
		{
			_pc = pc;
			DirectoriesListCommandCompleted = true;
			FilesListCommandCompleted = true;
			FilesDataCommandCompleted = true;
			CommonNetworkInterfacesGroupSettings = PcGroupSettings.CommonNetworkInterfacesGroupSettings;
			// Assigned to the field rather than the property, so neither
			// SelectedNetworkAdaptersIPChanged nor the write-back into the shared settings happens
			// during construction.
			_selectedNetworkAdaptersIP = CommonNetworkInterfacesGroupSettings.SelectedNetworkAdaptersIP;

			_defaultAtomNetworkSettings = new AtomNetworkSettings();
			// The default settings are a separate AtomNetworkSettings object filled by Copy from
			// the shared settings; only the DefaultAtomNetworkSettings setter copies values back
			// the other way.
			_defaultAtomNetworkSettings.Copy(CommonNetworkInterfacesGroupSettings);
			// No adapters exist yet, so the setter's loop over children does nothing and only the
			// flag is stored.
			DiscoverAtoms = _defaultAtomNetworkSettings.AutoDiscoverAtomsOnStart;

			_networkInterfacesCollection = new ObservableRangeCollection<NetworkInterface>();

			var adapters = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
			string ips = "";
			try
			{
				// The joined list is used only for the log line; any failure in the cast is
				// swallowed and leaves ips empty.
				var ipsList = SelectedNetworkAdaptersIP.Cast<string>().ToList();
				ips = string.Join(", ", ipsList);
			}
			catch { }

			LogManager.WriteAll($"Searching for valid network cards from user IP selection {ips}", "", LogMessageType.Information);
			// Each adapter goes through CreateNetworkInterface, which itself adds accepted
			// adapters to the collection and starts their discovery; rejected adapters are only
			// logged.
			foreach (var adapter in adapters)
				if (adapter != null)
				{
					var ni = CreateNetworkInterface(adapter);
				}

			//Subscribe when collections changes
			NetworkInterfacesCollection.CollectionChanged += OnNetworkInterfacesCollectionChanged;

			// The CollectionChanged subscription just above is made after the initial adapters
			// were added, so those first additions never reach
			// OnNetworkInterfacesCollectionChanged.
			try
			{
				// Address changes lead to AdapterAddressChanged through AddressChangedCallback; a
				// failed subscription is logged and construction continues.
				NetworkChange.NetworkAddressChanged += AddressChangedCallback;
			}
			catch (Exception ex)
			{
				LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);
			}

			try
			{
				NetworkChange.NetworkAvailabilityChanged += AvailabilityChanged;
			}
			catch (Exception ex)
			{
				LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);
			}
		}

		/// <summary>
		/// Applies the acceptance rules in a fixed order and returns null at the first rule that
		/// fails. On success it adds the new interface to the collection, logs it and starts
		/// DiscoverByEthernet; that task is not awaited here.
		/// </summary>
		private NetworkInterface CreateNetworkInterface(System.Net.NetworkInformation.NetworkInterface adapter)
		{
			// IsNetworkActive is static, so after any group's ExitingApplication no group creates
			// adapters, either at construction or from AdapterAddressChanged.
			if (!IsNetworkActive)
				return null;

			if (!adapter.Supports(NetworkInterfaceComponent.IPv4))
			{
				LogManager.WriteAll($"Adapter '{adapter.Name}' described as '{adapter.Description}' does not support IP4. This Adapter will not be used.", "", LogMessageType.Information);
				return null;
			}

			// On Linux the type test is skipped and any adapter type passes; on other systems only
			// Wi-Fi and Ethernet adapters pass.
			if(!OSVersions.isLinux() && adapter.NetworkInterfaceType != NetworkInterfaceType.Wireless80211 && adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
			{
				LogManager.WriteAll($"Adapter '{adapter.Name}' described as '{adapter.Description}' is not a Wireless 80211 or Ethernet adapter. This Adapter will not be used.", "", LogMessageType.Information);
				return null;
			}

			if (adapter.OperationalStatus != OperationalStatus.Up)
			{
				LogManager.WriteAll($"Adapter '{adapter.Name}' described as '{adapter.Description}' is not up and cannot transmit data packets. This Adapter will not be used.", "", LogMessageType.Information);
				Trace.WriteLine($"Adapter '{adapter.Name}' described as '{adapter.Description}' is not up and cannot transmit data packets. This Adapter will not be used.");
				return null;
			}

			var ipProp = adapter.GetIPProperties();
			string adapterIp = "";
			foreach (var ep in ipProp.UnicastAddresses)
				if (ep != null && ep.Address.AddressFamily == AddressFamily.InterNetwork)
				{
					adapterIp = ep.Address.ToString();
					break;
				}

			// Reached when the adapter has no IPv4 unicast address, since adapterIp then keeps its
			// empty starting value.
			if (adapterIp == null || adapterIp == "")
			{
				LogManager.WriteAll($"Adapter '{adapter.Name}' described as '{adapter.Description}' does not have a valid IP 4. This Adapter will not be used.", "", LogMessageType.Information);
				Trace.WriteLine($"Adapter '{adapter.Name}' described as '{adapter.Description}' does not have a valid IP 4. This Adapter will not be used.");
				return null;
			}

			// A null or empty selection applies no filter at all. Otherwise the adapter passes if
			// any entry is one of the three wildcard strings, or if
			// IpAddresses.IsAddressOnSubnet(adapterIp, entry) holds. An exception inside the loop
			// leaves isValid false, so the adapter is rejected.
			if (SelectedNetworkAdaptersIP != null && SelectedNetworkAdaptersIP.Count > 0)
			{
				bool isValid = false;

				try
				{
					foreach (string ip in SelectedNetworkAdaptersIP)
					{
						if (ip != null)
						{
							if (ip == "*" || ip == "255.255.255.255" || ip == "All")
							{
								isValid = true;
								break;
							}

							if (IpAddresses.IsAddressOnSubnet(adapterIp, ip))
							{
								isValid = true;
								break;
							}
						}
					}
				}
				catch { }

				if (!isValid)
				{
					string ips = "";
					try
					{
						var ipsList = SelectedNetworkAdaptersIP.Cast<string>().ToList();
						ips = string.Join(", ", ipsList);

						var str = $"IP {adapterIp} for Adapter '{adapter.Name}' described as '{adapter.Description}' was not selected by user. Only adapters with IP {ips} have been selected. This Adapter will not be used.";
						LogManager.WriteAll(str, "", LogMessageType.Information);
						Trace.WriteLine(str);
					}
					catch
					{
						LogManager.WriteAll($"IP {adapterIp} for Adapter '{adapter.Name}' described as '{adapter.Description}' was not selected by user. This Adapter will not be used.", "", LogMessageType.Information); 
					}
					return null;
				}
			}

			try
			{
				foreach (var x in NetworkInterfacesCollection.GetList())
					if (x != null && IpAddresses.IsAddressOnSubnet(adapterIp, x.AdapterIP) && !OSVersions.isOSX())
					{
						LogManager.WriteAll($"IP {adapterIp} for Adapter '{adapter.Name}' described as '{adapter.Description}' is on the same subnet as adapter with IP {x.AdapterIP} already used by application. Only one Adapter from same subnet can be used. This Adapter will not be used.", "", LogMessageType.Information);
						Trace.WriteLine($"IP {adapterIp} for Adapter '{adapter.Name}' described as '{adapter.Description}' is on the same subnet as adapter with IP {x.AdapterIP} already used by application. Only one Adapter from same subnet can be used. This Adapter will not be used.");
						return null;
					}
			}
			catch { }

			//Got its gateway.
			string adapterGatewayIp = "";
			System.Net.IPAddress adapterGateway = null;
			System.Net.IPAddress dhcp = null;

			// Only the first gateway and the first DHCP server address are kept; without any, the
			// strings stay empty and the address objects stay null.
			if (ipProp != null)
			{
				if (ipProp.GatewayAddresses?.Count > 0)
				{
					adapterGateway = ipProp?.GatewayAddresses?.FirstElement()?.Address;
					adapterGatewayIp = adapterGateway?.ToString();
				}
			}

			string dhcpServerIp = "";
			if (ipProp != null && ipProp.DhcpServerAddresses.Count > 0)
			{
				dhcp = ipProp?.DhcpServerAddresses?.FirstElement();
				dhcpServerIp = dhcp?.ToString();
			}

			// Identity string used by GetNetworkInterface: on macOS the adapter Id, elsewhere the
			// physical address bytes as two-digit uppercase hex joined by colons, e.g. bytes
			// 0x00,0x1A,0x2B give "00:1A:2B". AdapterAddressChanged builds it the same way, and
			// the two formats must stay identical for existing adapters to be found again.
			string ad;
			if (OSVersions.isOSX())
			{
				ad = adapter.Id;
			}
			else
			{
				var originalAddress = adapter.GetPhysicalAddress();
				var addressBytes = originalAddress?.GetAddressBytes();
				ad = addressBytes == null ? "" : string.Join(":", addressBytes.Select(c => c.ToString("X2")).ToArray());
			}

			// The group is passed as the parent; the ?? "" fallbacks keep the string fields
			// non-null even when a gateway or DHCP lookup produced null.
			var networkInterface = new NetworkInterface(this)
			{
				AdapterIP = adapterIp,
				AdapterName = adapter.Name,
				Description = adapter.Description,
				MacAddress = ad ?? "",
				GatewayIP = adapterGatewayIp ?? "",
				GatewayIPAddress = adapterGateway ?? null,
				DhcpServerIp = dhcpServerIp ?? "",
				DhcpServerAddress = dhcp ?? null,
				IsWireless = adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211,
				SpeedInBitsPerSecond = adapter.Speed
			};

			// Once added, this adapter's IP takes part in the one-per-subnet check for every
			// adapter considered after it.
			NetworkInterfacesCollection.Add(networkInterface);

			var wifi = networkInterface.IsWireless ? "WiFi " : "";
			LogManager.WriteAll($"{wifi}Adapter '{networkInterface?.AdapterName}' described as '{networkInterface?.Description}' with IP {networkInterface?.AdapterIP} and MacAddress {networkInterface?.MacAddress} is selected to discover Atom", "", LogMessageType.Information);
			Trace.WriteLine($"{wifi}Adapter '{networkInterface?.AdapterName}' described as '{networkInterface?.Description}' with IP {networkInterface?.AdapterIP} and MacAddress {networkInterface?.MacAddress} is selected to discover Atom");

			networkInterface?.DiscoverByEthernet();
			return networkInterface;
		}

		bool _discoverAtoms = true;

		/// <summary>
		/// The setter pushes the value to every child present at that moment, whether or not
		/// SetProperty reported a change.
		/// </summary>
		public bool DiscoverAtoms
		{
			get => _discoverAtoms;
			set
			{
				SetProperty(ref _discoverAtoms, value);
				foreach (var netInterface in NetworkInterfacesCollection.GetList())
					if (netInterface != null)
						netInterface.DiscoverAtoms = _discoverAtoms;
			}
		}

		public IPcGroupSettings PcGroupSettings => PC.PcGroupSettings;
		/// <summary>
		/// Static, so every instance shares it, and each constructor overwrites it with its own
		/// PC's settings.
		/// </summary>
		public static INetworkInterfacesGroupSettings CommonNetworkInterfacesGroupSettings { get; set; }

		ObservableRangeCollection<NetworkInterface> _networkInterfacesCollection;
		/// <summary>
		/// The getter creates an empty collection on first use, so callers reading the property do
		/// not get null from it.
		/// </summary>
		public ObservableRangeCollection<NetworkInterface> NetworkInterfacesCollection
		{
			get {
				if (_networkInterfacesCollection == null)
					_networkInterfacesCollection = new ObservableRangeCollection<NetworkInterface>();
				return _networkInterfacesCollection;
			}
			set => SetProperty(ref _networkInterfacesCollection, value);
		}

		private PC _pc;
		public PC PC
		{
			get => _pc;
			set => SetProperty(ref _pc, value);
		}

		StringCollection _selectedNetworkAdaptersIP = new StringCollection();
		/// <summary>
		/// On a real change the setter raises SelectedNetworkAdaptersIPChanged and then stores the
		/// value in the shared settings. Adapters already accepted are not filtered again here.
		/// </summary>
		public StringCollection SelectedNetworkAdaptersIP
		{
			get => _selectedNetworkAdaptersIP;
			set
			{
				if (SetProperty(ref _selectedNetworkAdaptersIP, value))
				{
					SelectedNetworkAdaptersIPChanged?.Invoke(null, _selectedNetworkAdaptersIP);
					CommonNetworkInterfacesGroupSettings.SelectedNetworkAdaptersIP = value;
				}
			}
		}

		AtomNetworkSettings _defaultAtomNetworkSettings;
		/// <summary>
		/// On a real change the new object is copied into the shared settings through Copy; the
		/// shared settings object itself is not replaced.
		/// </summary>
		public AtomNetworkSettings DefaultAtomNetworkSettings
		{
			get
			{
				return _defaultAtomNetworkSettings;
			}
			set
			{
				if (SetProperty(ref _defaultAtomNetworkSettings, value))
					CommonNetworkInterfacesGroupSettings.Copy(value);
			}
		}

		public static bool ApplicationStarting
		{
			get => _applicationStarting;
			set => _applicationStarting = value;
		}

		/// <summary>
		/// Starts true; set false by ExitingApplication, after which CreateNetworkInterface and
		/// AdapterAddressChanged return immediately.
		/// </summary>
		public static bool IsNetworkActive
		{
			get => _isNetworkActive;
			set => _isNetworkActive = value;
		}

		static bool _isNetworkActive = true;
		static bool _applicationStarting = true;

		ManualResetEvent _networkingStartingEvent;

		public ManualResetEvent NetworkingStartingEvent { get => _networkingStartingEvent; set => _networkingStartingEvent = value; }

		#region get()

		/// <summary>
		/// Marked obsolete with error set to true, so any call to it fails to compile;
		/// GetAllDescendentAtoms covers the same walk.
		/// </summary>
		[Obsolete("This method is obsolete. Use GetAllDescendentAtoms", true)]
		public IEnumerable<Atom> GetAtomsList()
		{
			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				foreach (var atomGrp in networkInterface.AtomsGroupsCollection.GetList())
					foreach (var atom in atomGrp.AtomsCollection.GetList())
						yield return atom;
		}

		/// <summary>
		/// Exact string match on AdapterIP; the first matching interface in collection order is
		/// returned.
		/// </summary>
		public NetworkInterface GetNetworkInterfaceByIP(string ip)
		{
			return NetworkInterfacesCollection.FirstElement((n) => n.AdapterIP == ip);
		}

		public NetworkInterface GetNetworkInterfaceByGatewayIP(string ip)
		{
			return NetworkInterfacesCollection.FirstElement((n) => n.GatewayIP == ip);
		}

		/// <summary>
		/// Both the identity string and the adapter name must match; AdapterAddressChanged uses
		/// this to recognise adapters it has seen before.
		/// </summary>
		public NetworkInterface GetNetworkInterface(string macAddress, string adapterName)
		{
			return NetworkInterfacesCollection.FirstElement((n) => n.MacAddress == macAddress && n.AdapterName == adapterName);
		}
		#endregion

		/// <summary>
		/// Same user-selection test as CreateNetworkInterface, logging the rejection. The
		/// one-per-subnet test here runs only on Windows, whereas CreateNetworkInterface runs it
		/// everywhere except macOS. The callers in AdapterAddressChanged run only on Linux or
		/// macOS, where this second test is skipped.
		/// </summary>
		public bool IsValidIP(string ipStr)
		{
			if (SelectedNetworkAdaptersIP != null && SelectedNetworkAdaptersIP.Count > 0)
			{
				bool isValid = false;

				try
				{
					foreach (string ip in SelectedNetworkAdaptersIP)
					{
						if (ip != null)
						{
							if (ip == "*" || ip == "255.255.255.255" || ip == "All")
							{
								isValid = true;
								break;
							}

							if (IpAddresses.IsAddressOnSubnet(ipStr, ip))
							{
								isValid = true;
								break;
							}
						}
					}
				}
				catch { }

				if (!isValid)
				{
					string ips = "";
					try
					{
						var ipsList = SelectedNetworkAdaptersIP.Cast<string>().ToList();
						ips = string.Join(", ", ipsList);

						LogManager.WriteAll($"IP {ipStr} was not selected by user. Only adapters with IP {ips} have been selected. This Adapter will not be used.", "", LogMessageType.Information); 
					}
					catch
					{ 
						LogManager.WriteAll($"IP {ipStr} was not selected by user. This Adapter will not be used.", "", LogMessageType.Information);
					}
					return false;
				}
			}

			try
			{
				if (OSVersions.isWindows())
					foreach (var x in NetworkInterfacesCollection.GetList())
							if (x != null && IpAddresses.IsAddressOnSubnet(ipStr, x.AdapterIP))
							{
								LogManager.WriteAll($"IP {ipStr} is on the same subnet as adapter with IP {x.AdapterIP} already used by application. Only one Adapter from same subnet can be used. This Adapter will not be used.", "", LogMessageType.Information); 
								return false;
							}
			}
			catch { }

			return true;
		}

		/// <summary>
		/// Applies the setting to this node, then optionally to the PC with false as its second
		/// argument and to each child with (true, false). Propagation therefore goes one way in
		/// each direction and does not come back to this node. The five methods below follow the
		/// same pattern.
		/// </summary>
		public void ScheduleCommand(bool enable, bool setChildren, bool setParents = false)
		{
			ScheduleCommand(enable);

			if (setParents)
				PC?.ScheduleCommand(enable, false);

			if (setChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.ScheduleCommand(enable, true, false);
		}

		public void EnableDiskCommand(bool enable, bool setChildren, bool setParents = false)
		{
			EnableDiskCommand(enable);

			if (setParents)
				PC?.EnableDiskCommand(enable, false);

			if (setChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.EnableDiskCommand(enable, true, false);
		}

		public void RestartAverageNetworkSpeedMeasurement(bool restartChildren, bool restartParents = false)
		{
			RestartAverageNetworkSpeedMeasurement();
			if (restartParents)
				PC?.RestartAverageNetworkSpeedMeasurement(false);
			if (restartChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.RestartAverageNetworkSpeedMeasurement(true, false);
		}

		public void ResetAverageNetworkSpeedMeasurement(bool resetChildren, bool resetParents = false)
		{
			ResetAverageNetworkSpeedMeasurement();
			if (resetParents)
				PC?.ResetAverageNetworkSpeedMeasurement(false);
			if (resetChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.ResetAverageNetworkSpeedMeasurement(true, false);
		}

		public void UpdateAverageNetworkSpeed(bool updateChildren, bool updateParents = false)
		{
			UpdateAverageNetworkSpeed();
			if (updateParents)
				PC?.UpdateAverageNetworkSpeed(false);
			if (updateChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.UpdateAverageNetworkSpeed(true, false);
		}

		public void RestartRealTimeNetworkSpeedMeasurement(bool restartChildren, bool restartParents = false)
		{
			RestartRealTimeNetworkSpeedMeasurement();
			if (restartParents)
				PC?.RestartRealTimeNetworkSpeedMeasurement(false);
			if (restartChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.RestartRealTimeNetworkSpeedMeasurement(true, false);
		}

		public void ResetRealTimeNetworkSpeedMeasurement(bool resetChildren, bool resetParents = false)
		{
			ResetRealTimeNetworkSpeedMeasurement();
			if (resetParents)
				PC?.ResetRealTimeNetworkSpeedMeasurement(false);
			if (resetChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.ResetRealTimeNetworkSpeedMeasurement(true, false);
		}

		/// <summary>
		/// Unlike its siblings, updateParents has no default, so callers must pass both flags.
		/// </summary>
		public void UpdateRealTimeNetworkSpeed(bool updateChildren, bool updateParents)
		{
			UpdateRealTimeNetworkSpeed();
			if (updateParents)
				PC?.UpdateRealTimeNetworkSpeed(false);
			if (updateChildren)
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.UpdateRealTimeNetworkSpeed(true, false);
		}

		/// <summary>
		/// Recomputes IsCommandScheduled from the bottom up. A group is scheduled if any of its
		/// atoms is, an interface if any of its groups is, and this node if any interface is. The
		/// atom loop stops at the first scheduled atom, but every group and interface is still
		/// visited so each of their flags is refreshed.
		/// </summary>
		public void UpdateCommandSchedule()
		{
			bool foundAdapterSchedule = false;

			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
				{
					bool foundGroupSchedule = false;
					foreach (AtomsGroup atomsGroup in networkInterface.AtomsGroupsCollection.GetList())
						if (atomsGroup != null)
						{
							bool foundAtomSchedule = false;
							foreach (Atom atom in atomsGroup.AtomsCollection.GetList())
								if (atom != null && atom.IsCommandScheduled)
								{
									foundAtomSchedule = true; break;
								}
							atomsGroup.IsCommandScheduled = foundAtomSchedule;

							if (atomsGroup.IsCommandScheduled)
								foundGroupSchedule = true;
						}

					networkInterface.IsCommandScheduled = foundGroupSchedule;

					if (networkInterface.IsCommandScheduled)
					{
						foundAdapterSchedule = true;
					}
				}
			IsCommandScheduled = foundAdapterSchedule;
		}

		/// <summary>
		/// A single pass that refreshes the atoms, then their groups, then the interfaces, then
		/// this node, so each level is updated before its parent. At each level the maximum speed
		/// is the sum over scheduled children. For example, a group with scheduled atoms at 100000
		/// and 50000 gets 150000, and a group with none scheduled gets DEFAULT_MAX_ATOM_SPEED.
		/// TotalConnectedAtoms counts connected atoms across all levels.
		/// </summary>
		public void UpdateActiveAtoms()
		{
			int totalIsCommandInProgress = 0;
			bool totalCommandSchedule = false;
			int totalScheduledAtom = 0;
			double totalAdaptersMaxNetworkSpeedInBytesPerSecond = 0;
			double DEFAULT_MAX_ATOM_SPEED = 153600;

			int totalConnected = 0;
			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
				{
					int totalGroupIsCommandInProgress = 0;
					bool groupCommandSchedule = false;
					int totalGroupScheduledAtoms = 0;
					double totalGroupMaxNetworkSpeedInBytesPerSecond = 0;
					int totalGroupConnected = 0;

					foreach (var atomGroup in networkInterface.AtomsGroupsCollection.GetList())
						if (atomGroup != null)
						{
							int totalAtomGroupIsCommandInProgress = 0;
							int totalAtomGroupConnected = 0;
							int totalAtomGroupScheduledAtom = 0;
							bool atomGroupCommandSchedule = false;
							double groupAtomMaxNetworkSpeedInBytesPerSecond = 0;

							foreach (var atom in atomGroup.AtomsCollection.GetList())
								if (atom != null)
								{
									atom.UpdateRealTimeNetworkSpeed();
									if (atom.IsCommandScheduled)
									{
										totalAtomGroupScheduledAtom++; groupAtomMaxNetworkSpeedInBytesPerSecond += atom.MaxNetworkSpeedInBytesPerSecond;
										atomGroupCommandSchedule = true;
									}

									if (atom.IsCommandInProgress) totalAtomGroupIsCommandInProgress++;
									if (atom.IsConnected)
									{
										totalAtomGroupConnected++; totalGroupConnected++; totalConnected++;
									}
								}

							if (atomGroup != null)
							{
								// IsCommandInProgress is only ever cleared here, when no child is
								// in progress; it is never set to true by this method.
								if (totalAtomGroupIsCommandInProgress <= 0)
								{
									atomGroup.IsCommandInProgress = false;
								}

								if (totalAtomGroupScheduledAtom == 0)
								{
									atomGroup.MaxNetworkSpeedInBytesPerSecond = DEFAULT_MAX_ATOM_SPEED;
								}
								else
								{
									atomGroup.MaxNetworkSpeedInBytesPerSecond = groupAtomMaxNetworkSpeedInBytesPerSecond;
								}
								atomGroup.TotalConnectedAtoms = totalAtomGroupConnected;
								atomGroup.UpdateRealTimeNetworkSpeed();

								atomGroup.IsCommandScheduled = atomGroupCommandSchedule;
								if (atomGroup.IsCommandScheduled)
								{
									totalGroupScheduledAtoms++; totalGroupMaxNetworkSpeedInBytesPerSecond += atomGroup.MaxNetworkSpeedInBytesPerSecond;
									groupCommandSchedule = true;
								}

								if (atomGroup.IsCommandInProgress) totalGroupIsCommandInProgress++;
							}
						}

					if (networkInterface != null)
					{
						if (totalGroupIsCommandInProgress <= 0)
						{
							networkInterface.IsCommandInProgress = false;
						}

						if (totalGroupScheduledAtoms == 0)
						{
							networkInterface.MaxNetworkSpeedInBytesPerSecond = DEFAULT_MAX_ATOM_SPEED;
						}
						else
						{
							networkInterface.MaxNetworkSpeedInBytesPerSecond = totalGroupMaxNetworkSpeedInBytesPerSecond;
						}
						networkInterface.TotalConnectedAtoms = totalGroupConnected;
						networkInterface.UpdateRealTimeNetworkSpeed();

						networkInterface.IsCommandScheduled = groupCommandSchedule;
						if (networkInterface.IsCommandScheduled)
						{
							// totalScheduledAtom counts scheduled interfaces at this level, and
							// the sum adds their already-computed maximum speeds.
							totalScheduledAtom++; totalAdaptersMaxNetworkSpeedInBytesPerSecond += networkInterface.MaxNetworkSpeedInBytesPerSecond;
							totalCommandSchedule = true;
						}

						if (networkInterface.IsCommandInProgress) totalIsCommandInProgress++;
					}
				}

			IsCommandScheduled = totalCommandSchedule;

			if (totalIsCommandInProgress <= 0)
			{
				IsCommandInProgress = false;
			}

			if (totalScheduledAtom == 0)
			{
				MaxNetworkSpeedInBytesPerSecond = DEFAULT_MAX_ATOM_SPEED;
			}
			else
			{
				MaxNetworkSpeedInBytesPerSecond = totalAdaptersMaxNetworkSpeedInBytesPerSecond;
			}

			TotalConnectedAtoms = totalConnected;

			UpdateRealTimeNetworkSpeed();
		}

		#region Remove

		/// <summary>
		/// Empties the interface's atom groups before removing it from the collection; a null
		/// argument skips the first step and goes straight to Remove.
		/// </summary>
		public void RemoveNetworkInterface(NetworkInterface networkInterface)
		{
			networkInterface?.RemoveAllAtomsGroups(false, false);
			NetworkInterfacesCollection.Remove(networkInterface);
		}

		/// <summary>
		/// All atom groups are emptied before the collection is cleared, so no interface leaves the
		/// collection still holding groups. The whole operation runs inside the delegate given to
		/// Invoker.Invoke.
		/// </summary>
		public void RemoveAllNetworkInterfaces()
		{
			LogManager.WriteAll("Removing All NetworkInterfaces", "", LogMessageType.Information);

			Pritarix.Standard.Helpers.Invoker.Invoke(() => {
				//Remove all atoms from all adapters

				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.RemoveAllAtomsGroups(false, false);

				if (NetworkInterfacesCollection == null)
					NetworkInterfacesCollection = new ObservableRangeCollection<NetworkInterface>();
				else
					NetworkInterfacesCollection.Clear();

				LogManager.WriteAll("All NetworkInterfaces Removed", "", LogMessageType.Information); 
			});
		}

		public void RemoveAllAtomsGroups()
		{
			Pritarix.Standard.Helpers.Invoker.Invoke(()=> {
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					networkInterface?.RemoveAllAtomsGroups(false, false);
			});
		}

		/// <summary>
		/// Clears the static flag, which stops adapter creation in every group, and marks each
		/// child inactive; sockets are not closed here, as that is ShutdownAllSockets' job.
		/// </summary>
		public void ExitingApplication()
		{
			IsNetworkActive = false;
			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
					networkInterface.IsActive = false;
		}
		#endregion

		public bool IsAnyAdaptersConnected()
		{
			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null && networkInterface.IsConnected)
					return true;
			return false;
		}

		/// <summary>
		/// The array is sized to the collection's count before the loop, and only interfaces with a
		/// discovery service get a task, so Take(totalTasks) passes only the filled slots to
		/// WhenAll. Task.Run with a lambda returning a Task is unwrapped, so WhenAll waits for the
		/// shutdowns themselves and they run in parallel. If the loop throws, the error is logged
		/// and any tasks already started are still awaited.
		/// </summary>
		public async Task ShutdownAllSockets()
		{
			LogManager.WriteAll($"-------------ShutdownAllSockets on all adapters--------------", "", LogMessageType.Information);
			int totalTasks = 0;
			var tasks = new Task[NetworkInterfacesCollection.Count];
			try
			{
				foreach (var networkInterface in NetworkInterfacesCollection.GetList())
					if (networkInterface != null && networkInterface.AtomsDiscoveryService != null)
					{
						tasks[totalTasks++] = Task.Run(() => networkInterface?.AtomsDiscoveryService?.ShutdownAllSockets());
					}
			}
			catch (Exception ex)
			{
				LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);
			}

			if (totalTasks > 0)
				await Task.WhenAll(tasks.Take(totalTasks));

			LogManager.WriteAll($"-------------ShutdownAllSockets on all adapters finished--------------", "", LogMessageType.Information);
		}

		#region Events

		private void OnNetworkInterfacesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e is null)
			{
				return;
			}
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
						foreach (NetworkInterface networkInterface in e.NewItems)
						{
							var net = NetworkInterfacesCollection?.FirstElement((x) => { return x.Equals(networkInterface); });
						}
					break;
				case NotifyCollectionChangedAction.Remove:
					var newNetworkInterfacesCollection = e.OldItems;
					break;
				case NotifyCollectionChangedAction.Replace:
					break;
				case NotifyCollectionChangedAction.Move:
					break;
				case NotifyCollectionChangedAction.Reset:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Hands the update to Invoker.Invoke as an async delegate; the callback itself returns
		/// without awaiting AdapterAddressChanged.
		/// </summary>
		void AddressChangedCallback(object sender, EventArgs e)
		{
			Trace.WriteLine("AddressChangedCallback");

			Pritarix.Standard.Helpers.Invoker.Invoke(async () => { await AdapterAddressChanged(); });
		}

		/// <summary>
		/// Two passes over a single listing of the adapters. The first pass handles each adapter
		/// that supports IPv4, is Wi-Fi or Ethernet, and is up: unknown adapters go to
		/// CreateNetworkInterface, and known ones are checked for an IP change. Errors for one
		/// adapter are logged as Critical and the loop moves on to the next. The second pass
		/// removes interfaces whose identity string no longer appears among any listed adapter. On
		/// Windows a known adapter is only logged.
		/// </summary>
		public async Task AdapterAddressChanged()
		{
			if (!IsNetworkActive)
				return;

			var adapters = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

			foreach (var adapter in adapters)
			{
				try
				{
					string mac = "";
					if (OSVersions.isOSX())
					{
						mac = adapter.Id;
					}
					else
					{
						var originalAddress = adapter.GetPhysicalAddress();
						var addressBytes = originalAddress?.GetAddressBytes();
						mac = addressBytes == null ? "" : string.Join(":", addressBytes.Select(c => c.ToString("X2")).ToArray());
					}

					if (!adapter.Supports(NetworkInterfaceComponent.IPv4))
					{
						var msg2 = $"Adapter {adapter.Name} with mac address {mac} does mot support IP4";
						LogManager.WriteAll(msg2, "", LogMessageType.Information);
						continue;
					}

					if (adapter.NetworkInterfaceType != NetworkInterfaceType.Wireless80211 && adapter.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
					{
						var msg2 = $"Adapter {adapter.Name} with mac address {mac} is not Wireless80211 or Ethernet";
						LogManager.WriteAll(msg2, "", LogMessageType.Information);
						continue;
					}

					if (adapter.OperationalStatus != OperationalStatus.Up)
					{
						var msg2 = $"Adapter {adapter.Name} with mac address {mac} is not up";
						Trace.WriteLine(msg2);
						LogManager.WriteAll(msg2, "", LogMessageType.Information);
						continue;
					}

					// Looks the adapter up by identity string and name together, so a renamed
					// adapter with the same hardware address is treated as new here.
					var netInterface = GetNetworkInterface(mac, adapter.Name);

					if (netInterface == null)
					{
						var msg2 = $"Adapter {adapter.Name} with same mac address {mac} did not exist before so CreateNetworkInterface";
						Trace.WriteLine(msg2);
						LogManager.WriteAll(msg2, "", LogMessageType.Information);
						CreateNetworkInterface(adapter);
						continue;
					}

					var msg = $"Adapter {adapter.Name} with mac address {mac} existed before";
					Trace.WriteLine(msg);
					LogManager.WriteAll(msg, "", LogMessageType.Information);

					var ipProp = adapter.GetIPProperties();
					// Starts as null, unlike in CreateNetworkInterface, so an adapter that has
					// lost its IPv4 address yields null; this differs from the stored IP and leads
					// to the null check in the else branch.
					string adapterIp = null;
					foreach (var ep in ipProp.UnicastAddresses)
						if (ep != null && ep.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							adapterIp = ep.Address.ToString();
							Trace.WriteLine($"Adapter IP= {adapterIp}");
							break;
						}

					if (netInterface.AdapterIP == adapterIp)
					{
						msg = $"Adapter {adapter.Name} with mac address {mac} existed before with same IP {adapterIp}";
						Trace.WriteLine(msg);
						LogManager.WriteAll(msg, "", LogMessageType.Information);

						// On Linux the condition is always true, so sockets are shut and discovery
						// restarted even when the IP did not change. On macOS this happens only
						// when the interface is not connected.
						if (OSVersions.isLinux() || OSVersions.isOSX())
						{
							if ((!netInterface.IsConnected && OSVersions.isOSX()) || !OSVersions.isOSX())
							{
								msg = $"ShutdownAllSockets on Adapter {adapter.Name} with mac address {mac} and same IP {adapterIp}";
								Trace.WriteLine(msg);
								LogManager.WriteAll(msg, "", LogMessageType.Information);
								await netInterface.AtomsDiscoveryService.ShutdownAllSockets();

								// Discovery restarts only if the IP still passes the user
								// selection; otherwise the interface stays in the collection with
								// its sockets shut.
								if (IsValidIP(adapterIp))
								{
									msg = $"DiscoverByEthernet on Adapter {adapter.Name} with mac address {mac} and same IP {adapterIp}";
									Trace.WriteLine(msg);
									LogManager.WriteAll(msg, "", LogMessageType.Information);
									await netInterface.DiscoverByEthernet();
								}
							}
						}
					}
					else
					{
						msg = $"Adapter {adapter.Name} with mac address {mac} existed before with different IP {netInterface.AdapterIP} and now with IP {adapterIp}";
						Trace.WriteLine(msg);
						LogManager.WriteAll(msg, "", LogMessageType.Information);

						if (OSVersions.isLinux() || OSVersions.isOSX())
						{
							// When the adapter now has no IPv4 address nothing happens, and the
							// interface keeps its old AdapterIP.
							if (adapterIp != null)
							{
								msg = $"AdapterAddressChanged: ShutdownAllSockets on Adapter {adapter.Name} with mac address {mac} and IP {netInterface.AdapterIP}";
								Trace.WriteLine(msg);
								LogManager.WriteAll(msg, "", LogMessageType.Information);
								await netInterface.AtomsDiscoveryService.ShutdownAllSockets();

								// Stored after the old sockets are shut and before IsValidIP, so
								// the earlier log line shows the old IP and later lookups by IP
								// find the new one.
								netInterface.AdapterIP = adapterIp;

								if (IsValidIP(adapterIp))
								{
									msg = $"AdapterAddressChanged: DiscoverByEthernet on Adapter {adapter.Name} with mac address {mac} and IP {netInterface.AdapterIP}";
									Trace.WriteLine(msg);
									LogManager.WriteAll(msg, "", LogMessageType.Information);
									await netInterface.DiscoverByEthernet();
								}
								else
								{
									msg = $"Adapter {adapter.Name} with mac address {mac} and IP {adapterIp} does not have a valid IP for Atom communication";
									Trace.WriteLine(msg);
									LogManager.WriteAll(msg, "", LogMessageType.Information);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					var msg = $"Exception when PC network adapter address changed {ex.Message}";
					LogManager.WriteAll(msg, ex.StackTrace, LogMessageType.Critical);
				}

			}

			// Matches by identity string only, against every listed adapter, including ones
			// skipped above for being down or of another type. An interface is removed only when
			// its hardware address has disappeared entirely.
			foreach (var netInterface in NetworkInterfacesCollection.GetList())
				if (netInterface != null)
				{
					bool found = false;
					foreach (var adapter in adapters)
					{
						if (adapter != null)
						{
							string mac = null;
							if (OSVersions.isOSX())
							{
								mac = adapter.Id;
							}
							else
							{
								var originalAddress = adapter.GetPhysicalAddress();
								var addressBytes = originalAddress?.GetAddressBytes();
								mac = addressBytes == null ? "" : string.Join(":", addressBytes.Select(c => c.ToString("X2")).ToArray());
							}

							if (netInterface.MacAddress == mac)
							{
								found = true;
								break;
							}
						}
					}

					if (!found)
					{
						var msg2 = $"Adapter '{netInterface.AdapterName}' described as '{netInterface.Description}' with IP {netInterface.AdapterIP} was disconnected or disable in PC";
						Trace.WriteLine(msg2);
						LogManager.WriteAll(msg2, "", LogMessageType.Information);

						// Sockets are shut before the interface and its atom groups are removed
						// from the collection.
						await netInterface.AtomsDiscoveryService.ShutdownAllSockets();
						RemoveNetworkInterface(netInterface);
					}
				}


		}

		/// <summary>
		/// Only logs the new availability; adapters are not added, removed or changed here.
		/// </summary>
		private void AvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			if (e != null)
			{
				if (e.IsAvailable)
				{
					LogManager.WriteAll("AvailabilityChanged: Network Is Available", "", LogMessageType.Information);
				}
				else
				{
					LogManager.WriteAll("AvailabilityChanged: Network Is Not Available", "", LogMessageType.Information);
				}
			}
		}

		#endregion

		#region TreeView

		/// <summary>
		/// Returns the live collection itself rather than a copy.
		/// </summary>
		public override IEnumerable<BaseAtomObject> GetChildrenCollection()
		{
			return NetworkInterfacesCollection;
		}
		/// <summary>
		/// Iterator method: nothing runs until the result is enumerated, and each interface's atoms
		/// are yielded in collection order.
		/// </summary>
		public override IEnumerable<Atom> GetAllDescendentAtoms()
		{
			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
			{
				foreach (var atom in networkInterface.GetAllDescendentAtoms().GetList())
					yield return atom;
			}

		}

		public override bool IsAtomExist(Atom atomQuey)
		{
			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface is NetworkInterface networkInterface1 && networkInterface != null)
					if (networkInterface1.IsAtomExist(atomQuey))
						return true;
			return false;
		}

		/// <summary>
		/// An empty collection counts as completed. Any child not completed gives false at once. A
		/// non-empty collection holding only null entries gives false, because totalCount stays 0.
		/// </summary>
		public override bool IsFilesListCompleted()
		{ 
			int totalCount = 0;
			
			if(NetworkInterfacesCollection.Count <= 0)
				return true;

			foreach (var networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
				{
					if (!networkInterface.IsFilesListCompleted())
						return false;
					totalCount++;
				}

			if (totalCount <= 0)
				return false;
			return true;
		}

		public override bool IsObjectExistInParentCollection()
		{
			return true;
		}

		/// <summary>
		/// Calls Select on each child first, then sums the children's counts and sizes into this
		/// node. The Download bit of selectionType decides both whether the downloaded and
		/// not-downloaded totals are kept and which rule sets the three-state Selected. With an
		/// empty collection every counter is zeroed and Selected becomes false.
		/// </summary>
		public override bool? Select(Itenso.TimePeriod.TimePeriodCollection timePeriodCollection, SelectionType selectionType)
		{
			bool selectionCheck = (selectionType & SelectionType.Download) == SelectionType.Download;

			if (NetworkInterfacesCollection.Count <= 0)
			{
				Selected = false;
				SelectedFilesCount = 0;
				SelectedFilesSizeInBytes = 0;

				if (selectionCheck)
				{
					SelectedFilesDownloadedCount = 0;
					SelectedFilesDownloadedSizeInBytes = 0;
					SelectedFilesNotDownloadedCount = 0;
					SelectedFilesNotDownloadedSizeInBytes = 0;
				}
				return false;
			}

			//NetInterface>>AtomsGroup>>Atom
			decimal totalSelectedCount = 0;
			decimal totalSize = 0;
			decimal totalSelectedDownloadedFilesCount = 0;
			decimal totalSelectedDownloadedSizeInBytes = 0;
			decimal totalSelectedNotDownloadedFilesCount = 0;
			decimal totalSelectedNotDownloadedSizeInBytes = 0;

			foreach (NetworkInterface networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
				{
					networkInterface.Select(timePeriodCollection, selectionType);
					totalSelectedCount += networkInterface.SelectedFilesCount;
					totalSize += networkInterface.SelectedFilesSizeInBytes;

					if (selectionCheck)
					{
						totalSelectedDownloadedFilesCount += networkInterface.SelectedFilesDownloadedCount;
						totalSelectedDownloadedSizeInBytes += networkInterface.SelectedFilesDownloadedSizeInBytes;
						totalSelectedNotDownloadedFilesCount += networkInterface.SelectedFilesNotDownloadedCount;
						totalSelectedNotDownloadedSizeInBytes += networkInterface.SelectedFilesNotDownloadedSizeInBytes;
					}
				}

			SelectedFilesCount = totalSelectedCount;
			SelectedFilesSizeInBytes = totalSize;

			if (selectionCheck)
			{
				SelectedFilesDownloadedCount = totalSelectedDownloadedFilesCount;
				SelectedFilesDownloadedSizeInBytes = totalSelectedDownloadedSizeInBytes;
				SelectedFilesNotDownloadedCount = totalSelectedNotDownloadedFilesCount;
				SelectedFilesNotDownloadedSizeInBytes = totalSelectedNotDownloadedSizeInBytes;

				//Check if something is selected in download for Selected = true
				if (totalSelectedCount == 0 || totalSelectedDownloadedFilesCount == totalSelectedCount)
				{
					Selected = false;
				}
				else if (totalSelectedNotDownloadedFilesCount == totalSelectedCount)
				{
					Selected = true;
				}
				else
				{
					Selected = null;
				}
			}
			else
			{
				//Check if everything is selected in file selection for Selected = true
				if (TotalFiles == totalSelectedCount)
				{
					Selected = true;
				}
				else if (totalSelectedCount > 0)
				{
					Selected = null;
				}
				else
				{
					Selected = false;
				}
			}
			return Selected;
		}

		/// <summary>
		/// Gives true only when every entry in the collection returned true; null entries are
		/// counted in Count but never in selectCount, so any null entry prevents true. Results
		/// true, null, false give null; results true, true, false give false, because only a
		/// partial child yields null.
		/// </summary>
		public override bool? SelectAtom(Itenso.TimePeriod.TimePeriodCollection timePeriodCollection)
		{
			if (NetworkInterfacesCollection.Count <= 0)
			{
				Selected = false;
				return false;
			}

			decimal selectCount = 0;
			bool atoGrpPartialSelecion = false;

			foreach (NetworkInterface networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
				{
					var isSel = networkInterface.SelectAtom(timePeriodCollection);
					if (isSel == true)
					{
						selectCount++;
					}
					else if (isSel == null)
						atoGrpPartialSelecion = true;
				}

			if (selectCount == NetworkInterfacesCollection.Count)
				Selected = true;
			else if (atoGrpPartialSelecion)
				Selected = null;
			else
				Selected = false;
			return Selected;
		}

		/// <summary>
		/// Returns early only when already fully unselected; a true or null state is pushed down to
		/// every child and then cleared.
		/// </summary>
		public override void UnselectAtom()
		{
			if (Selected == false)
				return;

			foreach (NetworkInterface networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
					networkInterface.UnselectAtom();

			Selected = false;
		}

		/// <summary>
		/// Skips work only when Selected is false and IsSelectionCountClear also holds, so leftover
		/// counts are still cleared. The downloaded and not-downloaded counters are reset only when
		/// the Download bit is set.
		/// </summary>
		public override void Unselect(SelectionType selectionType)
		{
			if (Selected == false && IsSelectionCountClear(selectionType))
				return;

			foreach (NetworkInterface networkInterface in NetworkInterfacesCollection.GetList())
				if (networkInterface != null)
					networkInterface.Unselect(selectionType);

			if ((selectionType & SelectionType.Download) == SelectionType.Download)
			{
				SelectedFilesDownloadedCount = 0;
				SelectedFilesDownloadedSizeInBytes = 0;
				SelectedFilesNotDownloadedSizeInBytes = 0;
				SelectedFilesNotDownloadedCount = 0;
			}

			SelectedFilesCount = 0;
			SelectedFilesSizeInBytes = 0;

			Selected = false;
		}
		#endregion
	}
}
