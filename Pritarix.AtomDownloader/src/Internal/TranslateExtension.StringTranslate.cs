using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

using Pritarix.XF;
using Pritarix.Standard;

namespace Pritarix.AtomDownloader.Internal
{
    /// Translates a text key into the current language. To be referenced from Xaml.
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        #region Inputs
        /// The text key to translate, to be specified in Xaml.
        public string Text { get; set; }
        #endregion Inputs

        #region Public Methods
        /// Required by Xamarin.Forms notation language.
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text.Translate();
        }
        #endregion Public Methods
    }
}
