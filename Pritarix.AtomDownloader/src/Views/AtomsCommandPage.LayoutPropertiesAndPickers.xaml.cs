/*
 * Part of a page that either stores the sample rate and gain pickers' choices in their view models
 * or resets the pickers to the stored choices. ApplyPickerSelection and RestorePickerSelection
 * find the picker by comparing the sender with the sampleRatePicker and gainPicker fields, then
 * write to or read from the matching view model, and unfocus that picker. Bindable properties with
 * static defaults hold the serial number margin and frame size, and a static flag holds the
 * parameters expander state for every instance of the page.
 */
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsCommandPage : AtomContentPageExtended
    {

        /// <summary>
        /// Static, so all instances share one value, which starts as true.
        /// </summary>
        public static bool IsParametersExpanderExpanded { get; set; } = true;

        public static readonly Thickness DefaultSerialNumberMargin = new Thickness(0, 0, 0,
            0);

        /// <summary>
        /// Bindings to this property default to two-way.
        /// </summary>
        public static readonly BindableProperty SerialNumberMarginProperty =
            BindableProperty.Create(nameof(SerialNumberMargin), typeof(Thickness), typeof(AtomsCommandPage),
                DefaultSerialNumberMargin,
                BindingMode.TwoWay);


        public static readonly double DefaultSerialNumberFrameWidth = 30;

        public static readonly BindableProperty SerialNumberFrameWidthProperty =
            BindableProperty.Create(nameof(SerialNumberFrameWidth), typeof(double), typeof(AtomsCommandPage),
                DefaultSerialNumberFrameWidth,
                BindingMode.TwoWay);


        public static readonly double DefaultSerialNumberFrameHeight = 100;

        public static readonly BindableProperty SerialNumberFrameHeightProperty =
            BindableProperty.Create(nameof(SerialNumberFrameHeight), typeof(double), typeof(AtomsCommandPage),
                DefaultSerialNumberFrameHeight,
                BindingMode.TwoWay);


        private void ApplyPickerSelection(object sender)
        {
            // Reference comparison, so a sender that is neither picker changes nothing.
            if (sender == (sampleRatePicker as CustomExtentedPicker))
            {
                // With no selection, the view model keeps its old value and the picker stays
                // focused.
                if (sampleRatePicker.SelectedItem != null)
                {
                    SampleRatesViewModel.SelectedSampleRate = (SampleRate) sampleRatePicker.SelectedItem;
                    // Runs only after the view model holds the new choice.
                    SetSampleRate();
                    ((CustomExtentedPicker) sender).Unfocus();
                }
            }
            else if (sender == (gainPicker as CustomExtentedPicker))
            {
                if (gainPicker.SelectedItem != null)
                {
                    GainsViewModel.SelectedGain = (Gain) gainPicker.SelectedItem;
                    SetGain();
                    ((CustomExtentedPicker) sender).Unfocus();
                }
            }
        }

        private void RestorePickerSelection(object sender)
        {
            if (sender == (sampleRatePicker as CustomExtentedPicker))
            {
                // Puts back the value last stored by ApplyPickerSelection, or the view model's
                // initial value.
                sampleRatePicker.SelectedItem = SampleRatesViewModel.SelectedSampleRate;
                sampleRatePicker.Unfocus();
            }
            else if (sender == (gainPicker as CustomExtentedPicker))
            {
                gainPicker.SelectedItem = GainsViewModel.SelectedGain;
                gainPicker.Unfocus();
            }
        }

        private async void OnBackButtonClick()
        {
            OnBackButtonClicked();
        }
    }
}
