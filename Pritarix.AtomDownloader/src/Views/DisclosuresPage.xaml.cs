/*
 * Reads the bundled HTML disclosures from the assembly's embedded resources into HtmlString, then
 * builds the XAML layout, whose web view binds to that property.
 */
using System;
using System.IO;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DisclosuresPage : ContentPage
  {
    public string HtmlString { get; set; } = "";

    public DisclosuresPage ( )
    {
      try
      {
        var assembly = GetType().Assembly;
        // A wrong resource name yields a null stream, which leaves HtmlString empty.
        using (Stream stream = assembly.GetManifestResourceStream("Pritarix.AtomDownloader.Resources.Files.AndroidDisclosures.htm"))
        {
          if (stream != null)
          {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
    
        {
            if (reader != null)
            {
              HtmlString = reader.ReadToEnd ( );
            }
        }
      }
    }
   }
      catch
      {
        // Do nothing I guess
      }

      // Runs after loading because the binding reads HtmlString here, and the property raises no
      // change notification.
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
