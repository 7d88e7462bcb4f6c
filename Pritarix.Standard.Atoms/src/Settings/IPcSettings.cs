using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller in the app and in the service.
    /// </summary>
    public interface IPcSettings : IBaseSettings {
        #region properties

        string MirrorRootDirectoryInPC { get; set; }

        #endregion properties
    }
}
