/*
 * Markup extension that returns DebugConverter.Instance, so XAML bindings can name that converter
 * inline without declaring a resource.
 */
using System;
using System.Windows.Markup;

namespace Pritarix.DotNetFX.Converters
{
    public class DebugExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return DebugConverter.Instance;
        }
    }
}
