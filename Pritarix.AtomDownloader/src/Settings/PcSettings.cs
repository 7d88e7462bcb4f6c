/*
 * Stores the root folder path used for mirroring in the Plugin.Settings store, reading and writing
 * it on every access. When nothing has been stored yet, the path reads as an empty string.
 */
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Settings;
using Plugin.Settings;
using Plugin.Settings.Abstractions;


namespace Pritarix.AtomDownloader.Settings
{
    public class PcSettings : IPcSettings
    { 
        private const string _mirrorRootDirectoryInPCKey = "MirrorRootDirectoryInPCKey";
        private static readonly string _mirrorRootDirectoryInPCDefault = "";


        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// The argument is not read, and LoadSettings returns at once, since the property reads the
        /// store directly.
        /// </summary>
        public PcSettings(bool upgrateSettings)
        {
            LoadSettings();
        }

        public string MirrorRootDirectoryInPC
        {
            get => AppSettings.GetValueOrDefault(_mirrorRootDirectoryInPCKey, _mirrorRootDirectoryInPCDefault);
            // Writes immediately, so no SaveSettings call is needed for the value to persist.
            set => AppSettings.AddOrUpdateValue(_mirrorRootDirectoryInPCKey, value);
        }
        public bool UpgradeSettings { get; set; }

        public void LoadSettings()
        {
            return;
        }

        public void SaveSettings()
        {
            return;
        }
    }
}
