/*
 * Declares the time-span choices for the download setup page and builds the item template for data
 * rows. Each row is a padded stack holding one label, and both are styled through dynamic
 * resources, so a change to those resources also restyles rows already shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pritarix.XF.UI.Controls;
using Pritarix.AtomDownloader.Internal;
using Pritarix;

namespace Pritarix.AtomDownloader.Views
{
    public partial class DownloadSetupPage : AtomContentPageExtended
    {
        /// <summary>
        /// The fixed spans come first, from shortest to longest, followed by All and then Custom.
        /// </summary>
        public enum DownloadRange
        {
            Last10Mins,
            Last30Mins,
            Last1Hour,
            Last2Hours,
            Last12Hours,
            Last48Hours,
            Last30Days,
            All,
            Custom
        }

        private static DataTemplate CreateAtomDataItemTemplate()
        {
            // The factory runs for each row it creates, so every row gets its own label and
            // layout.
            return new DataTemplate(() =>
            {
                var atomDataFullPathName = new Label
                {
                    StyleId = "atomDataFullPathName",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The style is looked up by key at runtime and follows later replacements of that
                // resource.
                atomDataFullPathName.SetDynamicResource(VisualElement.StyleProperty, "statusLabelStyle");

                var itemLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(15),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                itemLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "statusLabelBackgroundColor");
                itemLayout.Children.Add(atomDataFullPathName);

                return itemLayout;
            });
        }
    }
}
