/*
 * Code-behind for a page whose XAML is compiled at build time; its only state is one view-model
 * reference.
 */
using Pritarix.Standard.Atoms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Collections.Concurrent;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
    {
        /// <summary>
        /// Starts null until something assigns it.
        /// </summary>
        AtomsRealTimeDataPageVM realTimeVM;
    }
}
