/*
 * Wraps an Action, or an Action taking one typed argument, as an ICommand that can always execute
 * and raises CommandExecuted after each run.
 */
using System;
using System.Windows.Input;

namespace Pritarix.Standard.MVVM
{
    public class DelegateCommand : ICommand
    {
        #region Declarations
        private readonly Action _action;

        public event EventHandler CommandExecuted;
        #endregion

        #region Constructor
        public DelegateCommand(Action action)
        {
            _action = action;
        }
        #endregion

        #region ICommand Implementation
        public void Execute(object parameter)
        {
            // If the action throws, CommandExecuted is not raised.
            _action();

            CommandExecuted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Always true, so a bound control stays enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        #endregion
    }
    /// <summary>
    /// Implementation of ICommand interface
    /// </summary>
    public class DelegateCommand<Type> : ICommand
    {
        #region Declarations

        private readonly Action<Type> _action;

        public event EventHandler CommandExecuted;
        #endregion

        #region Constructor

        public DelegateCommand(Action<Type> action)
        {
            _action = action;
        }
        #endregion

        #region ICommand Implementation

        public void Execute(object parameter)
        {
            // The parameter is cast to Type. A parameter of another type throws
            // InvalidCastException, and a null parameter throws NullReferenceException when Type
            // is a value type.
            _action((Type)parameter);

            CommandExecuted?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
        #endregion
    }
}
