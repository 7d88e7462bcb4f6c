using Pritarix.Standard.Models.Cultures;
using Pritarix.XF.Resources;
using Xamarin.Forms;

namespace Pritarix.XF.Internal
{
    /// <summary>
    /// The translated texts of this library (LibResources), set up like the app's own.
    /// </summary>
    public static class PritarixLibraryCultures
    {
        private static CulturesManager _cultures;

        private static readonly ResourceContainer _resourceContainer;

        static PritarixLibraryCultures()
        {
            _resourceContainer = new ResourceContainer(DependencyService.Get<ILocale>(), typeof(LibResources), null);
            Cultures.AddLanguage("en");
            Cultures.AddLanguage("ja");
            Cultures.AddLanguage("fr");
        }

        public static string Localize(string key, string comment = null)
        {
            return _resourceContainer?.Localize(key, comment);
        }

        public static CulturesManager Cultures
        {
            get => _cultures ??= new CulturesManager(_resourceContainer);
            set => _cultures = value;
        }
    }
}
