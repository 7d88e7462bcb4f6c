/*
 * Builds in code the visual tree of a horizontal splitter bar. The bar is a four-column grid with
 * a background frame across all columns, a two-line grabber in the first column, and three
 * tappable tool items in the remaining columns. LoadDataTemplate drives the build and uses helpers
 * for the grabber lines, the tool items and the tap wiring, and every tap is routed to a handler
 * on root. Most styles are bound as dynamic resource keys, so they resolve later and follow
 * resource changes. The frame style is looked up once, at load, through FindStaticResource. Last,
 * each part is registered by name in a scope attached to the grid.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pritarix.XF.UI.Controls
{
    public partial class GridSplitter : ContentView
	{
        private sealed partial class HorizontalTemplateLoader
        {
            /// <summary>
            /// All children are added before the name scope is created and attached, which is the
            /// final step before the grid is returned.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var horizontalGridSplitter = new Grid();
                // The bar's thickness comes from the "splitterSize" resource; if that key is never
                // defined, the height request keeps its default.
                horizontalGridSplitter.SetDynamicResource(VisualElement.HeightRequestProperty, "splitterSize");
                horizontalGridSplitter.HorizontalOptions = LayoutOptions.Fill;
                horizontalGridSplitter.SetDynamicResource(VisualElement.StyleProperty, "splitterGridStyle");
                // Column 0 is star-sized and takes the width that is left; columns 1 to 3 size to
                // the tool items placed in them.
                horizontalGridSplitter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                horizontalGridSplitter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                horizontalGridSplitter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                horizontalGridSplitter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var horizontalGridSplitterFrame = new Frame();
                Grid.SetColumn(horizontalGridSplitterFrame, 0);
                // Spanning all four columns puts the frame behind every other child, because
                // children added later draw above it.
                Grid.SetColumnSpan(horizontalGridSplitterFrame, 4);
                // The three styles are resolved immediately rather than bound dynamically; a key
                // found nowhere gives null for that platform, and assigning to Style picks the
                // current platform's entry.
                var frameStyle = new OnPlatform<Style>
                {
                    Android = (Style)FindStaticResource("splitterFrameAndroidStyle"),
                    WinPhone = (Style)FindStaticResource("splitterFrameWindowsStyle"),
                    iOS = (Style)FindStaticResource("splitterFrameIosStyle")
                };
                horizontalGridSplitterFrame.Style = frameStyle;
                horizontalGridSplitter.Children.Add(horizontalGridSplitterFrame);

                // Two 1-unit lines with spacing 2 and padding 2 give a height of 1 + 2 + 1 + 2 + 2
                // = 8 inside a 15-wide area.
                var horizontalGrabber = new StackLayout
                {
                    Padding = new Thickness(2),
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 2,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 15
                };
                Grid.SetColumn(horizontalGrabber, 0);
                horizontalGrabber.Children.Add(CreateGrabberLine());
                horizontalGrabber.Children.Add(CreateGrabberLine());
                horizontalGridSplitter.Children.Add(horizontalGrabber);

                // The image is created here, not inside CreateToolItem, so the same instance can
                // be registered by name below.
                var minimizeRowSlotImage = new Image();
                var minimizeRow = CreateToolItem(1, "toolItemGridMinimizeStyle", "toolItemBoxViewMinimizeStyle",
                    minimizeRowSlotImage, "minimizeSlotImageStyle", new Thickness(5, 0, 5, 0), root.OnTappedMinimizeRowButton);
                horizontalGridSplitter.Children.Add(minimizeRow);

                var maximizeRowSlotImage = new Image();
                var maximizeRow = CreateToolItem(2, "toolItemGridMaximizeStyle", "toolItemBoxViewMaximizeStyle",
                    maximizeRowSlotImage, "maximizeSlotImageStyle", new Thickness(5, 0, 5, 0), root.OnTappedMaximizeRowButton);
                horizontalGridSplitter.Children.Add(maximizeRow);

                var previousFullMaximizeRowSlotImage = new Image();
                // Unlike the first two tool items, this image gets a vertical margin instead of a
                // horizontal one.
                var previousFullMaximizeRow = CreateToolItem(3, "toolItemGridPreviousFullMaximizeStyle", "toolItemBoxViewPreviousFullMaximizeStyle",
                    previousFullMaximizeRowSlotImage, "previousFullMaximizeSlotImageStyle", new Thickness(0, 5, 0, 5), root.OnTappedPreviousFullMaximizeRowButton);
                horizontalGridSplitter.Children.Add(previousFullMaximizeRow);

                // Names are registered on the returned grid, so lookups by these names resolve
                // against this instance of the template.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(horizontalGridSplitter, nameScope);
                RegisterName(nameScope, "horizontalGridSplitter", horizontalGridSplitter);
                RegisterName(nameScope, "horizontalGridSplitterFrame", horizontalGridSplitterFrame);
                RegisterName(nameScope, "horizontalGrabber", horizontalGrabber);
                RegisterName(nameScope, "minimizeRow", minimizeRow);
                RegisterName(nameScope, "minimizeRowSlotImage", minimizeRowSlotImage);
                RegisterName(nameScope, "maximizeRow", maximizeRow);
                RegisterName(nameScope, "maximizeRowSlotImage", maximizeRowSlotImage);
                RegisterName(nameScope, "previousFullMaximizeRow", previousFullMaximizeRow);
                RegisterName(nameScope, "previousFullMaximizeRowSlotImage", previousFullMaximizeRowSlotImage);

                return horizontalGridSplitter;
            }

            /// <summary>
            /// Each call returns a new line, because a view can have only one parent.
            /// </summary>
            private static BoxView CreateGrabberLine()
            {
                var line = new BoxView { HeightRequest = 1 };
                line.SetDynamicResource(VisualElement.StyleProperty, "grabberBoxViewStyle");
                return line;
            }

            /// <summary>
            /// Builds a single-cell grid in the given column, with a styled box view under the slot
            /// image, and wires the same tap handler to both.
            /// </summary>
            private static Grid CreateToolItem(int column, string gridStyleKey, string boxViewStyleKey,
                Image slotImage, string slotImageStyleKey, Thickness slotImageMargin, EventHandler tapped)
            {
                var toolItem = new Grid();
                Grid.SetColumn(toolItem, column);
                toolItem.SetDynamicResource(VisualElement.StyleProperty, gridStyleKey);

                var boxView = new BoxView();
                boxView.SetDynamicResource(VisualElement.StyleProperty, boxViewStyleKey);
                AddTapHandler(boxView, tapped);
                toolItem.Children.Add(boxView);

                slotImage.Margin = slotImageMargin;
                slotImage.SetDynamicResource(VisualElement.StyleProperty, slotImageStyleKey);
                AddTapHandler(slotImage, tapped);
                toolItem.Children.Add(slotImage);

                return toolItem;
            }

            /// <summary>
            /// A separate recognizer is created for each view; a null handler adds a recognizer
            /// that raises nothing.
            /// </summary>
            private static void AddTapHandler(View view, EventHandler tapped)
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += tapped;
                view.GestureRecognizers.Add(tapGesture);
            }

            /// <summary>
            /// StyleId is filled with the registered name only when it is still unset, so any
            /// existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            /// <summary>
            /// Searches parentValues in order, and the first match wins. An entry may be a
            /// VisualElement, whose Resources are searched, or a ResourceDictionary itself; other
            /// entries are skipped. The fallback is the application's resources, and null comes
            /// back when there is no application or no match.
            /// </summary>
            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var resources = (parent as VisualElement)?.Resources ?? parent as ResourceDictionary;
                        if (resources != null && resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                object applicationValue = null;
                Application.Current?.Resources?.TryGetValue(key, out applicationValue);
                return applicationValue;
            }
        }
    }
}
