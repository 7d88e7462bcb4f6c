/*
 * Builds the page in code: colour resources, a templated atom list, and a bottom status frame
 * whose button shows AtomSSID in a translated format and calls OnWifiConnect.
 */
using Pritarix.AtomDownloader.Internal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pritarix.XF.UI;
using Pritarix.XF.UI.Controls;
using Xamarin.Essentials;
using Pritarix.AtomDownloader.Resources;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsRealTimePlotPage : AtomContentPageExtended
    {
        /// <summary>
        /// Set to this page so it can serve as the binding source for the connect button's text.
        /// </summary>
        private AtomsRealTimePlotPage atomsPage;
        private ListView atomsListView;
        private Frame statusFrame;
        private Label statusLabel;
        private Button wifiConnectButton;

        public AtomsRealTimePlotPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            atomsPage = this;

            var resources = new ResourceDictionary
            {
                { "ListViewCellStandardBackgroundColor", Color.FromHex("#FFFFD9") },
                { "ListViewCellStandardBorderColor", Color.FromHex("#9D9D46") },
                { "ListViewCellStandardTextColor", Color.FromHex("#000000") },
                { "AtomStandardBackgroundColor", Color.FromHex("#FBFB85") },
                { "AtomStandardBorderColor", Color.FromHex("#F7A461") },
                { "AtomStandardTextColor", Color.FromHex("#000000") },
                { "ListViewCellErrorBackgroundColor", Color.FromHex("#FCE6E4") },
                { "ListViewCellErrorBorderColor", Color.Red },
                { "ListViewCellErrorTextColor", Color.FromHex("#000000") },
                { "AtomErrorBackgroundColor", Color.FromHex("#FF857D") },
                { "AtomErrorBorderColor", Color.Red },
                { "AtomErrorTextColor", Color.FromHex("#000000") },
                { "ListViewCellDownloadCompletedBackgroundColor", Color.FromHex("#CFFCE4") },
                { "ListViewCellDownloadCompletedBorderColor", Color.FromHex("#337D58") },
                { "ListViewCellDownloadCompletedTextColor", Color.FromHex("#000000") },
                { "AtomDownloadCompletedBackgroundColor", Color.FromHex("#9BF7C6") },
                { "AtomDownloadCompletedBorderColor", Color.FromHex("#337D58") },
                { "AtomDownloadCompletedTextColor", Color.FromHex("#000000") },
                { "AtomConnectionPendingBackgroundColor", Color.LightGray },
                { "AtomConnectionPendingBorderColor", Color.DarkGray },
                { "AtomConnectionPendingTextColor", Color.FromHex("#000000") },
                { "AtomDownloadProgressColor", Color.Green },
                { "AtomCancelingActivityIndicatorColor", Color.DarkGreen }
            };

            var cancelingIndicatorStyle = new Style(typeof(ActivityIndicator));
            cancelingIndicatorStyle.Setters.Add(new Setter { Property = ActivityIndicator.ColorProperty, Value = resources["AtomCancelingActivityIndicatorColor"] });
            cancelingIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d });
            cancelingIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d });
            resources.Add("atomCancelingActivityIndicatorStyle", cancelingIndicatorStyle);

            resources.Add("WifiStatusErrorBackgroundColor", Color.FromHex("#FF857D"));
            resources.Add("WifiStatusErrorBorderColor", Color.Red);
            resources.Add("WifiStatusErrorTextColor", Color.FromHex("#000000"));
            resources.Add("WifiStatusNoErrorBackgroundColor", Color.FromHex("#9BF7C6"));
            resources.Add("WifiStatusNoErrorBorderColor", Color.FromHex("#337D58"));
            resources.Add("WifiStatusNoErrorTextColor", Color.FromHex("#000000"));
            Resources = resources;

            SetBinding(Page.TitleProperty, new Binding("ViewTitle"));
            SetValue(ContentPageExtended.EnableBackButtonOverrideProperty, true);
            Style = (Style)Application.Current.Resources["pageStyle"];

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    Padding = new Thickness(10, 10, 10, 20);
                    break;
                case Device.Android:
                case Device.UWP:
                    Padding = new Thickness(10, 10, 0, 10);
                    break;
            }

            var mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical
            };

            var listLayout = new StackLayout();

            atomsListView = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                Margin = new Thickness(5),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = false,
                RowHeight = -1,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            atomsListView.ItemTemplate = new DataTemplate(new AtomItemTemplateLoader { root = this }.LoadDataTemplate);

            listLayout.Children.Add(atomsListView);
            scrollView.Content = listLayout;
            mainLayout.Children.Add(scrollView);

            statusFrame = new Frame
            {
                Margin = new Thickness(0, 0, 10, 0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)resources["WifiStatusNoErrorBorderColor"],
                BorderColor = (Color)resources["WifiStatusNoErrorBorderColor"],
                CornerRadius = 0f,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            var statusLayout = new StackLayout();

            statusLabel = new Label
            {
                Margin = new Thickness(3),
                Padding = new Thickness(5),
                BackgroundColor = (Color)resources["WifiStatusNoErrorBackgroundColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = (Color)resources["WifiStatusNoErrorTextColor"],
                VerticalOptions = LayoutOptions.Center
            };
            statusLayout.Children.Add(statusLabel);

            wifiConnectButton = new Button();
            wifiConnectButton.Clicked += OnWifiConnect;
            wifiConnectButton.Style = (Style)Application.Current.Resources["buttonStyle"];
            string connectFormat = (string)new TranslateExtension { Text = "ConnectToSSID" }.ProvideValue(null);
            wifiConnectButton.SetBinding(Button.TextProperty, new Binding("AtomSSID", stringFormat: connectFormat, source: atomsPage));
            statusLayout.Children.Add(wifiConnectButton);

            statusFrame.Content = statusLayout;
            mainLayout.Children.Add(statusFrame);

            Content = mainLayout;
        }
    }
}
