/*
 * Stand-in for the BusyIndicator of the Extended WPF Toolkit, which no package registry here
 * serves. A content control: while IsBusy is true its content is disabled and shows the wait
 * cursor. It answers to the toolkit's XAML namespace.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyIndicator),
                new PropertyMetadata(false, OnIsBusyChanged));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BusyIndicator indicator = (BusyIndicator)d;
            bool busy = (bool)e.NewValue;
            indicator.IsEnabled = !busy;
            indicator.Cursor = busy ? Cursors.Wait : null;
        }
    }
}
