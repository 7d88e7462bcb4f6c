/*
 * Applies one margin to all direct children of a Panel. Setting the attached value subscribes to
 * the panel's Loaded event, and on load each FrameworkElement child gets the panel's current
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pritarix.DotNetFX.AttachedProperties
{
    public class MarginSetter
    {
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.RegisterAttached("Margin",
            typeof(Thickness),
            typeof(MarginSetter),
            new UIPropertyMetadata(new Thickness(), MarginChangedCallback));

        public static Thickness GetMargin(DependencyObject obj) { return (Thickness)obj.GetValue(MarginProperty); }

        public static void SetMargin(DependencyObject obj, Thickness value) { obj.SetValue(MarginProperty, value); }

        public static void MarginChangedCallback(System.Object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = sender as Panel; if (panel == null) { return; }
            // Margins are applied only on Loaded, so children added after loading keep their own
            // margin until the panel loads again.
            panel.Loaded += OnPanelLoaded;
        }

        private static void OnPanelLoaded(object sender, RoutedEventArgs e)
        {
            var panel = sender as Panel;
            if (panel == null) return;
            foreach (var child in panel.Children)
            {
                // Children that are not FrameworkElements have no Margin and are skipped.
                var element = child as FrameworkElement;
                if (element != null)
                    element.Margin = GetMargin(panel);
            }
        }
    }
}
