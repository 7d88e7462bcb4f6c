/*
 * Loads the license HTML for the current platform from the assembly's embedded resources into
 * HtmlString, then builds the page, whose WebView binds its HtmlWebViewSource to that property.
 * HtmlString raises no change notification, so it must be filled before InitializeComponent
 * creates the binding.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThirdPartyLibraryLicensesPage : ContentPage
    {
        /// <summary>
        /// Starts empty, so a failed or missing resource leaves a blank WebView rather than a null
        /// source.
        /// </summary>
        public string HtmlString { get; set; } = "";

        public ThirdPartyLibraryLicensesPage()
        {
            // Any exception while locating or reading the resource is swallowed, leaving
            // HtmlString empty, and the page is still built.
            try
            {
                var type = GetType();
                var assembly = type.Assembly;
                var resourcePath = "";
                var platform = Device.RuntimePlatform;

                switch (platform)
                {
                    case Device.Android:
                        resourcePath = "Pritarix.AtomDownloader.Resources.Files.ThirdPartyLibraryLicensesAndroid.htm";
                        break;
                    case Device.iOS:
                        resourcePath = "Pritarix.AtomDownloader.Resources.Files.ThirdPartyLibraryLicensesIOS.htm";
                        break;
                    case Device.UWP:
                        resourcePath = "Pritarix.AtomDownloader.Resources.Files.ThirdPartyLibraryLicensesUWP.htm";
                        break;
                    // Platforms other than Android and iOS, such as macOS or GTK, fall back to the
                    // UWP file.
                    default:
                        resourcePath = "Pritarix.AtomDownloader.Resources.Files.ThirdPartyLibraryLicensesUWP.htm";
                        break;
                }

                using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
                {
                    // A resource name that doesn't match an embedded file yields a null stream, so
                    // reading is skipped.
                    if (stream != null)
                        {
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                if (reader != null)
                                {
                                HtmlString = reader.ReadToEnd();
                                }
                            }
                        }
                }
            }
            catch
            {
            }

            // Errors while building the page are shown to the user with the exception message
            // instead of being thrown to the caller.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }

}
