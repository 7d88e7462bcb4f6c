/*
 * Reads an HTML document embedded in the assembly into HtmlString, then builds the page from XAML,
 * where a web view binds its HTML source to that property.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoftwareLicensePage : ContentPage
    {
        /// <summary>
        /// Stays empty if the resource is missing or reading throws, leaving the web view blank.
        /// </summary>
        public string HtmlString { get; set; } = "";

        public SoftwareLicensePage()
        {

            // HTML 
            try
            {
                Type t = this.GetType();
                System.Reflection.Assembly a = t.Assembly;
                using (var stream = a.GetManifestResourceStream("Pritarix.AtomDownloader.Resources.Files.TermsEULA.htm"))
                {
                    if (stream != null)
                    {
                        using (var reader = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
                        {
                            if (reader != null)
                                HtmlString = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch { }

            // Initialize visual elements
            try
            {
                // Runs after the read because HtmlString raises no change notification, so the
                // binding sees only the value present now.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
