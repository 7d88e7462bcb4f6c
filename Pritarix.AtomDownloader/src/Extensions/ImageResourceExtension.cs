/*
 * XAML markup extension that loads the image named by Source as an embedded resource from the
 * assembly holding this class; a null Source gives null.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;

namespace Pritarix.AtomDownloader.Extensions {
	[ContentProperty("Source")]
	public class ImageResourceExtension : IMarkupExtension {
		public string Source { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider) {
			if (Source == null) {
				return null;
			}
			// Source must be the full embedded resource name within this assembly; images embedded
			// in other assemblies are not found this way.
			return ImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
		}
	}
}
