/*
 * Switches the application's language at run time through one shared instance exposed by Current.
 * ChangeCulture sets the culture on the generated Resources class and on the calling thread, for
 * both UI text and formatting. It then raises a property change for Resources and finally raises
 * the static CultureChangedEvent with the new and old names.
 */
using Pritarix.Standard.Atoms.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;


namespace Pritarix.Standard.Atoms.Services
{
    public class ResourceService : INotifyPropertyChanged
    {
        private readonly Resources _resources = new Resources();

        public static event EventHandler<CultureChangedEventArgs> CultureChangedEvent;

        //INotifyPropertyChanged attached with Resources
        public Resources Resources => _resources;
        
        //ChangeCulture function to change the language of the app
        public void ChangeCulture(string name)
        {
            // Asking for the current culture again returns without changing anything or raising
            // either event.
            if (name == Atoms.Properties.Resources.Culture?.Name)
                return;

            string l_sOldCultureName = global::Pritarix.Standard.Atoms.Properties.Resources.Culture?.Name;

            // An unknown culture name throws here, before any culture or event is touched; only
            // the calling thread's cultures change.
            var ci = new CultureInfo(name, true);
            Atoms.Properties.Resources.Culture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture = ci;

            this.RaisePropertyChanged($"Resources");

            CultureChangedEvent?.Invoke(this, new CultureChangedEventArgs(name, l_sOldCultureName));
        }

        //easy access to the service.
        private static readonly ResourceService _current = new ResourceService();
        public static ResourceService Current => _current;

        //PropertyChanged handling from MVVM, but this will work with whatever you want
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
