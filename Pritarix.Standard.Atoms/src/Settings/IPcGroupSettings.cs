using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller in the app or in the service.
    /// </summary>
    public interface IPcGroupSettings : IBaseSettings {
        #region properties

        /// <summary>
        /// Properties targeting the PC interface
        /// </summary>
        IPcSettings CommonPcSettings { get; }

        /// <summary>
        /// Properties targeting the Network Interface
        /// </summary>
        INetworkInterfacesGroupSettings CommonNetworkInterfacesGroupSettings { get; }

        /// <summary>
        /// Default null in the service
        /// </summary>
        ISpecialSettings SpecialSettings { get; }

        #endregion properties
    }
}
