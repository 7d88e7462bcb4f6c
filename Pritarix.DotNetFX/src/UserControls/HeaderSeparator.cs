/*
 * Adds a string Header dependency property to Separator, so a style or template can bind to it and
 * show a title alongside the line.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pritarix.DotNetFX.UserControls
{
	public class HeaderSeparator : Separator
	{
		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public static DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(HeaderSeparator));
	}
}
