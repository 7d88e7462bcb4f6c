/*
 * Base class for data-bound view models that keeps a busy flag with its inverse, a busy message
 * and a view title. Each one raises change notification through ObservableObject's SetProperty.
 * Either busy flag can be set and the other follows, so bindings can use whichever polarity suits
 * them.
 */
namespace Pritarix.Standard.MVVM
{
    /// <summary>
    /// Generic viewmodel base class
    /// </summary>
    /// https://www.codeproject.com/Articles/1077800/MVVMplus20in-plus20XamarinplusFormsplus20Clean
    public class BaseViewModel : ObservableObject
    {
        /// <summary>
        /// IsNotBusy flag
        /// </summary>
        bool _isNotBusy = true;
        /// <summary>
        /// Busy flag
        /// </summary>
        bool _isBusy;
        /// <summary>
        /// Title field backup
        /// </summary>
        string _viewTitle = string.Empty;
        /// <summary>
        /// BusyMessage field backup
        /// </summary>
        string _busyMessage;
        /// <summary>
        /// Gets or sets a flag indicating whether there is a background task happening or not
        /// </summary>
        public bool IsBusy
        {
            // The fields start as busy false and not-busy true, so both properties agree before
            // anything is set.
            get => _isBusy;
            set
            {
                // Setting IsBusy to true changes _isBusy, so IsNotBusy is set to false, and that
                // setter sets IsBusy to true again. The chain ends when SetProperty returns false
                // for the now unchanged value.
                if (SetProperty(ref _isBusy, value))
                    // inverse the IsNotBusy
                    IsNotBusy = !_isBusy;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether this ViewModel is not busy at the moment. 
        ///  This is also known as NotBusy. 
        /// </summary>
        public bool IsNotBusy
        {
            get => _isNotBusy;
            set
            {
                if (SetProperty(ref _isNotBusy, value))
                    // inverse the IsBusy
                    IsBusy = !_isNotBusy;
            }
        }
        /// <summary>
        /// Gets or sets a BusyMessage 
        /// </summary>
        public string BusyMessage
        {
            get => _busyMessage;
            set => SetProperty(ref _busyMessage, value);
        }
        /// <summary>
        /// Accessors methods for Property ViewTitle
        /// </summary>
        public string ViewTitle
        {
            get => _viewTitle;
            // ViewTitle starts as an empty string while BusyMessage starts as null, so bindings to
            // the message see null until it is set.
            set => SetProperty(ref _viewTitle, value);
        }
        /// <summary>
        /// Default Constructor
        /// </summary>
        public BaseViewModel()
        {

        }
    }
}
