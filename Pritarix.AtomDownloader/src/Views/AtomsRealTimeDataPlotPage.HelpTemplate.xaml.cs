/*
 * Builds the help panel for the real-time plot page as a vertical, pale-yellow StackLayout holding
 * one translated label per help topic. LoadDataTemplate adds the labels in a fixed order and
 * returns the finished layout typed as object. CreateHelpLabel gives every label the same layout
 * and looks up its text through Translate. Only the slide-row label's visibility depends on an
 * application resource.
 */
namespace Pritarix.AtomDownloader.Views {
    using SkiaSharp;
    using SkiaSharp.Views.Forms;
    using Pritarix.AtomDownloader.ViewModels;
    using Pritarix.XF;
    using Pritarix.XF.UI.Controls;
    using Pritarix.XF.UI.Converters;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Pritarix.AtomDownloader.Resources;
    using Pritarix.AtomDownloader.Internal;

    public partial class AtomsRealTimeDataPlotPage : Pritarix.AtomDownloader.Views.AtomContentPageExtended {
        private sealed class HelpTemplateLoader {
            internal object LoadDataTemplate() {
                var helpLayout = new StackLayout {
                    Padding = new Thickness(4),
                    BackgroundColor = Color.FromRgb(247, 247, 165),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // Labels stack top to bottom in the order they are added, so this call order sets
                // the order shown on screen.
                helpLayout.Children.Add(CreateHelpLabel("DataWidthHelp"));
                helpLayout.Children.Add(CreateHelpLabel("AmplitudeScaleHelp"));
                helpLayout.Children.Add(CreateHelpLabel("GraphHeightHelp"));

                Label slideRowLabel = CreateHelpLabel("SlideRowHelp");
                object swipeHelpEnabled;
                // Visibility changes only when the application, its resources and the key all
                // exist and the value is a bool; for example, false hides the label. In every
                // other case the label keeps its default and stays visible.
                if (Application.Current != null
                    && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue("swipeItemHelpEnable", out swipeHelpEnabled)
                    && swipeHelpEnabled is bool) {
                    slideRowLabel.IsVisible = (bool)swipeHelpEnabled;
                }
                // The label is added even when it is hidden, so its place in the order is kept.
                helpLayout.Children.Add(slideRowLabel);

                helpLayout.Children.Add(CreateHelpLabel("SaveDataToSeisImagerHelp"));
                helpLayout.Children.Add(CreateHelpLabel("UploadDataToCloudHelp"));

                return helpLayout;
            }

            private static Label CreateHelpLabel(string textKey) {
                return new Label {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    Text = Translate(textKey),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
            }

            private static string Translate(string key) {
                // The cast with as gives null, not an exception, when the translated value is not
                // a string.
                return new TranslateExtension { Text = key }.ProvideValue(null) as string;
            }
        }
    }
}
