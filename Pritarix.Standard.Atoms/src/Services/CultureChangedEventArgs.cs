/*
 * Carries the new and previous culture names for a language change; the previous name is null when
 * no culture had been set before.
 */
using System.Runtime.CompilerServices;

namespace Pritarix.Standard.Atoms.Services
{
    public class CultureChangedEventArgs : System.EventArgs
    {
        public string NewCultureName { get; private set; }
        public string OldCultureName { get; private set; }

        public CultureChangedEventArgs(string newCultureName, string oldCultureName)
        {
            this.NewCultureName = newCultureName;
            this.OldCultureName = oldCultureName;
        }
    }
}
