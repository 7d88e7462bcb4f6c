using System.Collections.Specialized;
using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller in the service.
    /// </summary>
    public interface INetworkInterfacesGroupSettings : IBaseSettings, IAtomNetworkSettings {
        #region properties

        StringCollection SelectedNetworkAdaptersIP { get; set; }

        #endregion properties
        void SetDefaultSimpleMode();
    }
}
