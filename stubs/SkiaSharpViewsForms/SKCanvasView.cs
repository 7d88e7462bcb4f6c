/*
 * Stand-in for the SkiaSharp.Views.Forms package, which no package registry here serves. It holds
 * only what the app calls: SKCanvasView, a Xamarin.Forms view that raises PaintSurface when
 * InvalidateSurface is called and when it gets its size, handing over a real SkiaSharp raster surface of the view's size;
 * SKPaintSurfaceEventArgs with that Surface and its Info; and Color.ToSKColor. The drawing itself
 * is done by SkiaSharp. A view that has no size yet (not laid out) is not painted.
 */
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// As on a platform, a view is painted once it gets its size and again when it changes.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        /// <summary>
        /// Paints at once on the calling thread: a surface of Width x Height pixels is made, handed
        /// to the PaintSurface handlers and then released.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Round(Width);
            var height = (int)Math.Round(Height);
            if (width <= 0 || height <= 0 || PaintSurface == null)
                return;

            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
