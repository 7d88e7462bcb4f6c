/*
 * User settings of the main window's placement (ApplicationSettingsBase, user.config).
 */
using System.Windows;

namespace Pritarix.AtomDownloader.WPF.Properties {
    internal sealed partial class MainWindowConfigurationSettings : global::System.Configuration.ApplicationSettingsBase {

        private static MainWindowConfigurationSettings defaultInstance = ((MainWindowConfigurationSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MainWindowConfigurationSettings())));

        public static MainWindowConfigurationSettings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WindowPositionned {
            get {
                return ((bool)(this["WindowPositionned"]));
            }
            set {
                this["WindowPositionned"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0,0")]
        public Point MainWindowLocation {
            get {
                return ((Point)(this["MainWindowLocation"]));
            }
            set {
                this["MainWindowLocation"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1024,768")]
        public Size MainWindowSize {
            get {
                return ((Size)(this["MainWindowSize"]));
            }
            set {
                this["MainWindowSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public WindowState MainWindowState {
            get {
                return ((WindowState)(this["MainWindowState"]));
            }
            set {
                this["MainWindowState"] = value;
            }
        }
    }
}
