using Pritarix.Standard.Settings;

namespace Pritarix.Standard.Atoms.Settings {
    /// <summary>
    /// All setting concerning the behaviour of objects controller targeting only the app and not the the library or service.
    /// </summary>
    public interface IAppSettings : IPcGroupSettings, IBaseSettings {
        #region properties

        IAtomsCommonTimesSettings AtomsCommonTimesSettings { get; }
        IAtomsDataGridSettings AtomsDataGridSettings { get; }



        #endregion properties
    }
}
