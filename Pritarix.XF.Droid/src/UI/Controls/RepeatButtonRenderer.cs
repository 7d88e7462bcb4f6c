/*
 * Renders RepeatButton with a platform button and turns raw touch and drag events into the
 * element's press, release and click signals through IButtonController. The handlers are attached
 * on element change and removed on dispose, which also disposes the RepeatButton element.
 */
using System;
using Pritarix.XF.UI.Controls;
using Android.Content;
using Android.Views;

using AButton = Android.Widget.Button;
using XButton = Xamarin.Forms.Button;
using XColor = Xamarin.Forms.Color;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(RepeatButton), typeof(Pritarix.XF.Droid.UI.Controls.RepeatButtonRenderer))]
namespace Pritarix.XF.Droid.UI.Controls
{
    public class RepeatButtonRenderer : ButtonRenderer
    {
        public RepeatButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<XButton> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                // Removing a handler before adding it keeps a single subscription when
                // OnElementChanged runs more than once.
                this.Control.Touch -= OnTouch;
                this.Control.Touch += OnTouch;

                this.Control.Drag -= OnControlDrag;
                this.Control.Drag += OnControlDrag;
            }
        }

        private void OnControlDrag(object sender, Android.Views.View.DragEventArgs e)
        {
            var buttonController = Element as IButtonController;

            if (buttonController == null)
            {
                return;
            }

            // Started or Entered counts as a press and Ended or Exited as a release; other drag
            // actions are ignored.
            switch (e.Event.Action)
            {
                case DragAction.Ended:
                case DragAction.Exited:
                    buttonController.SendReleased();
                    break;

                case DragAction.Started:
                case DragAction.Entered:
                    buttonController.SendPressed();

                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (Control != null)
            {
                this.Control.Drag -= OnControlDrag;
                this.Control.Touch -= OnTouch;
            }

            (this.Element as RepeatButton)?.Dispose();

            base.Dispose(disposing);
        }

        private void OnTouch(object sender, TouchEventArgs args)
        {
            var buttonController = Element as IButtonController;
            if (buttonController == null)
            {
                return;
            }

            int x = (int)args.Event.GetX();
            int y = (int)args.Event.GetY();

            // A touch event outside the bounds sends Released whatever its action, so sliding off
            // the button releases it.
            if (!TouchInsideControl(x, y))
            {
                buttonController.SendReleased();
                return;
            }

            if (args.Event.Action == MotionEventActions.Down)
            {
                buttonController.SendPressed();
            }
            else if (args.Event.Action == MotionEventActions.Up)
            {
                buttonController.SendReleased();
                buttonController.SendClicked();
            }
        }

        private bool TouchInsideControl(int x, int y)
        {
            // The bounds are inclusive on all four edges.
            return x <= Control.Right && x >= Control.Left && y <= Control.Bottom && y >= Control.Top;
        }
    }
}
