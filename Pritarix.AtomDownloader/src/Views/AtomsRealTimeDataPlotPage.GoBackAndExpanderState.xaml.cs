/*
 * Declares one part of a sensor plot page that registers two-way bindable properties for its
 * serial-number frame layout and internet status, each with a default used until a binding or
 * setter changes it. A back action passes control on to OnBackButtonClicked. Static members hold
 * the parameters-panel expanded state and a UI-ready flag. Because they are static, every instance
 * of the page shares them, and they outlive any single page.
 */
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Pritarix.AtomDownloader.Views
{
    /// <summary>
    /// AtomsRealTimeDataPlotPage
    /// </summary>
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
    {
#if false // repeats the bindable properties of AtomsRealTimeDataPlotPage.xaml.cs (other defaults), kept out of the build
        // Properties

        // SerialNumberMargin
        /// <summary>
        /// SerialNumberMargin : Thickness
        /// </summary>
        public static readonly Thickness DefaultSerialNumberMargin = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Two-way mode lets a bound control write margin changes back to the page. The default is
        /// zero thickness on all four sides.
        /// </summary>
        public static readonly BindableProperty SerialNumberMarginProperty =
            BindableProperty.Create(nameof(SerialNumberMargin),
                typeof(Thickness), typeof(AtomsRealTimeDataPlotPage), DefaultSerialNumberMargin, BindingMode.TwoWay);

        // SerialNumberFrameWidth
        /// <summary>
        /// SerialNumberFrameWidth : double
        /// </summary>
        public static readonly double DefaultSerialNumberFrameWidth = 30;
        public static readonly BindableProperty SerialNumberFrameWidthProperty =
            BindableProperty.Create(nameof(SerialNumberFrameWidth),
                typeof(double), typeof(AtomsRealTimeDataPlotPage), DefaultSerialNumberFrameWidth, BindingMode.TwoWay);

        // SerialNumberFrameHeight
        /// <summary>
        /// SerialNumberFrameHeight : double
        /// </summary>
        public static readonly double DefaultSerialNumberFrameHeight = 30;
        /// <summary>
        /// Width and height share the same default of 30 but are registered separately, so each can
        /// be bound on its own.
        /// </summary>
        public static readonly BindableProperty SerialNumberFrameHeightProperty =
            BindableProperty.Create(nameof(SerialNumberFrameHeight),
                typeof(double), typeof(AtomsRealTimeDataPlotPage), DefaultSerialNumberFrameHeight, BindingMode.TwoWay);

        // IsInternetAvailable
        /// <summary>
        /// IsInternetAvailable : bool
        /// </summary>
        public static readonly BindableProperty IsInternetAvailableProperty =
            BindableProperty.Create(nameof(IsInternetAvailable),
                typeof(bool), typeof(AtomsRealTimeDataPlotPage), false, BindingMode.TwoWay);

        // InternetStatus
        /// <summary>
        /// InternetStatus : string
        /// </summary>
        public static readonly BindableProperty InternetStatusProperty =
            BindableProperty.Create(nameof(InternetStatus),
                typeof(string), typeof(AtomsRealTimeDataPlotPage), "", BindingMode.TwoWay);
#endif

        /// <summary>
        /// Delegates straight to OnBackButtonClicked and does no work of its own.
        /// </summary>
        private async void GoBack()
        {
            OnBackButtonClicked();
        }

        // Cache parameter expansion status
        public static bool IsParametersExpanderExpanded { get; set; } = true;

#if false // repeats UIReady of AtomsRealTimeDataPlotPage.xaml.cs, kept out of the build
        /// <summary>
        /// UIReady
        /// </summary>
        public static bool UIReady = false;
#endif
    }
}
