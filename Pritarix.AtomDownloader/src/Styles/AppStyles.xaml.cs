/*
 * Holds the app's shared styles as a compiled XAML resource dictionary, loaded by its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppStyles : ResourceDictionary
    {
        public AppStyles()
        {
            InitializeComponent();
        }
    }
}
