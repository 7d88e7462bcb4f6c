using SkiaSharp;
using SkiaSharp.Views.Forms;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.AtomDownloader.Resources;
using Pritarix.AtomDownloader.Services;
using Pritarix.Standard.Atoms.Model;
using static Pritarix.XF.UI.Services.DialogService;
using Pritarix.Standard.Atoms.Services;
using Pritarix.Standard.Atoms;
using Pritarix.Standard;
using Pritarix.XF.App;
using Pritarix.Standard.Atoms.Extensions;
using Pritarix.XF.UI.Controls;

namespace Pritarix.AtomDownloader.Views {
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended {

    }
}
