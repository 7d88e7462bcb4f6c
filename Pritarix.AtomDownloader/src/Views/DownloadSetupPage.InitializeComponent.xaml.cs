/*
 * Builds this page's layout in code: a scrolling vertical stack holding a name entry, three
 * expanders, a shake checkbox and a numeric entry. Bindings with source: this read page
 * properties, while the title binds to the page's binding context.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.Standard;
using Pritarix.Standard.Atoms;
using Pritarix.Standard.MVVM;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentPageExtended = Pritarix.XF.UI.Controls.ContentPageExtended;
using Expander = Pritarix.XF.UI.Controls.Expander;
using ExtendedEntry = Pritarix.XF.UI.Controls.ExtendedEntry;

namespace Pritarix.AtomDownloader.Views
{
    /// <summary>
    /// Defines the <see cref="DownloadSetupPage" />.
    /// </summary>
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
        private static string Translate(string key)
        {
            // Builds the markup extension directly with no service provider and casts its result
            // to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        /// <summary>
        /// Each expander's secondary view comes from a template loader given this page plus its
        /// ancestor views.
        /// </summary>
        private void InitializeComponent()
        {
            downloadSetupPage = this;

            SetBinding(TitleProperty, new Binding("ViewTitle"));
            SetValue(ContentPageExtended.EnableBackButtonOverrideProperty, false);
            SetDynamicResource(StyleProperty, "pageStyle");
            Padding = new OnPlatform<Thickness>
            {
                Platforms =
                {
                    new On { Platform = new List<string> { "iOS" }, Value = new Thickness(10, 5, 10, 20) },
                    new On { Platform = new List<string> { "UWP" }, Value = new Thickness(10, 5, 10, 10) },
                    new On { Platform = new List<string> { "Android" }, Value = new Thickness(10, 5, 10, 10) }
                }
            };

            var scrollView = new ScrollView { Orientation = ScrollOrientation.Vertical };

            var contentStackLayout = new StackLayout
            {
                Margin = new OnPlatform<Thickness>
                {
                    Platforms =
                    {
                        new On { Platform = new List<string> { "iOS" }, Value = new Thickness(5, 5, 5, 5) },
                        new On { Platform = new List<string> { "UWP" }, Value = new Thickness(5, 5, 20, 5) },
                        new On { Platform = new List<string> { "Android" }, Value = new Thickness(5, 5, 5, 5) }
                    }
                }
            };

            // Survey sub directory name
            var surveyNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("DataDownloadSubDirectoryName"),
                VerticalOptions = LayoutOptions.Center
            };
            surveyNameLabel.SetDynamicResource(StyleProperty, "setupLabelStyle");

            surveyNameEntry = new ExtendedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Text,
                Placeholder = Translate("EnterSubDirectoryName"),
                VerticalOptions = LayoutOptions.Center
            };
            surveyNameEntry.SetDynamicResource(StyleProperty, "setupEntryStyle");
            surveyNameEntry.TextChanged += OnSurveyNameTextChanged;

            var surveyNameStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { surveyNameLabel, surveyNameEntry }
            };
            contentStackLayout.Children.Add(surveyNameStackLayout);

            // Predefined download
            var predefinedDownloadLabel = new Label { Text = Translate("PredefinedDownloadDuration") };
            predefinedDownloadLabel.SetDynamicResource(StyleProperty, "expanderTitleLabelStyle");

            arrow = new Image
            {
                HeightRequest = 30d,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "arrow_drop_down_Green.png",
                WidthRequest = 30d
            };

            predefinedDownloadStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { predefinedDownloadLabel, arrow }
            };
            predefinedDownloadStackLayout.SetDynamicResource(StyleProperty, "expanderPrimaryViewStyle");

            predefinedDownloadExpander = new Expander { TouchHandlerView = predefinedDownloadStackLayout };
            predefinedDownloadExpander.SetBinding(Expander.CommandProperty, new Binding("TapCommand", source: this));
            predefinedDownloadExpander.SetValue(Expander.CommandParameterProperty, "some text");
            predefinedDownloadExpander.SetValue(Expander.ExpandAnimationLengthProperty, 100u);
            predefinedDownloadExpander.SetDynamicResource(StyleProperty, "expanderStyle");
            predefinedDownloadExpander.SetValue(Expander.PrimaryViewProperty, predefinedDownloadStackLayout);

            var predefinedDownloadTemplateLoader = new PredefinedDownloadTemplateLoader { root = this };
            var predefinedDownloadTemplate = new DataTemplate(predefinedDownloadTemplateLoader.LoadDataTemplate);
            predefinedDownloadTemplateLoader.parentValues = new object[] { predefinedDownloadTemplate, predefinedDownloadExpander, contentStackLayout, scrollView, this };
            predefinedDownloadExpander.SetValue(Expander.SecondaryViewTemplateProperty, predefinedDownloadTemplate);
            contentStackLayout.Children.Add(predefinedDownloadExpander);

            // Custom download
            var customDownloadLabel = new Label { Text = Translate("CustomDownloadDuration") };
            customDownloadLabel.SetDynamicResource(StyleProperty, "expanderTitleLabelStyle");

            arrowCustomDownload = new Image
            {
                HeightRequest = 30d,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "arrow_drop_down_Green.png",
                WidthRequest = 30d
            };

            customDownloadStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { customDownloadLabel, arrowCustomDownload }
            };
            customDownloadStackLayout.SetDynamicResource(StyleProperty, "expanderPrimaryViewStyle");

            customDownloadExpander = new Expander { TouchHandlerView = customDownloadStackLayout };
            customDownloadExpander.SetBinding(Expander.CommandProperty, new Binding("TapCommand", source: this));
            customDownloadExpander.SetValue(Expander.CommandParameterProperty, "some text");
            customDownloadExpander.SetValue(Expander.ExpandAnimationLengthProperty, 100u);
            customDownloadExpander.SetDynamicResource(StyleProperty, "expanderStyle");
            customDownloadExpander.SetValue(Expander.PrimaryViewProperty, customDownloadStackLayout);

            var customDownloadTemplateLoader = new CustomDownloadTemplateLoader { root = this };
            var customDownloadTemplate = new DataTemplate(customDownloadTemplateLoader.LoadDataTemplate);
            customDownloadTemplateLoader.parentValues = new object[] { customDownloadTemplate, customDownloadExpander, contentStackLayout, scrollView, this };
            customDownloadExpander.SetValue(Expander.SecondaryViewTemplateProperty, customDownloadTemplate);
            contentStackLayout.Children.Add(customDownloadExpander);

            // Download on shake
            var shakeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("DownloadOnShake"),
                VerticalOptions = LayoutOptions.Center
            };
            shakeLabel.SetDynamicResource(StyleProperty, "setupLabelForCheckBoxStyle");

            var shakeCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End };
            shakeCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("DownloadOnShakeBinding", source: this));
            shakeCheckBox.SetDynamicResource(StyleProperty, "setupCheckBoxStyle");

            shakeStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { shakeLabel, shakeCheckBox }
            };
            shakeStackLayout.SetDynamicResource(StyleProperty, "setupStackLayoutForCheckBoxStyle");
            contentStackLayout.Children.Add(shakeStackLayout);

            // Additional demo atoms
            var additionalAtomsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("AdditionalDemoAtoms"),
                VerticalOptions = LayoutOptions.Center
            };
            additionalAtomsLabel.SetDynamicResource(StyleProperty, "setupLabelStyle");

            additionalAtomsGroupsEntry = new ExtendedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center
            };
            additionalAtomsGroupsEntry.SetDynamicResource(StyleProperty, "setupEntryStyle");
            additionalAtomsGroupsEntry.SetBinding(Entry.TextProperty, new Binding("AdditionalAtomsGroupsBinding", source: this));

            var additionalAtomsStackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { additionalAtomsLabel, additionalAtomsGroupsEntry }
            };
            additionalAtomsStackLayout.SetDynamicResource(StyleProperty, "demoStyle");
            contentStackLayout.Children.Add(additionalAtomsStackLayout);

            // Data download path
            var dataDownloadPathLabel = new Label { Text = Translate("DataDownloadPath") };
            dataDownloadPathLabel.SetDynamicResource(StyleProperty, "expanderTitleLabelStyle");

            arrowPath = new Image
            {
                HeightRequest = 30d,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "arrow_drop_down_Green.png",
                WidthRequest = 30d
            };

            dataDownloadPathStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { dataDownloadPathLabel, arrowPath }
            };
            dataDownloadPathStackLayout.SetDynamicResource(StyleProperty, "expanderPrimaryViewStyle");

            pathExpander = new Expander { TouchHandlerView = dataDownloadPathStackLayout };
            pathExpander.SetBinding(Expander.CommandProperty, new Binding("SurveyPathTapCommand", source: this));
            pathExpander.SetValue(Expander.CommandParameterProperty, "some text");
            pathExpander.SetValue(Expander.ExpandAnimationLengthProperty, 100u);
            pathExpander.SetDynamicResource(StyleProperty, "expanderDataPathDebugStyle");
            pathExpander.SetValue(Expander.PrimaryViewProperty, dataDownloadPathStackLayout);

            var dataDownloadPathTemplateLoader = new DataDownloadPathTemplateLoader { root = this };
            var dataDownloadPathTemplate = new DataTemplate(dataDownloadPathTemplateLoader.LoadDataTemplate);
            dataDownloadPathTemplateLoader.parentValues = new object[] { dataDownloadPathTemplate, pathExpander, contentStackLayout, scrollView, this };
            pathExpander.SetValue(Expander.SecondaryViewTemplateProperty, dataDownloadPathTemplate);
            contentStackLayout.Children.Add(pathExpander);

            scrollView.Content = contentStackLayout;
            Content = scrollView;
        }
    }
}
