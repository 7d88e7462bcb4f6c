//
//  GridSplitter.xaml.cs
//

using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    public partial class GridSplitter : ContentView
    {
        /// <summary>
        /// Static, so one counter is shared by every GridSplitter instance; it starts at zero.
        /// </summary>
        private static int _splitterFirstId = default(int);

        /// <summary>
        /// Eight-digit hex strings are read by Color.FromHex as alpha first, then red, green and
        /// blue.
        /// </summary>
        public static readonly Color DefaultSplitterColor = Color.FromHex("#FFD6DBE9");

        public static readonly Color DefaultGrabberColor = Color.FromHex("#FF808080");

        public static readonly Color DefaultBorderColor = Color.Black;

        /// <summary>
        /// The alpha byte 0x40 makes this default a partly transparent white, so tool items let the
        /// splitter colour show through.
        /// </summary>
        public static readonly Color DefaultToolItemBackgroundColor = Color.FromHex("#40ffffff");

        /// <summary>
        /// Each default image is loaded from a resource embedded in the assembly that contains
        /// GridSplitter. Because the fields are static, all splitters share the same ImageSource
        /// objects.
        /// </summary>
        public static readonly ImageSource DefaultMinimizeRowImageSource = ImageSource.FromResource("Pritarix.XF.Assets.minimizeRow.png", typeof(GridSplitter));

        public static readonly ImageSource DefaultMinimizeColumnImageSource = ImageSource.FromResource("Pritarix.XF.Assets.minimizeColumn.png", typeof(GridSplitter));

        public static readonly ImageSource DefaultMaximizeRowImageSource = ImageSource.FromResource("Pritarix.XF.Assets.maximizeRow.png", typeof(GridSplitter));

        public static readonly ImageSource DefaultMaximizeColumnImageSource = ImageSource.FromResource("Pritarix.XF.Assets.maximizeColumn.png", typeof(GridSplitter));

        /// <summary>
        /// The row and column restore defaults load the same resource, so both orientations show
        /// one icon.
        /// </summary>
        public static readonly ImageSource DefaultRestoreRowImageSource = ImageSource.FromResource("Pritarix.XF.Assets.restore.png", typeof(GridSplitter));

        public static readonly ImageSource DefaultRestoreColumnImageSource = ImageSource.FromResource("Pritarix.XF.Assets.restore.png", typeof(GridSplitter));

        public static readonly ImageSource DefaultPreviousFullMaximizeRowImageSource = ImageSource.FromResource("Pritarix.XF.Assets.previousFullMaximizeRow.png", typeof(GridSplitter));

        public static readonly ImageSource DefaultPreviousFullMaximizeColumnImageSource = ImageSource.FromResource("Pritarix.XF.Assets.previousFullMaximizeColumn.png", typeof(GridSplitter));

        /// <summary>
        /// Every property registered below except ControlTemplate uses BindingMode.TwoWay by
        /// default, so a change made on the control is pushed back to a bound source.
        /// VerticalOrientation defaults to true.
        /// </summary>
        public static readonly BindableProperty VerticalOrientationProperty = BindableProperty.Create(nameof(VerticalOrientation), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        /// <summary>
        /// Defaults to 20.0 device-independent units.
        /// </summary>
        public static readonly BindableProperty SplitterSizeProperty = BindableProperty.Create(nameof(SplitterSize), typeof(double), typeof(GridSplitter), 20.0, BindingMode.TwoWay);
        /// <summary>
        /// Unlike SplitterSize, this defaults to a negative value, -1.0.
        /// </summary>
        public static readonly BindableProperty AllSplittersSizeProperty = BindableProperty.Create(nameof(AllSplittersSize), typeof(double), typeof(GridSplitter), -1.0, BindingMode.TwoWay);
        public static readonly BindableProperty EnableMaximizeProperty = BindableProperty.Create(nameof(EnableMaximize), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        public static readonly BindableProperty MaximizeEnabledProperty = BindableProperty.Create(nameof(MaximizeEnabled), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        public static readonly BindableProperty EnableMinimizeProperty = BindableProperty.Create(nameof(EnableMinimize), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        public static readonly BindableProperty MinimizeEnabledProperty = BindableProperty.Create(nameof(MinimizeEnabled), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        /// <summary>
        /// This is the only Enable flag that starts as false, so the previous-full-maximize action
        /// has to be turned on explicitly.
        /// </summary>
        public static readonly BindableProperty EnablePreviousFullMaximizeProperty = BindableProperty.Create(nameof(EnablePreviousFullMaximize), typeof(bool), typeof(GridSplitter), false, BindingMode.TwoWay);
        public static readonly BindableProperty EnableDragProperty = BindableProperty.Create(nameof(EnableDrag), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        public static readonly BindableProperty ForceAbsoluteSizeProperty = BindableProperty.Create(nameof(ForceAbsoluteSize), typeof(bool), typeof(GridSplitter), true, BindingMode.TwoWay);
        /// <summary>
        /// The colour defaults come from the static fields above. Static initializers within this
        /// file run in textual order, so those fields must stay declared before these
        /// registrations, or the defaults would be captured before the colours are set.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(GridSplitter), DefaultSplitterColor, BindingMode.TwoWay);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(GridSplitter), DefaultBorderColor, BindingMode.TwoWay);
        public static readonly BindableProperty GrabberColorProperty = BindableProperty.Create(nameof(GrabberColor), typeof(Color), typeof(GridSplitter), DefaultGrabberColor, BindingMode.TwoWay);
        public static readonly BindableProperty ToolItemBackgroundColorProperty = BindableProperty.Create(nameof(ToolItemBackgroundColor), typeof(Color), typeof(GridSplitter), DefaultToolItemBackgroundColor, BindingMode.TwoWay);
        /// <summary>
        /// The image source properties default to null rather than to the Default image fields
        /// above, so they start empty until a value is set.
        /// </summary>
        public static readonly BindableProperty MinimizeImageSourceProperty = BindableProperty.Create(nameof(MinimizeImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);
        public static readonly BindableProperty MinimizeSlotImageSourceProperty = BindableProperty.Create(nameof(MinimizeSlotImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);
        public static readonly BindableProperty MaximizeImageSourceProperty = BindableProperty.Create(nameof(MaximizeImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);
        public static readonly BindableProperty MaximizeSlotImageSourceProperty = BindableProperty.Create(nameof(MaximizeSlotImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);
        public static readonly BindableProperty RestoreImageSourceProperty = BindableProperty.Create(nameof(RestoreImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);
        public static readonly BindableProperty PreviousFullMaximizeImageSourceProperty = BindableProperty.Create(nameof(PreviousFullMaximizeImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);
        public static readonly BindableProperty PreviousFullMaximizeSlotImageSourceProperty = BindableProperty.Create(nameof(PreviousFullMaximizeSlotImageSource), typeof(ImageSource), typeof(GridSplitter), null, BindingMode.TwoWay);

        /// <summary>
        /// No default value or binding mode is given, so the template starts as null and binds one
        /// way. The callback runs on each change of value, not at registration.
        /// </summary>
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(DataTemplate), typeof(GridSplitter), propertyChanged: (bindableObject, oldDataTemplate, newDataTemplate) => {
            var root = bindableObject as GridSplitter;
            // Each new template is instantiated straight away and replaces Content, so the
            // previous content view is dropped. The new value must be a non-null DataTemplate
            // whose root is a View for the cast and the CreateContent call to succeed.
            root.Content = (View)((DataTemplate)newDataTemplate).CreateContent();
        });
    }
}
