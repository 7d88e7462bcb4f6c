/*
 * XAML markup extension that replaces its Text key with the app's translated string when the page
 * loads, passing the key as both key and comment; a null Text gives null.
 */
using Pritarix.AtomDownloader.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Internal {
	[ContentProperty("Text")]
	internal class TranslateExtension : IMarkupExtension {
		public string Text { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider) {
			if (Text == null) {
				return null;
			}
			return AtomDownloaderCultures.Localize(Text, Text);
		}
	}
}
