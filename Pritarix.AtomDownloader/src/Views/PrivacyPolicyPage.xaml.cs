/*
 * Shows the privacy policy by reading an HTML file embedded in the assembly into HtmlString, which
 * the page's WebView binds to by name.
 */
using System.IO;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyPage : ContentPage
    {
        public string HtmlString { get; set; } = "";
        public PrivacyPolicyPage()
        {
            // The text must be read before InitializeComponent, because HtmlString raises no
            // change notice and the binding reads it only when the XAML loads; a missing resource
            // or any read error leaves it empty.
            try
            {
                var t = GetType();
                var assembly = t.Assembly;
                using (Stream stream = assembly.GetManifestResourceStream("Pritarix.AtomDownloader.Resources.Files.PrivacyPolicy.htm"))
                {
                    if (stream != null)
                    {
                        using (var sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            if (sr != null)
                            {
                                HtmlString = sr.ReadToEnd();
                            }
                        }
                    }
                }

            }
            catch { }
            try
            {

                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
