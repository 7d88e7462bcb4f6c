/*
 * Replaces the stock picker's tap behaviour with an alert dialog holding a NumberPicker wheel
 * built from the element's items. A click on the native control builds and shows the dialog. OK
 * writes the wheel value back as SelectedIndex, refreshes the control text and sends an
 * "OnOkClicked" message with the model as sender, while Cancel sends "OnCancelClicked". Focus is
 * set true when the dialog opens and false on OK or dismissal.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Pritarix.XF.Internal;
using Pritarix.XF.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Pritarix.XF.UI.Controls.ExtendedPicker), typeof(Pritarix.XF.Droid.UI.Controls.CustomExtentedPickerRenderer))]
namespace Pritarix.XF.Droid.UI.Controls
{
    public class CustomExtentedPickerRenderer : PickerRenderer
    {
        /// <summary>
        /// Kept so Dispose can dismiss a dialog still on screen.
        /// </summary>
        private AlertDialog _dialog;

        private IElementController ElementController => Element;

        public CustomExtentedPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // Subscribing only when there was no previous element attaches the click handler
                // once, on first attachment.
                if (e.OldElement == null)
                {
                    if (Control != null)
                    {
                        Control.Gravity = GravityFlags.CenterHorizontal;
                        Control.Click += OnControlClicked;
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true, so the control no longer calls back into this
            // renderer.
            if (Control != null)
                Control.Click -= OnControlClicked;

            if (disposing && _dialog != null)
            {
                _dialog.Dismiss();
                _dialog = null;
            }

            base.Dispose(disposing);
        }

        private void OnControlClicked(object sender, EventArgs e)
        {
            Picker model = Element;

            var picker = new NumberPicker(Context);
            if (model.Items != null && model.Items.Any())
            {
                // The wheel indexes items directly, so for three items the range is 0 to 2.
                picker.MaxValue = model.Items.Count - 1;
                picker.MinValue = 0;
                picker.SetDisplayedValues(model.Items.ToArray());
                picker.WrapSelectorWheel = false;
                // Stops the wheel's inner text field from taking focus, so values change only by
                // scrolling.
                picker.DescendantFocusability = DescendantFocusability.BlockDescendants;
                picker.Value = model.SelectedIndex;
            }
            var layout = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
            layout.AddView(picker);
            ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, true);
            var builder = new AlertDialog.Builder(Context);
            builder.SetView(layout);
            builder.SetTitle(model.Title ?? "");
            builder.SetNegativeButton($"{PritarixLibraryCultures.Localize($"{LibResources.Cancel}")}" + "  ", (s, a) =>
                   MessagingCenter.Send<object>(model, "OnCancelClicked"));
            builder.SetPositiveButton($"{PritarixLibraryCultures.Localize($"{LibResources.OK}")}" + "  ", (s, a) =>
            {
                // The wheel value is read only here, at OK time, so scrolling then cancelling
                // leaves SelectedIndex unchanged.
                ElementController.SetValueFromRenderer(Picker.SelectedIndexProperty, picker.Value);
                if (Element != null)
                {
                    // SelectedIndex may be -1, which would not index into Items.
                    if (model.Items.Count > 0 && Element.SelectedIndex >= 0)
                    {
                        Control.Text = model.Items[Element.SelectedIndex];
                    }
                    ElementController.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
                }
                MessagingCenter.Send<object>(model, "OnOkClicked");
            });
            
            _dialog = builder.Create();
            // Dismissal also follows OK, Cancel, back or an outside tap, so focus is cleared on
            // every closing path.
            _dialog.DismissEvent += (object ssender, EventArgs args) =>
            {
                ElementController?.SetValueFromRenderer(VisualElement.IsFocusedProperty, false);
            };
            _dialog.Show();
        }
    }
}
