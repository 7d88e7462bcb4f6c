/*
 * The named fields and the template loaders that AtomsCommandPage's InitializeComponent piece
 * uses. The help and acquisition-parameters loaders build their views with the builders of
 * the .HelpView and .CommandTemplate pieces; the per-atom template shows one
 * AtomViewModel (serial number, sample rate, gain, firmware, battery, files, command status) with
 * the erase and beep commands as swipe items and, where there is no touch screen, as buttons.
 */
using Xamarin.Forms;
using Expander = Pritarix.XF.UI.Controls.Expander;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsCommandPage : AtomContentPageExtended
    {
        private AtomsCommandPage atomsPage;
        private CollectionView atomsListView;
        private StackLayout listViewHeaderStackLayout;
        private Expander helpExpander;
        private StackLayout helpStackLayout;
        private Image arrowHelp;
        private Expander acquisitionParametersExpander;
        private StackLayout acquisitionParametersStackLayout;
        private Image arrowAcquisitionParameter;
        private Frame statusFrame;
        private Label statusLabel;
        private Button wifiConnectButton;

        /// <summary>Help expander content.</summary>
        private sealed class HelpTemplateLoader
        {
            internal AtomsCommandPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.CreateHelpView();
        }

        /// <summary>Acquisition parameters expander content: pickers, status labels and commands.</summary>
        private sealed class AcquisitionParametersTemplateLoader
        {
            internal AtomsCommandPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.CreateCommandTemplateContent();
        }

        /// <summary>One atom of the list.</summary>
        private sealed class AtomItemTemplateLoader
        {
            internal AtomsCommandPage root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.CreateAtomItemView();
        }

        private View CreateAtomItemView()
        {
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label BoundLabel(string path, string stringFormat = null)
            {
                var label = new Label { FontSize = smallFontSize, TextColor = (Color)Resources["ListViewCellStandardTextColor"] };
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                return label;
            }

            var serialNumberLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = (Color)Resources["AtomStandardBackgroundColor"],
                TextColor = (Color)Resources["AtomStandardTextColor"]
            };
            serialNumberLabel.SetBinding(Label.TextProperty, "SerialNumber");
            var serialNumberFrame = new Frame
            {
                Padding = new Thickness(0),
                Rotation = -90,
                BorderColor = (Color)Resources["AtomStandardBorderColor"],
                Content = serialNumberLabel
            };
            serialNumberFrame.SetBinding(View.MarginProperty, new Binding(nameof(SerialNumberMargin), source: this));
            serialNumberFrame.SetBinding(WidthRequestProperty, new Binding(nameof(SerialNumberFrameHeight), source: this));
            serialNumberFrame.SetBinding(HeightRequestProperty, new Binding(nameof(SerialNumberFrameWidth), source: this));
            var serialNumberStackLayout = new StackLayout { VerticalOptions = LayoutOptions.Center, Children = { serialNumberFrame } };
            serialNumberStackLayout.SizeChanged += OnSerialNumberStackLayoutSizeChanged;

            var filesNumberLabel = BoundLabel("FormattedFilesNumberStatus");
            filesNumberLabel.SizeChanged += OnFilesNumberLabelSizeChanged;

            var deleteButton = new Button { Text = Translate("Delete") };
            deleteButton.SetDynamicResource(StyleProperty, "buttonStyle");
            deleteButton.Clicked += OnDeleteOneAtomSeismicDataFilesButtonClicked;
            var beepButton = new Button { Text = Translate("Ping") };
            beepButton.SetDynamicResource(StyleProperty, "buttonStyle");
            beepButton.Clicked += OnBeepOneAtomButtonClicked;
            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { deleteButton, beepButton } };
            buttons.SetBinding(IsVisibleProperty, new Binding(nameof(CommandButtonVisible), source: this));

            var details = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    BoundLabel("SampleRate.Name"),
                    BoundLabel("Gain.Name"),
                    BoundLabel("MCFirmwareVersion"),
                    BoundLabel("BatteryChargeInPercent", "{0:0} %"),
                    filesNumberLabel,
                    BoundLabel("CommandStatusDescription"),
                    buttons
                }
            };

            var deleteSwipeItem = new SwipeItem { Text = Translate("Delete"), BackgroundColor = Color.Red };
            deleteSwipeItem.Invoked += OnDeleteOneAtomSeismicDataFilesSwiped;
            var beepSwipeItem = new SwipeItem { Text = Translate("Ping"), BackgroundColor = Color.LightGreen };
            beepSwipeItem.Invoked += OnBeepOneAtomSwiped;

            return new SwipeView
            {
                LeftItems = new SwipeItems { beepSwipeItem },
                RightItems = new SwipeItems { deleteSwipeItem },
                Content = new Frame
                {
                    Margin = new Thickness(0, 5),
                    Padding = new Thickness(5),
                    BackgroundColor = (Color)Resources["ListViewCellStandardBackgroundColor"],
                    BorderColor = (Color)Resources["ListViewCellStandardBorderColor"],
                    Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { serialNumberStackLayout, details } }
                }
            };
        }
    }
}
