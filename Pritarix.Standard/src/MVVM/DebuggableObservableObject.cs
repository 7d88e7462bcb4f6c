/*
 * Holds app-wide static switches for debug, demo, user diagnostics, packet logging and fake
 * delete, and mirrors each switch as an instance property a view can bind to. Each static setter
 * stores its value through SetStaticProperty, which raises the shared StaticPropertyChanged event,
 * and then raises the matching typed event and writes a log line. Every instance subscribes to
 * StaticPropertyChanged and re-raises PropertyChanged under the Binding name, so all views bound
 * to any instance refresh when one switch changes. LogPacket depends on debug or user diagnostics
 * being on, and FakeDelete depends on demo being on.
 */
using System;
using System.ComponentModel;

using Pritarix.Standard.Models.Diagnostics;
  
namespace Pritarix.Standard.MVVM
{
    public class DebuggableObservableObject : ObservableObject
    {
        /// <summary>
        /// Raised with a null sender and the new value, and only on a real change.
        /// StaticPropertyChanged fires first, so bound views are already updated when these
        /// handlers run.
        /// </summary>
        public static event EventHandler<bool> DebugEnableChanged;
        public static event EventHandler<bool> DemoEnableChanged;
        public static event EventHandler<bool> UserDiagnosticsEnableChanged;
        public static event EventHandler<bool> LogPacketEnableChanged;
        public static event EventHandler<bool> FakeDeleteEnableChanged;

        private static bool _debugEnable;
        private static bool _demoEnable;
        private static bool _userDiagnosticsEnable;
        private static bool _logPacket;
        private static bool _fakeDelete;

        public DebuggableObservableObject()
            : base()
        {
            // The static event keeps this instance reachable until FreeManagedResources removes
            // the handler during Dispose.
            StaticPropertyChanged += OnHandlerPropertyChanged;
        }

        public static bool DebugEnable
        {
            get { return _debugEnable; }
            set
            {
                // SetStaticProperty returns false for an unchanged value, so setting true twice
                // raises the event and writes the log only once.
                if (SetStaticProperty(ref _debugEnable, value))
                {
                    DebugEnableChanged?.Invoke(null, _debugEnable);

                    LogManager.WriteAll(value ? "Debug Mode Enable" : "Debug Mode Disable", "", LogMessageType.Information); 
                }

                // This check runs on every set, changed or not. With debug and user diagnostics
                // both off, LogPacket is forced off, and its own setter raises its events only if
                // it was on.
                if (!_debugEnable && !_userDiagnosticsEnable)
                    LogPacket = false;
            }
        }
        public static bool DemoEnable
        {
            get { return _demoEnable; }
            set
            {
                if (SetStaticProperty(ref _demoEnable, value))
                {
                    DemoEnableChanged?.Invoke(null, _demoEnable);
                    LogManager.WriteAll(value ? "Demo Mode Enable" : "Demo Mode Disable", "", LogMessageType.Information); 
                }

                // Every set with demo off forces FakeDelete off.
                if (!_demoEnable)
                    FakeDelete = false;
            }
        }
        public static bool UserDiagnosticsEnable
        {
            get { return _userDiagnosticsEnable; }
            set
            {
                if (SetStaticProperty(ref _userDiagnosticsEnable, value))
                {
                    UserDiagnosticsEnableChanged?.Invoke(null, _userDiagnosticsEnable);
                    LogManager.WriteAll(value ? "User Diagnostics Mode Enable" : "User Diagnostics Mode Disable", "", LogMessageType.Information);

                }

                if (!_debugEnable && !_userDiagnosticsEnable)
                    LogPacket = false;
            }
        }
        public static bool LogPacket
        {
            get { return _logPacket; }
            set
            {
                if (SetStaticProperty(ref _logPacket, value))
                    LogPacketEnableChanged?.Invoke(null, _logPacket);
            }
        }
        public static bool FakeDelete
        {
            get { return _fakeDelete; }
            set
            {
                if (SetStaticProperty(ref _fakeDelete, value))
                    FakeDeleteEnableChanged?.Invoke(null, _fakeDelete);
            }
        }
        /// <summary>
        /// Instance wrappers let a view bind through this instance's PropertyChanged. Writing one
        /// changes the shared static value for every instance.
        /// </summary>
        public bool DebugEnableBinding
        {
            get { return DebugEnable; }
            set { DebugEnable = value; }
        }
        public bool DemoEnableBinding
        {
            get { return DemoEnable; }
            set { DemoEnable = value; }
        }
        public bool UserDiagnosticsEnableBinding
        {
            get { return UserDiagnosticsEnable; }
            set { UserDiagnosticsEnable = value; }
        }
        public bool LogPacketBinding
        {
            get { return LogPacket; }
            set { LogPacket = value; }
        }
        public bool FakeDeleteBinding
        {
            get { return FakeDelete; }
            set { FakeDelete = value; }
        }
        /// <summary>
        /// Maps a static property name to its Binding counterpart. Names other than these five are
        /// ignored.
        /// </summary>
        private void OnHandlerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DebugEnable))
            {
                OnPropertyChanged(nameof(DebugEnableBinding));
            }
            else if (e.PropertyName == nameof(DemoEnable))
                OnPropertyChanged(nameof(DemoEnableBinding));
            else if (e.PropertyName == nameof(UserDiagnosticsEnable))
            {
                OnPropertyChanged(nameof(UserDiagnosticsEnableBinding));
            }
            else if (e.PropertyName == nameof(LogPacket))
                OnPropertyChanged(nameof(LogPacketBinding));
            else if (e.PropertyName == nameof(FakeDelete))
                OnPropertyChanged(nameof(FakeDeleteBinding));
        }
        protected override void FreeManagedResources()
        {
            try
            {
                LogManager.WriteAll("Freeing DebuggableObservableObject Managed Resources");

                base.FreeManagedResources();

                StaticPropertyChanged -= OnHandlerPropertyChanged;

            }
            catch (Exception) {}
        }
    }
}
