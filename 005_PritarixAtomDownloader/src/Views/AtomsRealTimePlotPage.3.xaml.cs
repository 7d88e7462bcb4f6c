/*
 * Code-behind for a compiled-XAML page: the constructor builds the markup's controls, and a
 * private helper routes back navigation to the inherited OnBackButtonClicked.
 */
using Pritarix.AtomDownloader.Code;
using Pritarix.AtomSvcUwp;
using Pritarix.CSharp;
using Pritarix.CSharp.Utils;
using Pritarix.CSharp.WiFi;
using Pritarix.MathS;
using Pritarix.MathS.Statistics;
using Pritarix.XF.Controls;
using Pritarix.XF.Converters;
using Pritarix.XF.Utils.Wifi;
using Pritarix.XF.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtomsRealTimePlotPage : AtomContentPageExtended
    {
        public AtomsRealTimePlotPage()
        {
            // Creates the controls declared in the XAML, so any code that touches them must come
            // after this call.
            InitializeComponent();
        }
        private async void NavigateBack()
        {
            OnBackButtonClicked();
        }
    }
}
