/*
 * Builds the page in code: color resources, then a three-row grid holding an empty-state label,
 * templated atom list and Wi-Fi status bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pritarix.AtomDownloader.Internal;
using Pritarix.XF.UI.Controls;

using Expander = Pritarix.XF.UI.Controls.Expander;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsCommandPage : AtomContentPageExtended
    {
        #region Private Methods

        /// <summary>
        /// The warning label shows, and the survey-setup expander hides, only while TotalAtoms
        /// binds to "0".
        /// </summary>
        void InitializeComponent()
        {
            string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);

            Thickness OnPlatformThickness(Thickness iOS, Thickness uwp, Thickness android)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:     return iOS;
                    case Device.UWP:     return uwp;
                    case Device.Android: return android;
                    default:             return default(Thickness);
                }
            }

            var grid               = new Grid();
            var noAtomsLabel       = new Label();
            var statusStackLayout  = new StackLayout();

            atomsPage                        = this;
            atomsListView                    = new CollectionView();
            listViewHeaderStackLayout        = new StackLayout();
            helpExpander                     = new Expander();
            helpStackLayout                  = new StackLayout();
            arrowHelp                        = new Image();
            acquisitionParametersExpander    = new Expander();
            acquisitionParametersStackLayout = new StackLayout();
            arrowAcquisitionParameter        = new Image();
            statusFrame                      = new Frame();
            statusLabel                      = new Label();
            wifiConnectButton                = new Button();

            // Page resources
            var resources = new ResourceDictionary();
            Resources = resources;

            resources.Add("ListViewCellStandardBackgroundColor", Color.FromRgb(255, 255, 217));
            resources.Add("ListViewCellStandardBorderColor",     Color.FromRgb(157, 157, 70));
            resources.Add("ListViewCellStandardTextColor",       Color.Black);
            resources.Add("AtomStandardBackgroundColor",         Color.FromRgb(251, 251, 133));
            resources.Add("AtomStandardBorderColor",             Color.FromRgb(247, 164, 97));
            resources.Add("AtomStandardTextColor",               Color.Black);
            resources.Add("ListViewCellErrorBackgroundColor",    Color.FromRgb(252, 230, 228));
            resources.Add("ListViewCellErrorBorderColor",        Color.Red);
            resources.Add("ListViewCellErrorTextColor",          Color.Black);
            resources.Add("AtomErrorBackgroundColor",            Color.FromRgb(255, 133, 125));
            resources.Add("AtomErrorBorderColor",                Color.Red);
            resources.Add("AtomErrorTextColor",                  Color.Black);
            resources.Add("ListViewCellDownloadCompletedBackgroundColor", Color.FromRgb(207, 252, 228));
            resources.Add("ListViewCellDownloadCompletedBorderColor",     Color.FromRgb(51, 125, 88));
            resources.Add("ListViewCellDownloadCompletedTextColor",       Color.Black);
            resources.Add("AtomDownloadCompletedBackgroundColor", Color.FromRgb(155, 247, 198));
            resources.Add("AtomDownloadCompletedBorderColor",     Color.FromRgb(51, 125, 88));
            resources.Add("AtomDownloadCompletedTextColor",       Color.Black);
            resources.Add("AtomConnectionPendingBackgroundColor", Color.LightGray);
            resources.Add("AtomConnectionPendingBorderColor",     Color.DarkGray);
            resources.Add("AtomConnectionPendingTextColor",       Color.Black);
            resources.Add("AtomDownloadProgressColor",            Color.Green);
            resources.Add("AtomCancelingActivityIndicatorColor",  Color.DarkGreen);

            var atomCancelingActivityIndicatorStyle = new Style(typeof(ActivityIndicator));
            atomCancelingActivityIndicatorStyle.Setters.Add(new Setter { Property = ActivityIndicator.ColorProperty,   Value = resources["AtomCancelingActivityIndicatorColor"] });
            atomCancelingActivityIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty,  Value = 40d });
            atomCancelingActivityIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d });
            resources.Add("atomCancelingActivityIndicatorStyle", atomCancelingActivityIndicatorStyle);

            resources.Add("WifiStatusErrorBackgroundColor",   Color.FromRgb(255, 133, 125));
            resources.Add("WifiStatusErrorBorderColor",       Color.Red);
            resources.Add("WifiStatusErrorTextColor",         Color.Black);
            resources.Add("WifiStatusNoErrorBackgroundColor", Color.FromRgb(155, 247, 198));
            resources.Add("WifiStatusNoErrorBorderColor",     Color.FromRgb(51, 125, 88));
            resources.Add("WifiStatusNoErrorTextColor",       Color.Black);

            // Page
            SetBinding(Page.TitleProperty, new Binding("ViewTitle"));
            SetValue(ContentPageExtended.EnableBackButtonOverrideProperty, true);
            Style   = (Style)Application.Current.Resources["pageStyle"];
            Padding = OnPlatformThickness(new Thickness(10, 5, 10, 20), new Thickness(10, 5, 0, 10), new Thickness(10, 5, 10, 10));

            // Grid
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.VerticalOptions   = LayoutOptions.FillAndExpand;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // No atom connected label
            Grid.SetRow(noAtomsLabel, 0);
            noAtomsLabel.Margin            = new Thickness(0, 5, 10, 5);
            noAtomsLabel.FontSize          = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            noAtomsLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            noAtomsLabel.IsVisible         = false;
            noAtomsLabel.Text              = Translate("NoCommandSentNoAtomConnected");
            noAtomsLabel.TextColor         = Color.Red;
            noAtomsLabel.VerticalOptions   = LayoutOptions.CenterAndExpand;

            var noAtomsTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("TotalAtoms"), Value = "0" };
            noAtomsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            noAtomsLabel.Triggers.Add(noAtomsTrigger);
            grid.Children.Add(noAtomsLabel);

            // Atoms list
            Grid.SetRow(atomsListView, 1);
            atomsListView.VerticalOptions = LayoutOptions.FillAndExpand;
            atomsListView.Margin          = OnPlatformThickness(new Thickness(0), new Thickness(0), new Thickness(0));

            listViewHeaderStackLayout.Padding         = new Thickness(0, 0, 0, 5);
            listViewHeaderStackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            listViewHeaderStackLayout.Margin          = OnPlatformThickness(new Thickness(0, 0, 3, 0), new Thickness(0, 0, 20, 0), new Thickness(0, 0, 3, 0));

            // Help expander
            helpExpander.Margin = new Thickness(0);
            helpExpander.SetBinding(Expander.CommandProperty, new Binding("TapCommand", source: this));
            helpExpander.SetValue(Expander.CommandParameterProperty, "some text");
            helpExpander.SetValue(Expander.ExpandAnimationLengthProperty, 100u);
            helpExpander.SetValue(Expander.IsExpandedProperty, false);
            helpExpander.IsVisible = false;
            helpExpander.SetDynamicResource(VisualElement.StyleProperty, "expanderStyle");
            helpExpander.TouchHandlerView = helpStackLayout;

            helpStackLayout.Orientation = StackOrientation.Horizontal;
            helpStackLayout.SetDynamicResource(VisualElement.StyleProperty, "expanderPrimaryViewStyle");

            var helpTitleLabel = new Label();
            helpTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "expanderTitleLabelStyle");
            helpTitleLabel.Text = Translate("Help");
            helpStackLayout.Children.Add(helpTitleLabel);

            arrowHelp.HeightRequest     = 30;
            arrowHelp.HorizontalOptions = LayoutOptions.EndAndExpand;
            arrowHelp.Source            = "close_button_Green.png";
            arrowHelp.WidthRequest      = 30;
            helpStackLayout.Children.Add(arrowHelp);

            helpExpander.SetValue(Expander.PrimaryViewProperty, helpStackLayout);

            var helpTemplateLoader = new HelpTemplateLoader { root = this };
            var helpTemplate       = new DataTemplate(helpTemplateLoader.LoadDataTemplate);
            helpTemplateLoader.parentValues = new object[] { helpTemplate, helpExpander, listViewHeaderStackLayout, atomsListView, grid, this };
            helpExpander.SetValue(Expander.SecondaryViewTemplateProperty, helpTemplate);
            listViewHeaderStackLayout.Children.Add(helpExpander);

            // Acquisition parameters expander
            acquisitionParametersExpander.Margin = new Thickness(0);
            acquisitionParametersExpander.SetBinding(Expander.CommandProperty, new Binding("TapCommand", source: this));
            acquisitionParametersExpander.SetValue(Expander.CommandParameterProperty, "some text");
            acquisitionParametersExpander.SetValue(Expander.ExpandAnimationLengthProperty, 100u);
            acquisitionParametersExpander.IsVisible = true;
            acquisitionParametersExpander.SetDynamicResource(VisualElement.StyleProperty, "expanderStyle");
            acquisitionParametersExpander.TouchHandlerView = acquisitionParametersStackLayout;

            var acquisitionParametersTrigger = new DataTrigger(typeof(StackLayout)) { Binding = new Binding("TotalAtoms"), Value = "0" };
            acquisitionParametersTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            acquisitionParametersExpander.Triggers.Add(acquisitionParametersTrigger);

            acquisitionParametersStackLayout.Orientation = StackOrientation.Horizontal;
            acquisitionParametersStackLayout.SetDynamicResource(VisualElement.StyleProperty, "expanderPrimaryViewStyle");

            var acquisitionParametersTitleLabel = new Label();
            acquisitionParametersTitleLabel.SetDynamicResource(VisualElement.StyleProperty, "expanderTitleLabelStyle");
            acquisitionParametersTitleLabel.Text = Translate("SurveySetup");
            acquisitionParametersStackLayout.Children.Add(acquisitionParametersTitleLabel);

            arrowAcquisitionParameter.HeightRequest     = 30;
            arrowAcquisitionParameter.HorizontalOptions = LayoutOptions.EndAndExpand;
            arrowAcquisitionParameter.Source            = "arrow_drop_down_Green.png";
            arrowAcquisitionParameter.WidthRequest      = 30;
            acquisitionParametersStackLayout.Children.Add(arrowAcquisitionParameter);

            acquisitionParametersExpander.SetValue(Expander.PrimaryViewProperty, acquisitionParametersStackLayout);

            var acquisitionParametersTemplateLoader = new AcquisitionParametersTemplateLoader { root = this };
            var acquisitionParametersTemplate       = new DataTemplate(acquisitionParametersTemplateLoader.LoadDataTemplate);
            acquisitionParametersTemplateLoader.parentValues = new object[] { acquisitionParametersTemplate, acquisitionParametersExpander, listViewHeaderStackLayout, atomsListView, grid, this };
            acquisitionParametersExpander.SetValue(Expander.SecondaryViewTemplateProperty, acquisitionParametersTemplate);
            listViewHeaderStackLayout.Children.Add(acquisitionParametersExpander);

            atomsListView.Header = listViewHeaderStackLayout;

            var atomTemplateLoader = new AtomItemTemplateLoader { root = this };
            var atomTemplate       = new DataTemplate(atomTemplateLoader.LoadDataTemplate);
            atomTemplateLoader.parentValues = new object[] { atomTemplate, atomsListView, grid, this };
            atomsListView.ItemTemplate = atomTemplate;
            grid.Children.Add(atomsListView);

            // Wifi status
            Grid.SetRow(statusFrame, 2);
            statusFrame.Margin            = new Thickness(0);
            statusFrame.Padding           = new Thickness(0);
            statusFrame.BackgroundColor   = (Color)resources["WifiStatusNoErrorBorderColor"];
            statusFrame.BorderColor       = (Color)resources["WifiStatusNoErrorBorderColor"];
            statusFrame.CornerRadius      = 0;
            statusFrame.HasShadow         = true;
            statusFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            statusFrame.VerticalOptions   = LayoutOptions.EndAndExpand;

            statusLabel.Margin            = new Thickness(3);
            statusLabel.Padding           = new Thickness(5);
            statusLabel.BackgroundColor   = (Color)resources["WifiStatusNoErrorBackgroundColor"];
            statusLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            statusLabel.LineBreakMode     = LineBreakMode.WordWrap;
            statusLabel.TextColor         = (Color)resources["WifiStatusNoErrorTextColor"];
            statusLabel.VerticalOptions   = LayoutOptions.Center;
            statusStackLayout.Children.Add(statusLabel);

            wifiConnectButton.Clicked += OnWifiConnect;
            wifiConnectButton.Style    = (Style)Application.Current.Resources["buttonStyle"];
            wifiConnectButton.SetBinding(Button.TextProperty, new Binding("AtomSSID", stringFormat: Translate("ConnectToSSID"), source: this));
            statusStackLayout.Children.Add(wifiConnectButton);

            statusFrame.Content = statusStackLayout;
            grid.Children.Add(statusFrame);

            Content = grid;
        }

        #endregion
    }
}
