/*
 * Builds the splitter's styles in code, with templates that switch on orientation.
 */
namespace Pritarix.XF.UI.Controls
{
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class GridSplitter : ContentView
    {
        /// <summary>
        /// The horizontal template is the default, and a trigger swaps in the vertical one.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            var splitterStyle = new Style(typeof(GridSplitter));

            gridSplitter = this;
            gridSplitterResourceDictionnary = resources;
            gridSplitterStyle = splitterStyle;
            if (StyleId == null)
            {
                StyleId = "gridSplitter";
            }
            Resources = resources;

            resources.Add("splitterSize", 20d);
            resources.Add("toolItemSize", 20d);

            // Tool item box views
            var toolItemBoxViewStyle = new Style(typeof(BoxView));
            toolItemBoxViewStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(1d) });
            toolItemBoxViewStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new DynamicResource("toolItemSize") });
            toolItemBoxViewStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new DynamicResource("toolItemSize") });
            toolItemBoxViewStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            toolItemBoxViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            toolItemBoxViewStyle.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = new Binding("ToolItemBackgroundColor", source: this) });
            resources.Add("toolItemBoxViewStyle", toolItemBoxViewStyle);

            var toolItemBoxViewMinimizeStyle = new Style(typeof(BoxView)) { BasedOn = toolItemBoxViewStyle };
            toolItemBoxViewMinimizeStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("MinimizeEnabled", source: this) });
            toolItemBoxViewMinimizeStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("MinimizeEnabled", source: this) });
            resources.Add("toolItemBoxViewMinimizeStyle", toolItemBoxViewMinimizeStyle);

            var toolItemBoxViewMaximizeStyle = new Style(typeof(BoxView)) { BasedOn = toolItemBoxViewStyle };
            toolItemBoxViewMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("MaximizeEnabled", source: this) });
            toolItemBoxViewMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("MaximizeEnabled", source: this) });
            resources.Add("toolItemBoxViewMaximizeStyle", toolItemBoxViewMaximizeStyle);

            var toolItemBoxViewPreviousFullMaximizeStyle = new Style(typeof(BoxView)) { BasedOn = toolItemBoxViewStyle };
            toolItemBoxViewPreviousFullMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("EnablePreviousFullMaximize", source: this) });
            toolItemBoxViewPreviousFullMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("EnablePreviousFullMaximize", source: this) });
            resources.Add("toolItemBoxViewPreviousFullMaximizeStyle", toolItemBoxViewPreviousFullMaximizeStyle);

            // Tool item grids
            var toolItemGridStyle = new Style(typeof(Grid));
            toolItemGridStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            toolItemGridStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new DynamicResource("toolItemSize") });
            toolItemGridStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new DynamicResource("toolItemSize") });
            toolItemGridStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            toolItemGridStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill });
            resources.Add("toolItemGridStyle", toolItemGridStyle);

            var toolItemGridMinimizeStyle = new Style(typeof(Grid)) { BasedOn = toolItemGridStyle };
            toolItemGridMinimizeStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("MinimizeEnabled", source: this) });
            toolItemGridMinimizeStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("MinimizeEnabled", source: this) });
            resources.Add("toolItemGridMinimizeStyle", toolItemGridMinimizeStyle);

            var toolItemGridMaximizeStyle = new Style(typeof(Grid)) { BasedOn = toolItemGridStyle };
            toolItemGridMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("MaximizeEnabled", source: this) });
            toolItemGridMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("MaximizeEnabled", source: this) });
            resources.Add("toolItemGridMaximizeStyle", toolItemGridMaximizeStyle);

            var toolItemGridPreviousFullMaximizeStyle = new Style(typeof(Grid)) { BasedOn = toolItemGridStyle };
            toolItemGridPreviousFullMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("EnablePreviousFullMaximize", source: this) });
            toolItemGridPreviousFullMaximizeStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("EnablePreviousFullMaximize", source: this) });
            resources.Add("toolItemGridPreviousFullMaximizeStyle", toolItemGridPreviousFullMaximizeStyle);

            // Grabber
            var grabberBoxViewStyle = new Style(typeof(BoxView));
            grabberBoxViewStyle.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = new Binding("GrabberColor", source: this) });
            resources.Add("grabberBoxViewStyle", grabberBoxViewStyle);

            // Slot images
            var minimizeSlotImageStyle = new Style(typeof(Image));
            minimizeSlotImageStyle.Setters.Add(new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit });
            minimizeSlotImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = new Binding("MinimizeSlotImageSource", source: this) });
            minimizeSlotImageStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("MinimizeEnabled", source: this) });
            minimizeSlotImageStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("MinimizeEnabled", source: this) });
            minimizeSlotImageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            minimizeSlotImageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            resources.Add("minimizeSlotImageStyle", minimizeSlotImageStyle);

            var maximizeSlotImageStyle = new Style(typeof(Image));
            maximizeSlotImageStyle.Setters.Add(new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit });
            maximizeSlotImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = new Binding("MaximizeSlotImageSource", source: this) });
            maximizeSlotImageStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("MaximizeEnabled", source: this) });
            maximizeSlotImageStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("MaximizeEnabled", source: this) });
            maximizeSlotImageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            maximizeSlotImageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            resources.Add("maximizeSlotImageStyle", maximizeSlotImageStyle);

            var previousFullMaximizeSlotImageStyle = new Style(typeof(Image));
            previousFullMaximizeSlotImageStyle.Setters.Add(new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit });
            previousFullMaximizeSlotImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = new Binding("PreviousFullMaximizeSlotImageSource", source: this) });
            previousFullMaximizeSlotImageStyle.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = new Binding("EnablePreviousFullMaximize", source: this) });
            previousFullMaximizeSlotImageStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding("EnablePreviousFullMaximize", source: this) });
            previousFullMaximizeSlotImageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            previousFullMaximizeSlotImageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            resources.Add("previousFullMaximizeSlotImageStyle", previousFullMaximizeSlotImageStyle);

            // Splitter frames
            var splitterFrameBaseStyle = new Style(typeof(Frame));
            splitterFrameBaseStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(1d) });
            splitterFrameBaseStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = true });
            splitterFrameBaseStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            splitterFrameBaseStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            resources.Add("splitterFrameBaseStyle", splitterFrameBaseStyle);

            var splitterFrameAndroidStyle = new Style(typeof(Frame)) { BasedOn = splitterFrameBaseStyle };
            resources.Add("splitterFrameAndroidStyle", splitterFrameAndroidStyle);

            var splitterFrameWindowsStyle = new Style(typeof(Frame)) { BasedOn = splitterFrameBaseStyle };
            splitterFrameWindowsStyle.Setters.Add(new Setter { Property = Frame.OutlineColorProperty, Value = new Binding("BorderColor", source: this) });
            resources.Add("splitterFrameWindowsStyle", splitterFrameWindowsStyle);

            var splitterFrameIosStyle = new Style(typeof(Frame)) { BasedOn = splitterFrameBaseStyle };
            splitterFrameIosStyle.Setters.Add(new Setter { Property = Frame.OutlineColorProperty, Value = new Binding("BorderColor", source: this) });
            resources.Add("splitterFrameIosStyle", splitterFrameIosStyle);

            // Splitter grid
            var splitterGridStyle = new Style(typeof(Grid));
            splitterGridStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Binding("BackgroundColor", source: this) });
            splitterGridStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            splitterGridStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0d) });
            splitterGridStyle.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 0d });
            splitterGridStyle.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 0d });
            resources.Add("splitterGridStyle", splitterGridStyle);

            // Splitter templates, switched by orientation
            var verticalTrigger = new Trigger(typeof(GridSplitter)) { Property = VerticalOrientationProperty, Value = true };
            var verticalTemplateSetter = new Setter { Property = ControlTemplateProperty };
            var verticalLoader = new VerticalTemplateLoader { root = this };
            var verticalTemplate = new ControlTemplate(verticalLoader.LoadDataTemplate);
            verticalLoader.parentValues = new object[] { verticalTemplate, verticalTemplateSetter, verticalTrigger, splitterStyle, resources, this };
            verticalTemplateSetter.Value = verticalTemplate;
            verticalTrigger.Setters.Add(verticalTemplateSetter);
            splitterStyle.Triggers.Add(verticalTrigger);

            var horizontalTemplateSetter = new Setter { Property = ControlTemplateProperty };
            var horizontalLoader = new HorizontalTemplateLoader { root = this };
            var horizontalTemplate = new ControlTemplate(horizontalLoader.LoadDataTemplate);
            horizontalLoader.parentValues = new object[] { horizontalTemplate, horizontalTemplateSetter, splitterStyle, resources, this };
            horizontalTemplateSetter.Value = horizontalTemplate;
            splitterStyle.Setters.Add(horizontalTemplateSetter);

            resources.Add(splitterStyle);
        }
    }
}
