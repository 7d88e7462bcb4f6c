/*
 * Lets a TextBox drive the filtering of a ListView. Attaching the TextBox to the ListView
 * subscribes to its TextChanged event, and each change installs a new filter predicate on the
 * default collection view of the ListView's ItemsSource. Items are matched through
 * IFilteredObject.Filter using the trimmed text, which is read from the TextBox when the predicate
 * runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.DotNetFX.AttachedProperties
{
    public class ListViewFilterExtension
    {
        public static readonly DependencyProperty FilterSourceProperty =
            DependencyProperty.RegisterAttached("FilterSource", typeof(TextBox),
            typeof(ListViewFilterExtension),
            new FrameworkPropertyMetadata(null, OnTextBoxSet));

        private static readonly DependencyProperty FilterHandlerProperty =
            DependencyProperty.RegisterAttached("FilterHandler", typeof(TextChangedEventHandler),
            typeof(ListViewFilterExtension),
            new PropertyMetadata(null));

        public static TextBox GetFilterSource(DependencyObject obj)
        {
            return (TextBox)obj.GetValue(FilterSourceProperty);
        }

        public static void SetFilterSource(DependencyObject obj, TextBox value)
        {
            obj.SetValue(FilterSourceProperty, value);
        }

        private static void OnTextBoxSet(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var source = e.NewValue as TextBox;
            var target = obj as ListView;
            var oldSource = e.OldValue as TextBox;
            if (target != null && oldSource != null)
            {
                var oldHandler = (TextChangedEventHandler)target.GetValue(FilterHandlerProperty);
                if (oldHandler != null)
                    oldSource.TextChanged -= oldHandler;
                target.ClearValue(FilterHandlerProperty);
            }
            // Nothing happens unless the property is set on a ListView with a non-null TextBox.
            if (target != null && source != null)
            {
                TextChangedEventHandler handler = (sender, tcea) =>
                                    {
                                        // The default view of ItemsSource is the one that gets
                                        // filtered; before ItemsSource is set there is none.
                                        var view = CollectionViewSource.GetDefaultView(target.ItemsSource);
                                        if (view == null)
                                            return;
                                        view.Filter = null;
                                        // Clearing the predicate and then assigning a new one
                                        // makes the view run it again over every item with the
                                        // current text.
                                        view.Filter = filteredObject =>
                                                        {
                                                            var filteredData = filteredObject as IFilteredObject;
                                                            // Items that do not implement IFilteredObject are
                                                            // always hidden, even when the text is empty.
                                                            if (filteredData == null)
                                                                return false;

                                                            var filterString = ((TextBox)sender).Text;

                                                            // Blank or whitespace-only text shows every
                                                            // IFilteredObject item without calling its Filter.
                                                            if (filterString.Trim().Length == 0)
                                                                return true;

                                                            return filteredData.Filter(filterString.Trim());
                                                        };
                                    };
                source.TextChanged += handler;
                target.SetValue(FilterHandlerProperty, handler);
            }
        }
    }
}
