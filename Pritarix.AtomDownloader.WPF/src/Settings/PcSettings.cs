/*
 * The PC's data folder (where the atoms' files are mirrored) kept in MainConfigurationSettings;
 * the setter saves at once.
 */
using Pritarix.DotNetFX.Settings;
using Pritarix.Standard.Atoms.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    public class PcSettings : BaseSettings, IPcSettings
    {
        public PcSettings(bool upgrateSettings) : base(Properties.MainConfigurationSettings.Default, upgrateSettings)
        {
        }

        public string MirrorRootDirectoryInPC
        {
            get => Properties.MainConfigurationSettings.Default.MirrorRootDirectoryInPC;
            set
            {
                Properties.MainConfigurationSettings.Default.MirrorRootDirectoryInPC = value;
                SaveSettings();
            }
        }
    }
}
