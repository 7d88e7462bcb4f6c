/*
 * Builds, in code rather than XAML, the help panel of the atoms command page: a pale yellow
 * vertical stack of translated help labels followed by two rows pairing a command icon with its
 * translated description. CreateHelpView assembles the panel from CreateHelpLabel and
 * CreateCommandHelpRow. Both get their text through TranslateText, and the rows get their icons
 * through LoadImageResource. These helpers reuse the markup extensions outside XAML by calling
 * ProvideValue directly.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pritarix.AtomDownloader.Extensions;
using Pritarix.AtomDownloader.Internal;

using Pritarix.Standard.Atoms;
using Pritarix.XF;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsCommandPage : AtomContentPageExtended
    {
        /// Builds the help panel describing the readings, settings and commands.
        private View CreateHelpView()
        {
            var helpLayout = new StackLayout
            {
                Padding = new Thickness(4),
                BackgroundColor = Color.FromHex("#F7F7A5"),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The order of these calls sets the top-to-bottom order of the help text, and each
            // argument is a translation key rather than the shown text.
            helpLayout.Children.Add(CreateHelpLabel("SampleRateHelp"));
            helpLayout.Children.Add(CreateHelpLabel("GainHelp"));
            helpLayout.Children.Add(CreateHelpLabel("FirmwareVersionHelp"));
            helpLayout.Children.Add(CreateHelpLabel("BatteryHelp"));
            helpLayout.Children.Add(CreateHelpLabel("DirHelp"));
            helpLayout.Children.Add(CreateHelpLabel("UpdateParameterHelp"));
            helpLayout.Children.Add(CreateHelpLabel("ParameterNotSameOrSetHelp"));
            helpLayout.Children.Add(CreateHelpLabel("SurveySetupSlideLeftHelp"));
            helpLayout.Children.Add(CreateHelpLabel("SurveySetupSlideRightHelp"));
            helpLayout.Children.Add(CreateHelpLabel("SurveySetupNote"));

            // Icon rows follow the plain labels; the first argument names an embedded image
            // resource and the second is a translation key.
            helpLayout.Children.Add(CreateCommandHelpRow("Pritarix.AtomDownloader.Images.DeleteFilesCommand16x16.png", "FormatHelp"));
            helpLayout.Children.Add(CreateCommandHelpRow("Pritarix.AtomDownloader.Images.BeepCommand16x16.png", "BeepHelp"));

            return helpLayout;
        }

        private static Label CreateHelpLabel(string textKey)
        {
            return new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                Text = TranslateText(textKey),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        private static StackLayout CreateCommandHelpRow(string imageResource, string textKey)
        {
            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // Equal requested and minimum sizes of 32 on both axes hold the icon to a fixed
            // 32-unit square beside its label.
            row.Children.Add(new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 32,
                MinimumWidthRequest = 32,
                Source = LoadImageResource(imageResource),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 32
            });

            // The top margin of 10 shifts the description down relative to the icon.
            row.Children.Add(new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Text = TranslateText(textKey),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            });

            return row;
        }

        private static string TranslateText(string textKey)
        {
            // A null service provider is enough because the shown translate extensions never read
            // it.
            return (string)new TranslateExtension { Text = textKey }.ProvideValue(null);
        }

        private static ImageSource LoadImageResource(string source)
        {
            // The same direct ProvideValue call turns an embedded resource name into the icon's
            // ImageSource.
            return (ImageSource)new ImageResourceExtension { Source = source }.ProvideValue(null);
        }
    }
}
