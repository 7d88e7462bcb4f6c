/*
 * Lets the user drag a GridSplitter on Android to resize its grid. The renderer intercepts touches
 * from its children except those on the minimize, maximize and previous-full-maximize areas, so
 * those child controls still get their taps. A Down outside those areas starts a drag. Each Move
 * then sends the distance since the previous event to the element's UpdateGrid, and Up ends the
 * drag.
 */
using Android.Content;
using Android.Views;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(GridSplitter), typeof(Pritarix.XF.Droid.UI.Controls.GridSplitterRenderer))]
namespace Pritarix.XF.Droid.UI.Controls
{
    public class GridSplitterRenderer : VisualElementRenderer<Pritarix.XF.UI.Controls.GridSplitter>
    {
        /************************************************************************************
        * Propriétés, Membres Privés, Accesseurs                                            *
        ************************************************************************************/
        private Point _lastPoint;
        /// <summary>
        /// True only between a Down outside the tool areas and the next Up; Move events are passed
        /// to the base while it is false.
        /// </summary>
        private bool _dragStarted;

        /************************************************************************************
        * Constructeurs, Destructeurs                                                       *
        ************************************************************************************/
        public GridSplitterRenderer(Context context)
            : base(context)
        {

        }

        /************************************************************************************
        * Méthodes hérités                                                                  *
        ************************************************************************************/
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            // Returning false leaves a touch on a tool area to the child under it. Returning true
            // routes every other touch to OnTouchEvent here.
            if (IsPointerInsideToolsArea(e))
            {
                return false;
            }

            return true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch ((MotionEventActions)global::AndroidX.Core.View.MotionEventCompat.GetActionMasked(e))
            {
                case MotionEventActions.Down:
                    if (IsPointerInsideToolsArea(e))
                    {
                        _dragStarted = false;
                        return true;
                    }

                    // Raw coordinates are screen based, so the deltas stay right even while the
                    // splitter itself moves under the finger.
                    _lastPoint = new Point(e.RawX, e.RawY);
                    _dragStarted = true;
                    return true;

                case MotionEventActions.Up:
                    _dragStarted = false;
                    return base.OnTouchEvent(e);

                case MotionEventActions.Move:
                    if (!_dragStarted)
                    {
                        return base.OnTouchEvent(e);
                    }

                    // Raw pixel deltas are converted to device-independent units; at density 2,
                    // RawX moving from 100 to 140 sends 20. Resetting _lastPoint after each call
                    // makes every delta incremental.
                    Element.UpdateGrid(Context.FromPixels(e.RawX - _lastPoint.X), Context.FromPixels(e.RawY - _lastPoint.Y));
                    _lastPoint = new Point(e.RawX, e.RawY);
                    break;
            }

            return base.OnTouchEvent(e);
        }

        private bool IsPointerInsideToolsArea(MotionEvent e)
        {
            // A hit on any one of the three areas counts.
            GridSplitter model = Element;

            // On teste si on est dans les VisualElements de GridSplitter tels que Minimiser, Maximiser, PreviousMaximiser
            if (IsPointerInsideVisualElement(e, model.MinimizeArea))
            {
                return true;
            }

            if (IsPointerInsideVisualElement(e, model.MaximizeArea))
            {
                return true;
            }

            if (IsPointerInsideVisualElement(e, model.PreviousFullMaximizeArea))
            {
                return true;
            }

            return false;
        }

        private bool IsPointerInsideVisualElement(MotionEvent e, VisualElement visualElement)
        {
            // A missing area, or one with zero or negative size, is never hit.
            if (visualElement == null)
            {
                return false;
            }

            if (visualElement.Width <= 0 || visualElement.Height <= 0)
            {
                return false;
            }

            // The frame uses the area's X and Y, which are relative to its parent, while the
            // pointer is relative to this view.
            Rectangle frame = new Rectangle(visualElement.X, visualElement.Y, visualElement.Width, visualElement.Height);
            Point pointer = ConvertPointerToClientCoordinates(e);

            if (frame.Contains(pointer))
            {
                return true;
            }

            return false;
        }

        private Point ConvertPointerToClientCoordinates(MotionEvent e)
        {
            // Divides view-local pixels by the density and truncates to whole units; at density 3,
            // GetX 151 gives 50.
            int x = (int)(e.GetX() / this.Resources.DisplayMetrics.Density);
            int y = (int)(e.GetY() / this.Resources.DisplayMetrics.Density);
            return new Point(x, y);
        }

        /// <summary>
        /// renvoi le rectangle de l'élément répercuté par rapport au layout parent
        /// </summary>
        private Rectangle GetRawSize(VisualElement element)
        {
            double x = element.X;
            double y = element.Y;

            for (VisualElement parent = (VisualElement)element.Parent; parent != null; parent = parent.Parent as VisualElement)
            {
                x += parent.X;
                y += parent.Y;
            }

            return new Rectangle(x, y, element.Width, element.Height);
        }
    }
}
