/*
 * Holds an editable set of network settings for a settings view, seeded from the given settings.
 * It also exposes a debuggable object alongside them.
 */
using Pritarix.AtomDownloader.WPF.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.MVVM;
using System.Windows;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class NetworkSettingsViewModel : BaseViewModel
    {
        private AtomNetworkSettings _atomNetworkSettings;
        private DebuggableObservableObject _debuggableObject;

        public NetworkSettingsViewModel(AtomNetworkSettings atomNetworkSettings)
        {
            // A new instance is always built and then filled with Copy, so the view model starts
            // with its own object rather than the caller's. A null argument leaves the new
            // instance at its defaults.
            _atomNetworkSettings = new AtomNetworkSettings();

            if (atomNetworkSettings != null)
                _atomNetworkSettings.Copy(atomNetworkSettings);

            DebuggableObject = new DebuggableObservableObject();
        }

        public AtomNetworkSettings AtomNetworkSettings
        {
            get { return _atomNetworkSettings; }
            set { SetProperty(ref _atomNetworkSettings, value); }
        }

        public DebuggableObservableObject DebuggableObject
        {
            get { return _debuggableObject; }
            set { SetProperty(ref _debuggableObject, value); }
        }
    }
}
