/*
 * Sizes the panel's four numeric entry boxes from their font sizes, with floors that depend on
 * platform and device kind, and fills the bound view model with starting values. The constructor
 * loads the XAML first, which creates the view model and the entries. It then subscribes to
 * measure invalidation so that every relayout runs the sizing again. Values written to the view
 * model reach the entries and sliders through the XAML bindings.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.RangeSlider.Forms;
using Pritarix.XF.ViewModels;


namespace Pritarix.XF.UI.Controls
 {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GpsSimulatorControl : Pritarix.XF.UI.Views.ContentViewBase
     {
        private void ResizeControls()
         {
            // These defaults apply off Android, and the Android branch replaces them. minHeight is
            // the floor for widths and minWidth is the floor for heights.
            double minHeight = 70d;
            double minWidth = 40d;

            double heightMin;
            double widthRange;
            double widthBearing;
            double widthGPSRate;

            if (Device.RuntimePlatform == Device.Android)
             {
                minHeight = 70d;
                minWidth = 50d;

                if (Device.Idiom == TargetIdiom.Desktop)
                 {
                    minHeight = 50d;
                    minWidth = 40d;
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                 {
                    minHeight = 30d;
                    minWidth = 20d;
                }

                // The height is the font size plus padding, but never below the floor. For
                // example, a font size of 14 on an Android phone gives max(50, 18) = 50.
                heightMin = Math.Max(minWidth, this.minSpeedEntry.FontSize + 4);

                // Widths scale with the font size. A font size of 14 gives 2.5 * 14 = 35, which is
                // raised to the floor of 70.
                widthRange = Math.Max(minHeight, (2.5 * this.minSpeedEntry.FontSize));
                widthBearing = Math.Max(minHeight, (4 * this.bearingEntry.FontSize));
                widthGPSRate = Math.Max(minHeight, (3 * this.gpsSamplingRateEntry.FontSize));
            }
            else
             {
                // Other platforms get more padding (16) and larger multipliers, with the fixed
                // floors of 40 and 70.
                heightMin = Math.Max(minWidth, this.minSpeedEntry.FontSize + 16);

                widthRange = Math.Max(minHeight, (3.5 * this.minSpeedEntry.FontSize));
                widthBearing = Math.Max(minHeight, (5 * this.bearingEntry.FontSize));
                widthGPSRate = Math.Max(minHeight, (4 * this.gpsSamplingRateEntry.FontSize));
            }

            // Both speed entries share one width, and all four entries share one height.
            this.minSpeedEntry.WidthRequest = widthRange;
            this.maxSpeedEntry.WidthRequest = widthRange;
            this.bearingEntry.WidthRequest = widthBearing;
            this.gpsSamplingRateEntry.WidthRequest = widthGPSRate;

            this.minSpeedEntry.HeightRequest = heightMin;
            this.maxSpeedEntry.HeightRequest = heightMin;
            this.bearingEntry.HeightRequest = heightMin;
            this.gpsSamplingRateEntry.HeightRequest = heightMin;
         }

        /// <summary>
        /// This runs on every measure invalidation, so font size changes reach the entry sizes.
        /// </summary>
        private void GpsSimulatorControlMeasureInvalidated(object sender, EventArgs e)
         {
            this.ResizeControls();
        }

        public Pritarix.XF.ViewModels.GPSSimulatorViewModel GpsSimulator { get { return this.gpsSimulatorViewModel; } }

        public GpsSimulatorControl()
         {
            // This must come first, because it creates gpsSimulatorViewModel and the named
            // entries.
            this.InitializeComponent();

            this.MeasureInvalidated += GpsSimulatorControlMeasureInvalidated;

            // The slider bounds (0 to 200) are set before the user range (0 to 5) that lies inside
            // them.
            GpsSimulator.UserGPSSamplingRateInMilliSecond = 500;
            GpsSimulator.MaximumSpeedInKilometersPerHour = 200;
            GpsSimulator.MinimumSpeedInKilometersPerHour = 0;

            GpsSimulator.UserMaximumSpeedInKilometersPerHour = 5;
            GpsSimulator.UserMinimumSpeedInKilometersPerHour = 0;

            GpsSimulator.CurrentSpeedInKilometersPerHour = 5;

            GpsSimulator.UserBearing = 45;
            GpsSimulator.UserAcrossLineGPSIntervalInMeter = 10;
        }
    }
}
