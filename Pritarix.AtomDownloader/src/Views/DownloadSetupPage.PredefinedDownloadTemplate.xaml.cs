/*
 * Builds the content of a predefined-download template: a padded StackLayout holding eight
 * translated, styled buttons, each wired to a click handler on the page passed in. The handlers,
 * not this code, decide what time span each button downloads. Buttons stack vertically in the
 * order they are added, running from the shortest span to "all".
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.Settings;
using Pritarix.AtomDownloader.ViewModels;
using Pritarix.Standard.MVVM;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    public partial class DownloadSetupPage : AtomContentPageExtended
    {

        /// <summary>
        /// Builds a fresh layout on every call, so each result has its own buttons and its own
        /// subscriptions on root's handlers. The handlers are taken from root rather than this.
        /// </summary>
        private object LoadDataTemplate(DownloadSetupPage root)
        {
            // Resolves a localization key by calling the markup extension directly, with no
            // service provider. A non-string result would make the cast throw.
            string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);

            var expander = new StackLayout
            {
                Margin = 0,
                Padding = 5
            };
            // A dynamic resource keeps the background tied to the resource key, so replacing that
            // resource later recolors the layout without rebuilding it.
            expander.SetDynamicResource(VisualElement.BackgroundColorProperty, "ExpanderSecondaryViewBackgroundColor");

            var downloadLast10Minutes = new Button { Text = Translate("DownloadLast10Minutes") };
            // Style is also a dynamic resource, so every button picks up changes to "buttonStyle".
            downloadLast10Minutes.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            // Each subscription lets the button hold a reference to root through its Clicked
            // event.
            downloadLast10Minutes.Clicked += root.OnClickDownloadLast10Minutes;
            expander.Children.Add(downloadLast10Minutes);

            var downloadLast30Minutes = new Button { Text = Translate("DownloadLast30Minutes") };
            downloadLast30Minutes.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadLast30Minutes.Clicked += root.OnClickDownloadLast30Minutes;
            expander.Children.Add(downloadLast30Minutes);

            var downloadLast1Hour = new Button { Text = Translate("DownloadLast1Hour") };
            downloadLast1Hour.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadLast1Hour.Clicked += root.OnClickDownloadLast1Hour;
            expander.Children.Add(downloadLast1Hour);

            var downloadLast2Hours = new Button { Text = Translate("DownloadLast2Hours") };
            downloadLast2Hours.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadLast2Hours.Clicked += root.OnClickDownloadLast2Hours;
            expander.Children.Add(downloadLast2Hours);

            var downloadLast12Hours = new Button { Text = Translate("DownloadLast12Hours") };
            downloadLast12Hours.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadLast12Hours.Clicked += root.OnClickDownloadLast12Hours;
            expander.Children.Add(downloadLast12Hours);

            var downloadLast48Hours = new Button { Text = Translate("DownloadLast48Hours") };
            downloadLast48Hours.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadLast48Hours.Clicked += root.OnClickDownloadLast48Hours;
            expander.Children.Add(downloadLast48Hours);

            var downloadLast30Days = new Button { Text = Translate("DownloadLast30Days") };
            downloadLast30Days.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadLast30Days.Clicked += root.OnClickDownloadLast30Days;
            expander.Children.Add(downloadLast30Days);

            // Added last, so it sits below all the time-limited options.
            var downloadAll = new Button { Text = Translate("DownloadAll") };
            downloadAll.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
            downloadAll.Clicked += root.OnClickDownloadAll;
            expander.Children.Add(downloadAll);

            return expander;
        }
    }
}
