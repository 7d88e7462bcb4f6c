/*
 * Keeps two user preferences, the chosen culture name and voice feedback, in the platform settings
 * store through Plugin.Settings. Both properties read from and write to the store on every access,
 * so values survive restarts and every instance sees the same data without LoadSettings or
 * SaveSettings taking part. The constructor only calls LoadSettings. UpgradeSettings is an
 * ordinary in-memory flag that is never written to the store.
 */
using System;
using Pritarix.Standard.Settings;

namespace Pritarix.AtomDownloader.Settings {
    /// <summary>
    /// WindowsSettings manage the application specifics settings saved for the user,
    /// to add a new one see the example below.
    /// 
    /// 
    /// To add a new property to the settings, you just add a new private attribute with
    /// a default value, an all needed constants (must be static readonly) adds them
    /// to the LoadSettings and SaveSettings method :
    /// 
    /// example: 
    /// // Private attributes section//
    /// provide a private attribute by creating a private field with a default value.
    /// private string _MyString = "MyDefault";
    /// private string _UserCultureName = String.Empty;
    /// 
    /// provide a set of constants that represent keys and defaults values
    /// private const string _mystringKey = "MyStringKey"; // constants, immutable.
    /// private static readonly string _mystringDefault = "MyStringDefault"; // constants, immutable.
    /// 
    /// // Provide a public property so we can access this property easily.
    /// public string UserCultureName
    /// {
    ///     get { return(AppSettings.GetValueOrDefault(_userCultureNameKey, _userCultureNameDefault)); }
    ///     set { AppSettings.AddOrUpdateValue(_userCultureNameKey, value); }
    /// }
    /// </summary>
    public class WindowsSettings : IBaseSettings {
        /// <summary>
        /// These defaults are returned when a key has never been written: voice feedback starts
        /// off.
        /// </summary>
        private static readonly bool _voiceFeedbackDefault = false;
        private static readonly string _userCultureNameDefault = string.Empty;
        /// <summary>
        /// Store keys; renaming one leaves any value saved under the old key unread.
        /// </summary>
        private const string _userCultureNameKey = "UserCultureNameKey";
        private const string _voiceFeedbackKey = "VoiceFeedbackKey";

        #region Constructor

        /// <summary>
        /// Only LoadSettings runs here, and UpgradeSettings starts false whatever is passed.
        /// </summary>
        public WindowsSettings(bool upgrateSettings) {
            LoadSettings();
        }

        #endregion

        #region General Application Settings

        /// <summary>
        /// Load settings that are user specific (some values will need to call OS to determine or is stored
        /// elsewhere.) Verify and/or upgrade/update settings needed to keep UI consistent. Move some of the
        /// property here to another class if needed to accommodate development need.
        /// </summary>
        public void LoadSettings() {

        }

        /// <summary>
        /// Save settings on exit.
        /// </summary>
        public void SaveSettings() {
        }

        /// <summary>
        /// Returns the default until a value is assigned; each assignment is written to the store
        /// at once.
        /// </summary>
        public string UserCultureName {
            get { return(AppSettings.GetValueOrDefault(_userCultureNameKey, _userCultureNameDefault)); }
            set { AppSettings.AddOrUpdateValue(_userCultureNameKey, value); }
        }

        public bool VoiceFeedback {
            // Uses the bool overload of the store, so the saved value is read back as a bool under
            // the same key.
            get { return(AppSettings.GetValueOrDefault(_voiceFeedbackKey, _voiceFeedbackDefault)); }
            set { AppSettings.AddOrUpdateValue(_voiceFeedbackKey, value); }
        }
        #endregion

        #region Common

        /// <summary>
        /// Lives only in memory: a new instance starts with false, and the value is not saved.
        /// </summary>
        public bool UpgradeSettings { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Resolved again from CrossSettings.Current on each use, the store shared with
        /// SpecialSettings.
        /// </summary>
        private static Plugin.Settings.Abstractions.ISettings AppSettings {
            get { return Plugin.Settings.CrossSettings.Current; }
        }

        #endregion
    }
}
