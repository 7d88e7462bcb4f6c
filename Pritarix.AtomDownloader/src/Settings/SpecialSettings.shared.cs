/*
 * Stores hidden diagnostic modes (debug, demo and user diagnostics) as strings in the platform
 * settings store through Plugin.Settings. Each mode's Enable property is true only when the stored
 * string passes PasswordManager.VerifyPassword against that mode's fixed hash, and any exception
 * during the check counts as off. Writing an Enable property only calls SaveSettings, so a mode is
 * switched by setting its static string property. FakeDelete is kept only in memory on each
 * instance.
 */
using Pritarix.Standard.Settings;
using Pritarix.Standard.Security;

namespace Pritarix.AtomDownloader.Settings {
	public class SpecialSettings: ISpecialSettings {
		private bool _debugEnable;
		private bool _demoEnable;
		private bool _userDiagnosticsEnable;
		private bool _fakeDelete;

		/// <summary>
		/// These defaults are returned for a mode whose key has never been stored.
		/// </summary>
		private static readonly string _debugDefault = string.Empty;
		private static readonly string _demoDefault = string.Empty;
		private static readonly string _userDiagnosticsDefault = string.Empty;

		#region Constant Definitions

		/// <summary>
		/// Keys in the shared settings store; renaming one leaves any value saved under the old key
		/// unread.
		/// </summary>
		private const string _debugKey = "DebugKey";
		private const string _demoKey = "DemoKey";
		private const string _userDiagnosticsKey = "UserDiagnosticsKey";

		#endregion

		/// <summary>
		/// Fixed hashes that the stored strings are checked against; changing one changes which
		/// stored string turns its mode on.
		/// </summary>
		public static string DebugHash { get; } = "PLACEHOLDER_DEBUG_PASSWORD_HASH";
		public static string DemoHash { get; } = "PLACEHOLDER_DEMO_PASSWORD_HASH";
		public static string UserDiagnosticHash { get; }
			= "PLACEHOLDER_USER_DIAGNOSTICS_PASSWORD_HASH";

		#region Constructor

		public SpecialSettings(bool upgrateSettings) {
			this.LoadSettings();
		}

		#endregion

		public void SetDefaultSimpleMode() {
		}

		#region General Application Settings

		/// <summary>
		/// Load settings that are user specific (some values will need to call OS to determine or is stored
		/// elsewhere.) Verify and/or upgrade/update settings needed to keep UI consistent. Move some of the
		/// property here to another class if needed to accommodate development need.
		/// </summary>
		public void LoadSettings() {

		}

		/// <summary>
		/// Save settings on exit.
		/// </summary>
		public void SaveSettings() {
		}

		/// <summary>
		/// Static and stored, so every instance reads the same value and a written value survives
		/// restarts.
		/// </summary>
		public static string DebugString {
			get { return (AppSettings.GetValueOrDefault(_debugKey, _debugDefault)); }
			set { AppSettings.AddOrUpdateValue(_debugKey, value); }
		}

		public bool DebugEnable {
			get {
				var enable = false;
				try {
					// Verified again on every read, so a change to DebugString takes effect on the
					// next read without any reload.
					enable = PasswordManager.VerifyPassword(DebugString, DebugHash);
				}
				catch {
					// do nothing
				}
				return enable;
			}
			// The assigned value is not kept, so setting this property does not change what the
			// getter returns.
			set { SaveSettings(); }
		}
		public static string DemoString {
			get { return (AppSettings.GetValueOrDefault(_demoKey, _demoDefault)); }
			set { AppSettings.AddOrUpdateValue(_demoKey, value); }
		}

		public bool DemoEnable {
			get {
				var enable = false;
				try {
					enable = PasswordManager.VerifyPassword(DemoString, DemoHash);
				}
				catch {
					// do nothing
				}
				return enable;
			}
			set { SaveSettings(); }
		}

		public static string UserDiagnosticsString {
			get { return (AppSettings.GetValueOrDefault(_userDiagnosticsKey, _userDiagnosticsDefault)); }
			set { AppSettings.AddOrUpdateValue(_userDiagnosticsKey, value); }
		}
		public bool UserDiagnosticsEnable {
			get {
				var enable = false;
				try {
					enable = PasswordManager.VerifyPassword(UserDiagnosticsString, UserDiagnosticHash);
				}
				catch {
					// do nothing
				}
				return enable;
			}
			set { SaveSettings(); }
		}

		/// <summary>
		/// Held only in the field, so each new instance starts with false; SaveSettings runs after
		/// the field is updated.
		/// </summary>
		public bool FakeDelete {
			get { return _fakeDelete; }
			set {
				_fakeDelete = value;
				SaveSettings();
			}
		}

		#region Common

		public bool UpgradeSettings { get; set; }

		#endregion

		#endregion
		#region Private Properties

		/// <summary>
		/// Resolved again on each access from CrossSettings.Current, the single platform store
		/// behind every key in this class.
		/// </summary>
		private static Plugin.Settings.Abstractions.ISettings AppSettings {
			get { return Plugin.Settings.CrossSettings.Current; }
		}

		#endregion
	}
}
