/*
 * Code-behind for a XAML-compiled page that reads its binding context as a DownloadSetupViewModel.
 */
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.XF.Views;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
        /// <summary>
        /// Casts on every read: null if BindingContext is unset, InvalidCastException for any other
        /// type.
        /// </summary>
        private DownloadSetupViewModel ViewModel => (DownloadSetupViewModel)BindingContext;
    }
}
