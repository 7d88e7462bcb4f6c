/*
 * Holds one choice for a language picker: a culture, a flag string, and a display label built from
 * the culture's names. Each setter goes through SetProperty so bound views see changes.
 */
using Pritarix.Standard.MVVM;
using System.Globalization;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class LanguageViewModel : ObservableObject
    {
        string _countryFlag;
        string _languageValue;
        CultureInfo _culture;

        public LanguageViewModel(CultureInfo culture, string countryFlag)
        {
            _culture = culture;
            _countryFlag = countryFlag;
            // For example, a culture with NativeName "español (España)" and EnglishName "Spanish
            // (Spain)" gives "español (España) (Spanish (Spain))".
            _languageValue = culture.NativeName + " (" + culture.EnglishName + ")";
        }

        #region Properties
        public string CountryFlag
        {
            get
            {
                return _countryFlag;
            }
            set
            {
                SetProperty(ref _countryFlag, value);
            }
        }

        public string LanguageValue
        {
            get
            {
                return _languageValue;
            }
            set
            {
                SetProperty(ref _languageValue, value);
            }
        }
        public CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            // Setting Culture later does not rebuild LanguageValue, which is set only in the
            // constructor.
            set
            {
                SetProperty(ref _culture, value);
            }
        }
        #endregion
    }
}
