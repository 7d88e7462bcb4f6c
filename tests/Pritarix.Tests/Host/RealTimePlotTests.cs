using System.Collections.Generic;
using System.Linq;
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

                rig.See("5 s");
                rig.Do("tap " + rig.NumberBelow("Data Width", "+"));
                rig.See("6 s");

                rig.Do("back");
                rig.See("Data Survey Setup");
                Assert.True(HostRig.WaitUntil(() => !atom.RealTimeMonitor));
            }
        }
    }
}
