/*
 * Serves as the base view model for an application's main window. It exposes version, build and
 * product details read lazily from AssemblyVersionInfo, a DebuggableObservableObject for binding
 * to the debug switches, and an exit command. The constructor sets the title from ProductTitle,
 * which normally makes it the first read of AssemblyInfo and loads MainExecutableAssembly. Most
 * details are virtual so a derived view model can override them, and ExecuteExitApplication does
 * nothing until overridden.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.Standard.MVVM
{
    public class MainAppViewModel : BaseViewModel
    {
        /// <summary>
        /// Static so code without this view model can check whether the app is closing.
        /// ApplicationClosingBinding writes it.
        /// </summary>
        private static bool _applicationClosing;
        private bool _applicationClosingBinding;

        private DelegateCommand<object> _exitApplicationCommand;
        private AssemblyVersionInfo _assemblyInfo;

        private DebuggableObservableObject _debuggableObject;

        #region Constructor
        public MainAppViewModel()
            : base()
        {
            ViewTitle = ProductTitle;
            DebuggableObject = new DebuggableObservableObject();
        }
        #endregion
        #region Binding Properties
        public DebuggableObservableObject DebuggableObject
        {
            get { return _debuggableObject; }
            set { SetProperty(ref _debuggableObject, value); }
        }
        public static bool ApplicationClosing
        {
            get { return _applicationClosing; }
            set { _applicationClosing = value; }
        }
        /// <summary>
        /// The getter reads the static value, not _applicationClosingBinding; that field only lets
        /// SetProperty decide whether to raise PropertyChanged. A change made straight to
        /// ApplicationClosing raises no notification.
        /// </summary>
        public bool ApplicationClosingBinding
        {
            get { return ApplicationClosing; }
            set
            {
                SetProperty(ref _applicationClosingBinding, value);
                ApplicationClosing = value;
            }
        }
        public AssemblyVersionInfo AssemblyInfo
        {
            get
            {
                // Loaded on first read unless a value was assigned. Assigning null makes the next
                // read load MainExecutableAssembly again.
                if (_assemblyInfo == null)
                    _assemblyInfo = AssemblyVersionInfo.MainExecutableAssembly;
                return _assemblyInfo;
            }
            set { _assemblyInfo = value; }
        }
        /// <summary>
        /// None of these derived properties raises PropertyChanged, so assigning AssemblyInfo later
        /// does not refresh views already bound to them.
        /// </summary>
        public virtual bool IsBeta { get { return AssemblyInfo.IsBeta; } }
        public Version Version { get { return AssemblyInfo.Version; } }
        public virtual string VersionLabel
        {
            get { return IsBeta ? "Beta Version - " : "Version - "; }
        }
        public virtual string VersionString { get { return AssemblyInfo.VersionString; } }
        public virtual string DisplayedShortVersion { get { return AssemblyInfo.DisplayedShortVersion; } }
        public virtual string DisplayedVersion { get { return AssemblyInfo.DisplayedVersion; } }
        public virtual string DisplayedFullVersion { get { return AssemblyInfo.DisplayedFullVersion; } }
        public virtual DateTime BuildDate { get { return AssemblyInfo.BuildDate; } }
        public virtual string BuildDateString { get { return AssemblyInfo.BuildDateString; } }
        public virtual string DisplayedBuildDate { get { return AssemblyInfo.DisplayedBuildDate; } }
        public virtual string Company { get { return AssemblyInfo.Company; } }
        public virtual string ProductTitle { get { return AssemblyInfo.ProductTitle; } }
        public virtual string Product { get { return AssemblyInfo.Product; } }
        public virtual string Description { get { return AssemblyInfo.Description; } }
        public virtual string Copyright { get { return AssemblyInfo.Copyright; } }

        public ICommand ExitApplicationCommand
        {
            get
            {
                // Created once on first read and reused. The command parameter, such as a window,
                // is passed unchanged to ExecuteExitApplication.
                if (_exitApplicationCommand == null)
                    _exitApplicationCommand = new DelegateCommand<object>(ExecuteExitApplication);
                return _exitApplicationCommand;
            }
        }
        #endregion

        #region Methods
        protected virtual void ExecuteExitApplication(object window)
        { }
        #endregion
    }
}
