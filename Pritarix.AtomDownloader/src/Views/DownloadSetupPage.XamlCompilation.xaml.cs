using Pritarix.XF;
using Pritarix.XF.UI.Controls;
using System.Timers;
using Pritarix.AtomDownloader.Controllers;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Pritarix.Atoms;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
    }
}
