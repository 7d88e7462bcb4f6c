/*
 * Contract for settings that load, save and carry an upgrade flag.
 */
namespace Pritarix.Standard.Settings
{
    public interface IBaseSettings
    {
        bool UpgradeSettings
        {
            get;
            set;
        }
        
        void LoadSettings();

        void SaveSettings();
    }
}
