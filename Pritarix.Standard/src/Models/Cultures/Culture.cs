/*
 * Extends CultureInfo with CultureName, which keeps the exact string the culture was built from,
 * plus an ImageUrl and a display label.
 */
using System.Globalization;

namespace Pritarix.Standard.Models.Cultures
{
    public class Culture : CultureInfo
    {
        public Culture(string cultureName) : base(cultureName)
        {
            CultureName = cultureName;
        }

        public Culture(CultureInfo cultureInfo) : base(cultureInfo.Name)
        {
            CultureName = cultureInfo.Name;
        }

        /// <summary>
        /// Hides the inherited Name. Through a Culture reference it gives the native-plus-English
        /// label, but through a CultureInfo reference it is still the culture code.
        /// </summary>
        public string Name
        {
            get
            {
                return NativeName + " ------- " + EnglishName;
            }
        }

        public string CultureName { get; set; }

        public string ImageUrl { get; set; }

    }
}
