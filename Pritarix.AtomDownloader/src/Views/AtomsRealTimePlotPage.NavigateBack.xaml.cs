/*
 * Code-behind for a compiled-XAML page: the constructor builds the markup's controls, and a
 * private helper routes back navigation to the inherited OnBackButtonClicked.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsRealTimePlotPage : AtomContentPageExtended
    {
#if false // repeats the constructor in AtomsRealTimePlotPage.InitializeComponent.xaml.cs, kept out of the build
        public AtomsRealTimePlotPage()
        {
            // Creates the controls declared in the XAML, so any code that touches them must come
            // after this call.
            InitializeComponent();
        }
#endif
        private async void NavigateBack()
        {
            OnBackButtonClicked();
        }
    }
}
