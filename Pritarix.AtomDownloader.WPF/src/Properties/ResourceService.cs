/*
 * Switches the program's language at run time through one shared instance exposed by Current,
 * as 004's Services/ResourceService does for the library: ChangeCulture sets the culture of the
 * generated Resources class and of the calling thread, raises a property change for Resources
 * and then the static CultureChangedEvent with the new and old names.
 */
using Pritarix.Standard.Atoms.Services;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Pritarix.AtomDownloader.WPF.Properties
{
    public class ResourceService : INotifyPropertyChanged
    {
        private readonly Resources _resources = new Resources();

        public static event EventHandler<CultureChangedEventArgs> CultureChangedEvent;

        public Resources Resources => _resources;

        public void ChangeCulture(string name)
        {
            if (name == Resources.Culture?.Name)
                return;

            string oldCultureName = Resources.Culture?.Name;

            var ci = new CultureInfo(name, true);
            Resources.Culture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture = ci;

            RaisePropertyChanged(nameof(Resources));

            CultureChangedEvent?.Invoke(this, new CultureChangedEventArgs(name, oldCultureName));
        }

        private static readonly ResourceService _current = new ResourceService();
        public static ResourceService Current => _current;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
