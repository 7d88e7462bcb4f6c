/*
 * Stores the main window's positioned flag, location, size and state in the
 * MainWindowConfigurationSettings Default instance, under the property names of
 * IConfigurableWindowSettings. Each setter writes its entry and then calls the inherited
 * SaveSettings at once.
 */
using System.Windows;
using Pritarix.DotNetFX.Settings;

namespace Pritarix.AtomDownloader.WPF.Settings
{
    public class MainWindowSettings : BaseSettings, IConfigurableWindowSettings
    {

        public MainWindowSettings(bool upgrateSettings) : base(Properties.MainWindowConfigurationSettings.Default, upgrateSettings)
        {
        }

        //ConfigurableWindowSettings
        public bool WindowPositionned
        {
            get
            {
                return Properties.MainWindowConfigurationSettings.Default.WindowPositionned;
            }
            set
            {
                Properties.MainWindowConfigurationSettings.Default.WindowPositionned = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Here the property names differ from the stored entries: WindowLocation, WindowSize and
        /// WindowState map to MainWindowLocation, MainWindowSize and MainWindowState, so renaming
        /// an entry means updating these accessors.
        /// </summary>
        public Point WindowLocation
        {
            get
            {
                return Properties.MainWindowConfigurationSettings.Default.MainWindowLocation;
            }
            set
            {
                Properties.MainWindowConfigurationSettings.Default.MainWindowLocation = value;
                SaveSettings();
            }
        }

        public Size WindowSize
        {
            get
            {
                return Properties.MainWindowConfigurationSettings.Default.MainWindowSize;
            }
            set
            {
                Properties.MainWindowConfigurationSettings.Default.MainWindowSize = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Each change saves straight away, so updating location, size and state one after another
        /// makes three SaveSettings calls.
        /// </summary>
        public WindowState WindowState
        {
            get
            {
                return Properties.MainWindowConfigurationSettings.Default.MainWindowState;
            }
            set
            {
                Properties.MainWindowConfigurationSettings.Default.MainWindowState = value;
                SaveSettings();
            }
        }

    }
}
