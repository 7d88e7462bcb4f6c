/*
 * Renders ExtendedPolyline with a PolylineView and keeps the drawing in step with the element's
 * points and fill rule. Besides property changes, it listens to the Points collection itself, so
 * edits inside the collection also redraw. That handler moves to each new element and is removed
 * on dispose.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using Android.Graphics;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Shapes;
using AShapesPath = Android.Graphics.Path;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Pritarix.XF.UI.Controls.ExtendedPolyline), typeof(Pritarix.XF.Droid.UI.Controls.ExtendedPolylineRenderer))]
namespace Pritarix.XF.Droid.UI.Controls
{
    public class ExtendedPolylineRenderer : PolylineRenderer
    {
        public ExtendedPolylineRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Polyline> args)
        {
            if (Control == null)
            {
                // The native view is created before the base call so that Control exists when
                // base.OnElementChanged runs.
                SetNativeControl(new PolylineView(Context));
            }

            base.OnElementChanged(args);

            if (args.OldElement != null)
            {
                // Detaching from the old collection stops a replaced element from redrawing this
                // view.
                args.OldElement.Points.CollectionChanged -= OnCollectionChanged;
            }

            if (args.NewElement != null)
            {
                args.NewElement.Points.CollectionChanged += OnCollectionChanged;
                UpdatePoints();
                UpdateFillRule();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(sender, args);

            // Assigning a new Points value is redrawn here; item edits in the collection arrive
            // through OnCollectionChanged instead.
            if (args.PropertyName == Xamarin.Forms.Shapes.Polyline.PointsProperty.PropertyName)
            {
                UpdatePoints();
            }
            else if (args.PropertyName == Xamarin.Forms.Shapes.Polyline.FillRuleProperty.PropertyName)
            {
                UpdateFillRule();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && Element != null)
            {
                Element.Points.CollectionChanged -= OnCollectionChanged;
            }
        }

        void UpdatePoints()
        {
            Control.UpdatePoints(Element.Points);
        }

        void UpdateFillRule()
        {
            // Nonzero maps to true, and any other rule, such as EvenOdd, maps to false.
            Control.UpdateFillMode(Element.FillRule == FillRule.Nonzero);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdatePoints();
        }
    }
}
