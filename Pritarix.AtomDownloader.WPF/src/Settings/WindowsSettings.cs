/*
 * The program's window choices kept in MainConfigurationSettings: advanced or simple mode, the
 * tabs shown, the skin and the culture. Every setter saves at once.
 */
using Pritarix.DotNetFX.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    public class WindowsSettings : BaseSettings
    {
        public WindowsSettings(bool upgrateSettings) : base(Properties.MainConfigurationSettings.Default, upgrateSettings)
        {
        }

        public void SetDefaultSimpleMode()
        {
        }

        public bool AdvancedModeEnable
        {
            get => Properties.MainConfigurationSettings.Default.AdvancedModeEnable;
            set
            {
                Properties.MainConfigurationSettings.Default.AdvancedModeEnable = value;
                SaveSettings();
            }
        }

        public bool ShowAtomTreeTab
        {
            get => Properties.MainConfigurationSettings.Default.ShowAtomTreeTab;
            set
            {
                Properties.MainConfigurationSettings.Default.ShowAtomTreeTab = value;
                SaveSettings();
            }
        }

        public bool ShowCommonTimesTab
        {
            get => Properties.MainConfigurationSettings.Default.ShowCommonTimesTab;
            set
            {
                Properties.MainConfigurationSettings.Default.ShowCommonTimesTab = value;
                SaveSettings();
            }
        }

        public bool ShowAtomDataGridTab
        {
            get => Properties.MainConfigurationSettings.Default.ShowAtomDataGridTab;
            set
            {
                Properties.MainConfigurationSettings.Default.ShowAtomDataGridTab = value;
                SaveSettings();
            }
        }

        public bool ShowLogPageTab
        {
            get => Properties.MainConfigurationSettings.Default.ShowLogPageTab;
            set
            {
                Properties.MainConfigurationSettings.Default.ShowLogPageTab = value;
                SaveSettings();
            }
        }

        public Skin Skin
        {
            get => Properties.MainConfigurationSettings.Default.Skin;
            set
            {
                Properties.MainConfigurationSettings.Default.Skin = value;
                SaveSettings();
            }
        }

        public string Culture
        {
            get => Properties.MainConfigurationSettings.Default.Culture;
            set
            {
                Properties.MainConfigurationSettings.Default.Culture = value;
                SaveSettings();
            }
        }
    }
}
