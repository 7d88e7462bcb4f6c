/*
 * Builds, in code, the view tree of the vertical splitter: a four-row Grid holding a background
 * Frame, three tap-able tool items and a grabber. Named parts are registered in a NameScope
 * attached to the root Grid, so they can be found by name later. Most styles are bound as dynamic
 * resources and follow later resource changes. The frame style is instead resolved once, at load
 * time, through FindStaticStyle, which searches parentValues and then the application resources.
 * Each tool item forwards its taps to handlers on root.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Pritarix.XF.UI.Controls
{
	public partial class GridSplitter : ContentView
	{
		private sealed partial class VerticalTemplateLoader
		{
			internal object LoadDataTemplate()
			{
				var verticalGridSplitter = new Grid();
				var verticalGridSplitterFrame = new Frame();
				var minimizeColumn = new Grid();
				var minimizeColumnBoxView = new BoxView();
				var minimizeColumnSlotImage = new Image();
				var maximizeColumn = new Grid();
				var maximizeColumnBoxView = new BoxView();
				var maximizeColumnSlotImage = new Image();
				var previousFullMaximizeColumn = new Grid();
				var previousFullMaximizeColumnBoxView = new BoxView();
				var previousFullMaximizeColumnSlotImage = new Image();
				var verticalGrabber = new StackLayout();
				var firstGrabberLine = new BoxView();
				var secondGrabberLine = new BoxView();

				// Only the root Grid carries the scope, so a lookup by name must start from it;
				// the BoxViews and grabber lines are left unnamed.
				var nameScope = new NameScope();
				NameScope.SetNameScope(verticalGridSplitter, nameScope);
				RegisterName(nameScope, "verticalGridSplitter", verticalGridSplitter);
				RegisterName(nameScope, "verticalGridSplitterFrame", verticalGridSplitterFrame);
				RegisterName(nameScope, "minimizeColumn", minimizeColumn);
				RegisterName(nameScope, "minimizeColumnSlotImage", minimizeColumnSlotImage);
				RegisterName(nameScope, "maximizeColumn", maximizeColumn);
				RegisterName(nameScope, "maximizeColumnSlotImage", maximizeColumnSlotImage);
				RegisterName(nameScope, "previousFullMaximizeColumn", previousFullMaximizeColumn);
				RegisterName(nameScope, "previousFullMaximizeColumnSlotImage", previousFullMaximizeColumnSlotImage);
				RegisterName(nameScope, "verticalGrabber", verticalGrabber);

				verticalGridSplitter.SetDynamicResource(VisualElement.StyleProperty, "splitterGridStyle");
				verticalGridSplitter.VerticalOptions = LayoutOptions.Fill;
				verticalGridSplitter.SetDynamicResource(VisualElement.WidthRequestProperty, "splitterSize");
				// The three Auto rows take the height of the tool items, and the star row gets the
				// rest, where the grabber is centred.
				verticalGridSplitter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				verticalGridSplitter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				verticalGridSplitter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				verticalGridSplitter.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

				// The frame spans all four rows, so it acts as a background behind every other
				// child; it is added first, so it is drawn beneath them.
				Grid.SetRow(verticalGridSplitterFrame, 0);
				Grid.SetRowSpan(verticalGridSplitterFrame, 4);
				// All three keys are looked up before the platform is chosen, so each must resolve
				// or FindStaticStyle throws, even on other platforms. The cast to Style then picks
				// the value for the running platform.
				var frameStyle = new OnPlatform<Style>();
				frameStyle.Android = FindStaticStyle("splitterFrameAndroidStyle");
				frameStyle.WinPhone = FindStaticStyle("splitterFrameWindowsStyle");
				frameStyle.iOS = FindStaticStyle("splitterFrameIosStyle");
				verticalGridSplitterFrame.Style = (Style)frameStyle;
				verticalGridSplitter.Children.Add(verticalGridSplitterFrame);

				Grid.SetRow(minimizeColumn, 0);
				minimizeColumn.SetDynamicResource(VisualElement.StyleProperty, "toolItemGridMinimizeStyle");
				minimizeColumnBoxView.SetDynamicResource(VisualElement.StyleProperty, "toolItemBoxViewMinimizeStyle");
				// The BoxView and the Image share the same cell, so both get a recognizer and a
				// tap on either one reaches the same handler.
				var minimizeBoxViewTap = new TapGestureRecognizer();
				minimizeBoxViewTap.Tapped += root.OnTappedMinimizeColumnButton;
				minimizeColumnBoxView.GestureRecognizers.Add(minimizeBoxViewTap);
				minimizeColumn.Children.Add(minimizeColumnBoxView);
				// The 5-unit top and bottom margins leave a band of the BoxView above and below
				// the image that is still tappable.
				minimizeColumnSlotImage.Margin = new Thickness(0d, 5d, 0d, 5d);
				minimizeColumnSlotImage.SetDynamicResource(VisualElement.StyleProperty, "minimizeSlotImageStyle");
				var minimizeImageTap = new TapGestureRecognizer();
				minimizeImageTap.Tapped += root.OnTappedMinimizeColumnButton;
				minimizeColumnSlotImage.GestureRecognizers.Add(minimizeImageTap);
				minimizeColumn.Children.Add(minimizeColumnSlotImage);
				verticalGridSplitter.Children.Add(minimizeColumn);

				// Same layout as the minimize item, one row lower, wired to the maximize handler.
				Grid.SetRow(maximizeColumn, 1);
				maximizeColumn.SetDynamicResource(VisualElement.StyleProperty, "toolItemGridMaximizeStyle");
				maximizeColumnBoxView.SetDynamicResource(VisualElement.StyleProperty, "toolItemBoxViewMaximizeStyle");
				var maximizeBoxViewTap = new TapGestureRecognizer();
				maximizeBoxViewTap.Tapped += root.OnTappedMaximizeColumnButton;
				maximizeColumnBoxView.GestureRecognizers.Add(maximizeBoxViewTap);
				maximizeColumn.Children.Add(maximizeColumnBoxView);
				maximizeColumnSlotImage.Margin = new Thickness(0d, 5d, 0d, 5d);
				maximizeColumnSlotImage.SetDynamicResource(VisualElement.StyleProperty, "maximizeSlotImageStyle");
				var maximizeImageTap = new TapGestureRecognizer();
				maximizeImageTap.Tapped += root.OnTappedMaximizeColumnButton;
				maximizeColumnSlotImage.GestureRecognizers.Add(maximizeImageTap);
				maximizeColumn.Children.Add(maximizeColumnSlotImage);
				verticalGridSplitter.Children.Add(maximizeColumn);

				// Third tool item in row 2, wired to the previous-full-maximize handler.
				Grid.SetRow(previousFullMaximizeColumn, 2);
				previousFullMaximizeColumn.SetDynamicResource(VisualElement.StyleProperty, "toolItemGridPreviousFullMaximizeStyle");
				previousFullMaximizeColumnBoxView.SetDynamicResource(VisualElement.StyleProperty, "toolItemBoxViewPreviousFullMaximizeStyle");
				var previousFullMaximizeBoxViewTap = new TapGestureRecognizer();
				previousFullMaximizeBoxViewTap.Tapped += root.OnTappedPreviousFullMaximizeColumnButton;
				previousFullMaximizeColumnBoxView.GestureRecognizers.Add(previousFullMaximizeBoxViewTap);
				previousFullMaximizeColumn.Children.Add(previousFullMaximizeColumnBoxView);
				previousFullMaximizeColumnSlotImage.Margin = new Thickness(0d, 5d, 0d, 5d);
				previousFullMaximizeColumnSlotImage.SetDynamicResource(VisualElement.StyleProperty, "previousFullMaximizeSlotImageStyle");
				var previousFullMaximizeImageTap = new TapGestureRecognizer();
				previousFullMaximizeImageTap.Tapped += root.OnTappedPreviousFullMaximizeColumnButton;
				previousFullMaximizeColumnSlotImage.GestureRecognizers.Add(previousFullMaximizeImageTap);
				previousFullMaximizeColumn.Children.Add(previousFullMaximizeColumnSlotImage);
				verticalGridSplitter.Children.Add(previousFullMaximizeColumn);

				// Two 1-unit lines with 2-unit spacing and 2-unit padding make a grip about 8
				// units wide, 15 high, centred in the remaining row.
				Grid.SetRow(verticalGrabber, 3);
				verticalGrabber.Padding = new Thickness(2d);
				verticalGrabber.HeightRequest = 15d;
				verticalGrabber.HorizontalOptions = LayoutOptions.Center;
				verticalGrabber.Orientation = StackOrientation.Horizontal;
				verticalGrabber.Spacing = 2d;
				verticalGrabber.VerticalOptions = LayoutOptions.Center;
				firstGrabberLine.SetDynamicResource(VisualElement.StyleProperty, "grabberBoxViewStyle");
				firstGrabberLine.WidthRequest = 1d;
				verticalGrabber.Children.Add(firstGrabberLine);
				secondGrabberLine.SetDynamicResource(VisualElement.StyleProperty, "grabberBoxViewStyle");
				secondGrabberLine.WidthRequest = 1d;
				verticalGrabber.Children.Add(secondGrabberLine);
				verticalGridSplitter.Children.Add(verticalGrabber);

				// The NameScope and all tap handlers are attached to this Grid or its children
				// before it is returned.
				return verticalGridSplitter;
			}

			/// <summary>
			/// Puts the element into the scope under name, and also uses name as its StyleId. An
			/// existing StyleId is kept.
			/// </summary>
			private static void RegisterName(NameScope nameScope, string name, Element element)
			{
				((INameScope)nameScope).RegisterName(name, element);
				if (element.StyleId == null)
				{
					element.StyleId = name;
				}
			}

			/// <summary>
			/// Parents are searched in the order parentValues gives, and the first hit wins. A
			/// VisualElement's own Resources are checked before the parent is tried as a
			/// ResourceDictionary. The application resources are the last fallback. A found value
			/// that is not a Style makes the cast throw.
			/// </summary>
			private Style FindStaticStyle(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
							return (Style)elementValue;
						if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
							return (Style)dictionaryValue;
					}
				}

				if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
					return (Style)applicationValue;

				// Reached when no parent and no application dictionary has the key, including when
				// parentValues is null and Application.Current is null.
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
