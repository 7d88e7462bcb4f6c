/*
 * The per-atom cell template that AtomsPage's InitializeComponent piece loads for its
 * list. Each cell shows one AtomViewModel: serial number,
 * the download status of its files, the download progress and time left, and the last command's
 * status.
 */
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsPage : AtomContentPageExtended
    {
        public class AtomCellTemplate
        {
            internal AtomsPage root;
            public object[] parentValues;

            public object LoadDataTemplate()
            {
                var resources = root.Resources;

                var serialNumberLabel = new Label { FontAttributes = FontAttributes.Bold, TextColor = (Color)resources["AtomStandardTextColor"] };
                serialNumberLabel.SetBinding(Label.TextProperty, "SerialNumber");

                var filesLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                filesLabel.SetBinding(Label.TextProperty, "FormattedFilesNumberStatus");

                var progressBar = new ProgressBar { ProgressColor = (Color)resources["AtomDownloadProgressColor"] };
                progressBar.SetBinding(ProgressBar.ProgressProperty, "PercentCompletedDividedbyHundred");

                var percentLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                percentLabel.SetBinding(Label.TextProperty, "FormattedPercentCompletedWithSymbol");

                var timeRemainingLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                timeRemainingLabel.SetBinding(Label.TextProperty, "FormattedTimeRemaining");

                var commandStatusLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                commandStatusLabel.SetBinding(Label.TextProperty, "CommandStatusDescription");

                var layout = new StackLayout
                {
                    Padding = new Thickness(5),
                    BackgroundColor = (Color)resources["ListViewCellStandardBackgroundColor"],
                    Children =
                    {
                        serialNumberLabel,
                        filesLabel,
                        progressBar,
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { percentLabel, timeRemainingLabel } },
                        commandStatusLabel
                    }
                };

                return new ViewCell
                {
                    View = new Frame
                    {
                        Margin = new Thickness(0, 5),
                        Padding = new Thickness(0),
                        BorderColor = (Color)resources["ListViewCellStandardBorderColor"],
                        Content = layout
                    }
                };
            }
        }
    }
}
