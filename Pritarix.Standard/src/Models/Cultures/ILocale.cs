/*
 * Gets and sets the CultureInfo an implementation treats as current.
 */
using System.Globalization;

namespace Pritarix.Standard.Models.Cultures
{
    public interface ILocale
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
