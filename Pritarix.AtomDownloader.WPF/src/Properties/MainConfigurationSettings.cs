/*
 * User settings of the program (ApplicationSettingsBase, user.config): upgrade flag, version, last save time,
 * the data folder, the network adapters, the advanced/simple mode, the tabs shown, the skin and the culture.
 */

namespace Pritarix.AtomDownloader.WPF.Properties {
    internal sealed partial class MainConfigurationSettings : global::System.Configuration.ApplicationSettingsBase {

        private static MainConfigurationSettings defaultInstance = ((MainConfigurationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MainConfigurationSettings())));

        public static MainConfigurationSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeSettings {
            get {
                return ((bool)(this["UpgradeSettings"]));
            }
            set {
                this["UpgradeSettings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Version {
            get {
                return ((string)(this["Version"]));
            }
            set {
                this["Version"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSaveDateTimeUtc {
            get {
                return ((string)(this["LastSaveDateTimeUtc"]));
            }
            set {
                this["LastSaveDateTimeUtc"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MirrorRootDirectoryInPC {
            get {
                return ((string)(this["MirrorRootDirectoryInPC"]));
            }
            set {
                this["MirrorRootDirectoryInPC"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public System.Collections.Specialized.StringCollection SelectedNetworkAdaptersIP {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["SelectedNetworkAdaptersIP"]));
            }
            set {
                this["SelectedNetworkAdaptersIP"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AdvancedModeEnable {
            get {
                return ((bool)(this["AdvancedModeEnable"]));
            }
            set {
                this["AdvancedModeEnable"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowAtomTreeTab {
            get {
                return ((bool)(this["ShowAtomTreeTab"]));
            }
            set {
                this["ShowAtomTreeTab"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowCommonTimesTab {
            get {
                return ((bool)(this["ShowCommonTimesTab"]));
            }
            set {
                this["ShowCommonTimesTab"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowAtomDataGridTab {
            get {
                return ((bool)(this["ShowAtomDataGridTab"]));
            }
            set {
                this["ShowAtomDataGridTab"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowLogPageTab {
            get {
                return ((bool)(this["ShowLogPageTab"]));
            }
            set {
                this["ShowLogPageTab"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Green")]
        public Skin Skin {
            get {
                return ((Skin)(this["Skin"]));
            }
            set {
                this["Skin"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Culture {
            get {
                return ((string)(this["Culture"]));
            }
            set {
                this["Culture"] = value;
            }
        }
    }
}
