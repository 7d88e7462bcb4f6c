/*
 * User settings of the special modes (ApplicationSettingsBase, user.config): the codes typed for the
 * debug, demo and user diagnostics modes, checked by SpecialSettings, and the demo's fake delete.
 */

namespace Pritarix.AtomDownloader.WPF.Properties {
    internal sealed partial class SpecialConfigurationSettings : global::System.Configuration.ApplicationSettingsBase {

        private static SpecialConfigurationSettings defaultInstance = ((SpecialConfigurationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SpecialConfigurationSettings())));

        public static SpecialConfigurationSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DebugEnable {
            get {
                return ((string)(this["DebugEnable"]));
            }
            set {
                this["DebugEnable"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DemoEnable {
            get {
                return ((string)(this["DemoEnable"]));
            }
            set {
                this["DemoEnable"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserDiagnosticsEnable {
            get {
                return ((string)(this["UserDiagnosticsEnable"]));
            }
            set {
                this["UserDiagnosticsEnable"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool FakeDelete {
            get {
                return ((bool)(this["FakeDelete"]));
            }
            set {
                this["FakeDelete"] = value;
            }
        }
    }
}
