using System.Collections.Generic;
using System.Linq;
using Pritarix.AtomDownloader;
using Pritarix.AtomDownloader.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;

namespace Pritarix.Tests.HostJobs
{
    [Collection("App host")]
    public class RealTimePlotTests
    {
        private static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        [Fact]
        public void MonitorStreamsToATraceDrawnOnTheCanvasDisplaySettingsChangeAndBackStopsIt()
        {
            using (var rig = new HostRig(devices: 1))
            {
                var atom = rig.Devices.Devices[0];
                rig.See("Data Survey Setup");
                rig.Do("tap Real-time Plot");
                rig.See("100001 | (drawing");
                Assert.True(HostRig.WaitUntil(() => atom.RealTimeMonitor && atom.Recording));

                int drawnPixels = 0, tracePoints = 0;
                rig.OnUi(() =>
                {
                    var canvas = Tree(rig.Host.Screen.Shown).OfType<SKCanvasView>().Single(c => c.BindingContext is AtomViewModelXF);
                    canvas.PaintSurface += (s, e) =>
                    {
                        tracePoints = ((AtomViewModelXF)canvas.BindingContext).DataPointsChannelZ.Count;
                        using (var image = e.Surface.Snapshot())
                        using (var bitmap = SKBitmap.FromImage(image))
                            drawnPixels = bitmap.Pixels.Count(p => p.Alpha != 0);
                    };
                    return 0;
                });
                Assert.True(HostRig.WaitUntil(() => tracePoints > 1 && drawnPixels > 0), "no trace drawn");

                // The steppers reach the view models, the plot and the saved settings, not only their labels.
                rig.See("1 Atoms Detected");
                var settings = App.Settings.RealTimeMonitorSettings;
                var viewModel = rig.OnUi(() => (AtomViewModelXF)Tree(rig.Host.Screen.Shown).OfType<SKCanvasView>().Single(c => c.BindingContext is AtomViewModelXF).BindingContext);
                double plotHeight = rig.OnUi(() => viewModel.SKCanvasView.Height);
                rig.See("5 s");
                rig.Do("tap " + rig.NumberBelow("Data Width", "+"));
                rig.See("6 s");
                Assert.True(HostRig.WaitUntil(() => viewModel.AmountOfDataToDisplayInSeconds == 6 && settings.AmountOfDataToDisplayInSeconds == 6), "data width not taken");
                rig.Do("tap " + rig.NumberBelow("Amplitude Scale", "+"));
                rig.See("0.6 mV");
                Assert.True(HostRig.WaitUntil(() => viewModel.HalfScaleValueInMilliVolt == 0.6 && settings.HalfScaleValueInMilliVolt == 0.6), "amplitude scale not taken");
                rig.Do("tap " + rig.NumberBelow("Rows height", "+"));
                rig.See("90");
                Assert.True(HostRig.WaitUntil(() => rig.OnUi(() => viewModel.SKCanvasView.Height) == plotHeight + 10 && settings.GraphHeight == 90), "rows height not taken");

                rig.Do("back");
                rig.See("Data Survey Setup");
                Assert.True(HostRig.WaitUntil(() => !atom.RealTimeMonitor));
            }
        }
    }
}
