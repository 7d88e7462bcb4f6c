/*
 * Base of the settings wrappers kept in an ApplicationSettingsBase (user settings file): Upgrade
 * carries the values of a former version over when the upgrade flag is set, SaveSettings writes
 * them and LoadSettings reads them again.
 */
using System.Configuration;
using Pritarix.Standard.Settings;

namespace Pritarix.DotNetFX.Settings
{
    public class BaseSettings : IBaseSettings
    {
        private readonly ApplicationSettingsBase _settings;

        public BaseSettings(ApplicationSettingsBase settings, bool upgradeSettings)
        {
            _settings = settings;
            UpgradeSettings = upgradeSettings;

            if (upgradeSettings)
            {
                _settings.Upgrade();
                SaveSettings();
            }
        }

        public bool UpgradeSettings { get; set; }

        public void LoadSettings()
        {
            _settings.Reload();
        }

        public void SaveSettings()
        {
            _settings.Save();
        }
    }
}
