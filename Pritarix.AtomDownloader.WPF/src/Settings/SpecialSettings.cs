/*
 * The special modes (debug, demo, user diagnostics), as in 005's SpecialSettings: a mode is on
 * only when the code stored for it in SpecialConfigurationSettings passes
 * PasswordManager.VerifyPassword against that mode's fixed hash; any exception counts as off.
 * Writing an Enable property only saves: a mode is switched by storing its code (the log filter
 * box does that). FakeDelete is stored as it is set.
 */
using Pritarix.DotNetFX.Settings;
using Pritarix.Standard.Security;
using Pritarix.Standard.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    public class SpecialSettings : BaseSettings, ISpecialSettings
    {
        public static string DebugHash { get; } = "PLACEHOLDER_DEBUG_PASSWORD_HASH";
        public static string DemoHash { get; } = "PLACEHOLDER_DEMO_PASSWORD_HASH";
        public static string UserDiagnosticHash { get; } = "PLACEHOLDER_USER_DIAGNOSTICS_PASSWORD_HASH";

        public SpecialSettings(bool upgrateSettings) : base(Properties.SpecialConfigurationSettings.Default, upgrateSettings)
        {
        }

        public void SetDefaultSimpleMode()
        {
        }

        public bool DebugEnable
        {
            get => IsModeEnabled(nameof(Properties.SpecialConfigurationSettings.DebugEnable), DebugHash);
            set { SaveSettings(); }
        }

        public bool DemoEnable
        {
            get => IsModeEnabled(nameof(Properties.SpecialConfigurationSettings.DemoEnable), DemoHash);
            set { SaveSettings(); }
        }

        public bool UserDiagnosticsEnable
        {
            get => IsModeEnabled(nameof(Properties.SpecialConfigurationSettings.UserDiagnosticsEnable), UserDiagnosticHash);
            set { SaveSettings(); }
        }

        public bool FakeDelete
        {
            get => Properties.SpecialConfigurationSettings.Default.FakeDelete;
            set
            {
                Properties.SpecialConfigurationSettings.Default.FakeDelete = value;
                SaveSettings();
            }
        }

        private static bool IsModeEnabled(string settingName, string hash)
        {
            try
            {
                return PasswordManager.VerifyPassword((string)Properties.SpecialConfigurationSettings.Default[settingName], hash);
            }
            catch
            {
                return false;
            }
        }
    }
}
