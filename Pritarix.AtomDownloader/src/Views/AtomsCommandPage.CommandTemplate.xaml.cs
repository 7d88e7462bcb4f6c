using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Pritarix.XF.UI.Controls;
using Pritarix.AtomDownloader.Internal;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsCommandPage : AtomContentPageExtended
    {
#if false // another design of the two handlers (AtomSampleRate, SeismicDataSampleResourceId, CommandList); AtomsCommandPage.EventHandlers holds the ones this page uses
        public void OnDeleteAllAtomsSeismicDataFilesButtonClicked(object sender, EventArgs e)
        {
            string commandName = "DeleteAllAtomsSeismicDataFiles";

            int sampleRate;
            int sampleResourceId;
            double gain;

            if (sampleRatePicker.IsValidIndex(sampleRatePicker.SelectedIndex))
            {
                sampleRate = (int)sampleRatePicker.SelectedItem;
            }
            else
            {
                return;
            }

            if (gainPicker.IsValidIndex(gainPicker.SelectedIndex))
            {
                gain = (double)gainPicker.SelectedItem;
            }
            else
            {
                return;
            }

            switch (sampleRate)
            {
                case (int)AtomSampleRate.sr62p5:
                    sampleResourceId = (int)SeismicDataSampleResourceId.adc_dd_62p5sps;
                    break;

                case (int)AtomSampleRate.sr125:
                    sampleResourceId = (int)SeismicDataSampleResourceId.adc_dd_125sps;
                    break;

                case (int)AtomSampleRate.sr250:
                    sampleResourceId = (int)SeismicDataSampleResourceId.adc_dd_250sps;
                    break;

                case (int)AtomSampleRate.sr500:
                    sampleResourceId = (int)SeismicDataSampleResourceId.adc_dd_500sps;
                    break;

                case (int)AtomSampleRate.sr1000:
                    sampleResourceId = (int)SeismicDataSampleResourceId.adc_dd_1000sps;
                    break;

                case (int)AtomSampleRate.sr2000:
                    sampleResourceId = (int)SeismicDataSampleResourceId.adc_dd_2000sps;
                    break;

                default:
                    return;
            }

            DeleteAllAtomsSeismicDataFiles(commandName, sampleResourceId, gain);
        }

        public void OnPowerDownAllAtomsButtonClicked(object sender, EventArgs e)
        {
            AtomsCommandPage page = Navigation.NavigationStack[0] as AtomsCommandPage;

            SendPowerDownAllCommand(page.CommandList);
        }
#endif

        private View CreateCommandTemplateContent()
        {
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            string pickerTitle = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                ? "             "
                : "";

            var grid = new Grid
            {
                Padding = new Thickness(4),
                BackgroundColor = Color.FromHex("#F7F7A5"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            for (int row = 0; row < 8; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Sample rate selection
            var selectSampleRateLabel = new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("SelectSampleRate")
            };
            grid.Children.Add(selectSampleRateLabel, 0, 0);

            var sampleRatePickerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var sampleRatePicker = new CustomExtentedPicker
            {
                StyleId = "sampleRatePicker",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Title = pickerTitle
            };
            sampleRatePicker.SetValue(ExtentedPicker.ItemTextProperty, "Name");
            sampleRatePicker.SetBinding(ExtentedPicker.ItemsSourceProperty, new Binding("SampleRatesViewModel.SampleRateList", source: this));
            sampleRatePicker.SelectedIndexChanged += SampleRatePickerSelectedIndexChanged;
            sampleRatePicker.SetDynamicResource(VisualElement.StyleProperty, "setupPickerStyle");
            sampleRatePicker.Unfocused += OnSampleRatePickerUnfocused;
            sampleRatePickerLayout.Children.Add(sampleRatePicker);
            grid.Children.Add(sampleRatePickerLayout, 0, 1);

            var sampleRateStatusLabel = new Label
            {
                StyleId = "sampleRateStatusLabel",
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            sampleRateStatusLabel.SetBinding(Label.TextProperty, new Binding("SampleRatesViewModel.SampleRateStatus", source: this));
            grid.Children.Add(sampleRateStatusLabel, 0, 2);

            // Gain selection
            var selectGainLabel = new Label
            {
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("SelectGain")
            };
            grid.Children.Add(selectGainLabel, 0, 3);

            var gainPickerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var gainPicker = new CustomExtentedPicker
            {
                StyleId = "gainPicker",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Title = pickerTitle
            };
            gainPicker.SetValue(ExtentedPicker.ItemTextProperty, "Name");
            gainPicker.SetBinding(ExtentedPicker.ItemsSourceProperty, new Binding("GainsViewModel.GainList", source: this));
            gainPicker.SelectedIndexChanged += GainPickerSelectedIndexChanged;
            gainPicker.SetDynamicResource(VisualElement.StyleProperty, "setupPickerStyle");
            gainPicker.Unfocused += OnGainPickerUnfocused;
            gainPickerLayout.Children.Add(gainPicker);
            grid.Children.Add(gainPickerLayout, 0, 4);

            var gainStatusLabel = new Label
            {
                StyleId = "gainStatusLabel",
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gainStatusLabel.SetBinding(Label.TextProperty, new Binding("GainsViewModel.GainStatus", source: this));
            grid.Children.Add(gainStatusLabel, 0, 5);

            // Commands
            var deleteAllButton = new Button
            {
                Text = Translate("DeleteAllAtomsSeismicDataFiles")
            };
            deleteAllButton.Clicked += OnDeleteAllAtomsSeismicDataFilesButtonClicked;
            deleteAllButton.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            grid.Children.Add(deleteAllButton, 0, 6);

            var powerDownAllButton = new Button
            {
                Text = Translate("PowerOffEveryAtoms")
            };
            powerDownAllButton.Clicked += OnPowerDownAllAtomsButtonClicked;
            powerDownAllButton.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            grid.Children.Add(powerDownAllButton, 0, 7);

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);
            nameScope.RegisterName("sampleRatePicker", sampleRatePicker);
            nameScope.RegisterName("sampleRateStatusLabel", sampleRateStatusLabel);
            nameScope.RegisterName("gainPicker", gainPicker);
            nameScope.RegisterName("gainStatusLabel", gainStatusLabel);

            return grid;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
