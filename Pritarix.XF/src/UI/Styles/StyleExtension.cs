/*
 * Resolves a XAML type name, then looks up the application resource keyed by that type's full name
 * and returns it as a Style, or null if any step fails.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Styles
{
    [ContentProperty(nameof(Type))]
    public class StyleExtension : IMarkupExtension
    {
        public string Type { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (!(serviceProvider.GetService(typeof(IXamlTypeResolver)) is IXamlTypeResolver converter))
            {
                return null;
            }

            var type = converter.Resolve(Type, null);

            if (type == null)
            {
                return null;
            }

            // Only application-level resources are searched; an entry under that key that is not a
            // Style also yields null.
            return Application.Current.Resources.TryGetValue(type.FullName, out var value) ? value as Style : null;
        }
    }
}
