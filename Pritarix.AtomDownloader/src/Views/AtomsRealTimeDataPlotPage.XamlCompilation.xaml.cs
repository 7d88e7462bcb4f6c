using SkiaSharp;
using SkiaSharp.Views.Forms;
using Pritarix.Atoms;
using Plugin.Settings.Abstractions.Extensions;
using Pritarix.ViewModel;
using Pritarix.AtomDownloader.ViewModel;
using Pritarix.General.Plot2D;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
    {
    }
}
