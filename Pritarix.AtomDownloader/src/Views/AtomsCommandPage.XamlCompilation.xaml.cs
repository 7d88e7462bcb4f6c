using Pritarix.Atom;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.XF.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    using XF;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtomsCommandPage : AtomContentPageExtended
    {
    }
}
