/*
 * Serves as a base for objects that raise PropertyChanged. SetProperty stores a value and raises
 * the event only when the value differs by EqualityComparer<T>.Default, and SetStaticProperty does
 * the same for static state through the shared StaticPropertyChanged event. Dispose follows the
 * usual pattern: Dispose(true) frees managed resources once, and their base version suppresses
 * finalization, while the finalizer calls Dispose(false) for unmanaged resources only.
 * DelaySetProperty stores a value without notifying and starts a timer that raises PropertyChanged
 * for the names in propertiesChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Pritarix.Standard.MVVM
{
    public class ObservableObject : INotifyPropertyChanged, IDisposable
    {
        private readonly List<string> propertiesChanged = new List<string>();
        private bool _isDisposed;
        private Timer propertiesUpdateTimer;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Shared by every subclass. The sender is null and only the property name tells which
        /// static value changed, so subscribers must filter by name.
        /// </summary>
        public static event PropertyChangedEventHandler StaticPropertyChanged;

        #region Dispose Methodss

        ~ObservableObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// _isDisposed makes a second call do nothing, so FreeManagedResources runs at most once
        /// per object.
        /// </summary>
        protected void Dispose(bool isDisposing)
        {
            if (_isDisposed)
                return;

            if (isDisposing)
            {
                propertiesUpdateTimer?.Dispose();
                FreeManagedResources();
            }
            FreeUnmanagedRessources();

            _isDisposed = true;
        }
        protected virtual void FreeManagedResources()
        {
            try
            {
                // Finalization is suppressed here, so an override reaches this step only by
                // calling base.
                GC.SuppressFinalize(this);
            }
            catch (Exception)
            {
            }
        }
        protected virtual void FreeUnmanagedRessources()
        { }
        #endregion

        #region Methods
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null, Action onChanged = null)
        {
            // Example: storing 5 over 5 returns false and raises nothing. Storing 5 over 3 stores
            // the value, runs onChanged, then raises PropertyChanged with the caller's name.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;

            onChanged?.Invoke();
            OnPropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// storage is a copy, so this overload changes no field. It returns the value to store, and
        /// the caller assigns it.
        /// </summary>
        protected T SetProperty<T>(T storage, T value, [CallerMemberName] string propertyName = null, Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return storage;
            storage = value;

            onChanged?.Invoke();
            OnPropertyChanged(propertyName);

            return storage;
        }

        protected static bool SetStaticProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null, Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;

            onChanged?.Invoke();
            OnStaticPropertyChanged(propertyName);

            return true;
        }
        protected static void OnStaticPropertyChanged([CallerMemberName] string propertyName = null)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool DelaySetProperty<T>(ref T storage, T value, int updateDelayInMS = 500, [CallerMemberName] string propertyName = null, Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            // The timer fires at once and then every updateDelayInMS milliseconds, on a thread
            // pool thread. A later call restarts that schedule instead of adding a timer. With the
            // default of 500, it fires now and every half second after.
            if (propertiesUpdateTimer == null)
                propertiesUpdateTimer = new Timer(OnPropertiesUpdateTimer, this, 0, updateDelayInMS);
            else
                propertiesUpdateTimer.Change(0, updateDelayInMS);

            // Unlike SetProperty, no PropertyChanged is raised here; notification is left to the
            // timer.
            storage = value;
            OnDelayPropertyChanged(propertyName);

            onChanged?.Invoke();

            return true;
        }

        public event PropertyChangedEventHandler DelayPropertyChanged;

        /// <summary>
        /// Adds each name once. Find returns null when no entry matches.
        /// </summary>
        private void OnDelayPropertyChanged(string propertyName)
        {
            lock (propertiesChanged)
            {
                if (propertiesChanged.Find(x => x == propertyName) == null)
                    propertiesChanged.Add(propertyName);
            }
        }
        public void OnPropertiesUpdateTimer(object state)
        {
            // Does nothing while no one listens to PropertyChanged. Otherwise each non-null name
            // in the list is raised again on every tick.
            if (PropertyChanged != null)
            {
                string[] properties;
                lock (propertiesChanged)
                    properties = propertiesChanged.ToArray();
                foreach (var property in properties)
                {
                    if (property != null)
                        OnPropertyChanged(property);
                }
            }
        }
        #endregion
    }
}
