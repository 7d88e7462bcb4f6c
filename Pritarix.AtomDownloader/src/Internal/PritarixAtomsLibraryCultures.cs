/*
 * Sets up translated texts for the Atoms library in the same way as the app's own. A resource
 * container is built over that library's Resources type with the platform ILocale, and a
 * CulturesManager is created lazily on that container. English, Japanese and French are registered
 * in the static constructor, so the first access to any member leaves the list filled.
 * AtomDownloaderAndLibrariesCultures registers this manager, so a language change made there
 * reaches these texts too.
 */
using System;
using Pritarix.Standard.Atoms.Properties;
using Pritarix.Standard.Models.Cultures;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.Internal
{
    /// <summary>
    /// This is my custom cultures plugin config file, I load my custom resource file in it.
    /// </summary>
    public static class PritarixAtomsLibraryCultures
    {
        private static CulturesManager _cultures;
        /// <summary>
        /// Readonly, so it is set once in the static constructor and every manager created by the
        /// Cultures getter shares it.
        /// </summary>
        private static readonly ResourceContainer _resourceContainer;

        static PritarixAtomsLibraryCultures() {
            // The container is created before AddDefaultCultures runs, because the Cultures getter
            // builds its manager from it.
            _resourceContainer =
                new ResourceContainer(DependencyService.Get<ILocale>(), typeof(Pritarix.Standard.Atoms.Properties.Resources), null);
            AddDefaultCultures();
        }

        /// <summary>
        /// Provide instead of the classes object (better integration with Android, iOS).
        /// </summary>
        /// <param name="key"></param>
        /// <param name="comment"></param>
        public static string Localize(string key, string comment = null) {
            // Looks up the key in this library's resources only, with no lookup in the app's
            // AppResources.
            return _resourceContainer?.Localize(key, comment);
        }

        /// <summary>
        /// Main culture object, use it to change culture in the app.
        /// </summary>
        public static CulturesManager Cultures {
            // Never null on read: if the stored manager is null, a new one is created on the
            // readonly container.
            get => _cultures ??= new CulturesManager(_resourceContainer);
            set => _cultures = value;
        }

        /// <summary>
        /// Currently supported cultures, add new cultures in the add default cultures method or
        /// in you viewmodel's start up.
        /// </summary>
        public static List<Culture> SupportedCultures => Cultures?.OriginalCultureList;

        /// <summary>
        /// Default cultures that are supported (you need to provide a folder .../Resources/Localization/YOUR_CULTURE.po with
        /// GNU gettext binary content (compiled format). If file is missing, app will crash (unless you have en file,
        /// en is the default fall back culture in this app.)
        /// </summary>
        public static void AddDefaultCultures()
        {
            Cultures?.AddLanguage("en");
            Cultures?.AddLanguage("ja");
            Cultures?.AddLanguage("fr");
        }

        /// <summary>
        /// Initialize app cultures.
        /// </summary>
        /// <param name="cultureName"></param>
        public static string InitCultures(String cultureName) {
            // Adding the defaults only on an empty list keeps the three languages from being
            // registered twice.
            if (SupportedCultures.Count <= 0) {
                AddDefaultCultures();
            }
            return Cultures?.InitSupportedLanguages(cultureName);
        }

    }
}
