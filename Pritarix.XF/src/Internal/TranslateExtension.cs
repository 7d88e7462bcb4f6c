using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.Internal
{
    /// <summary>
    /// Translates a text key of this library into the current language. To be referenced from Xaml.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return null;
            }
            return PritarixLibraryCultures.Localize(Text, Text);
        }
    }
}
