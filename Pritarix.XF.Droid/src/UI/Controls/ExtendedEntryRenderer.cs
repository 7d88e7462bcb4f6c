/*
 * Renders ExtendedEntry on Android as the platform EntryRenderer plus extra styling: focus and
 * selection colors, a stroked border, padding and vertical alignment. GraphicResourceHelpers does
 * the color work, remembering the control's own color the first time a custom color is applied so
 * that a default color can restore it later. OnElementChanged applies every extra property once.
 * OnElementPropertyChanged re-runs only the update tied to the changed property, plus the focus
 * variants when focus or a base color changes.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Android.Widget;
using Pritarix.XF.Droid.UI.Controls;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(Pritarix.XF.UI.Controls.ExtendedEntry), typeof(ExtendedEntryRenderer))]
namespace Pritarix.XF.Droid.UI.Controls
{
    internal static class GraphicResourceHelpers
    {
        /// <summary>
        /// Reads the private _mode field of the Forms Color through reflection and treats the value
        /// 0 as a default color.
        /// </summary>
        public static bool IsDefaultColor(Color color)
        {
            return (int)typeof(Color).GetField("_mode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(color) == 0;
        }

        /// <summary>
        /// Keeps the control's own ColorStateList in defaultColor, captured on the first call with
        /// a non-default color. Trace: with defaultColor null and color Red, the current list is
        /// captured and Red is set, keeping the captured disabled-state color. A later Default puts
        /// the captured list back. Default with nothing captured leaves the control untouched.
        /// </summary>
        public static void UpdateColor(Color color, ref ColorStateList defaultColor, Func<ColorStateList> getCurrentColor, Action<ColorStateList> setCurrentColor)
        {
            if (IsDefaultColor(color))
            {
                if (defaultColor is null)
                {
                    return;
                }

                setCurrentColor(defaultColor);
                return;
            }

            if (defaultColor is null)
            {
                defaultColor = getCurrentColor();
            }

            setCurrentColor(color.ToAndroidPreserveDisabled(defaultColor));
        }

        /// <summary>
        /// Same pattern for a single Android color, except that an ARGB value of 0 means nothing
        /// was captured. A captured transparent black therefore counts as missing, and the Forms
        /// color is applied without disabled-state handling.
        /// </summary>
        public static void UpdateColor(Color color, ref Android.Graphics.Color defaultColor, Func<Android.Graphics.Color> getCurrentColor, Action<Android.Graphics.Color> setCurrentColor)
        {
            if (IsDefaultColor(color))
            {
                if (defaultColor.ToArgb() == 0)
                {
                    return;
                }

                setCurrentColor(defaultColor);
                return;
            }

            if (defaultColor.ToArgb() == 0)
            {
                defaultColor = getCurrentColor();
            }

            setCurrentColor(color.ToAndroid());
        }

        /// <summary>
        /// Start maps to top gravity, Center to vertical center and End to bottom; any other value
        /// falls back to vertical center.
        /// </summary>
        public static GravityFlags ToAndroidVerticalAlignment(this TextAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignment.Start:
                    return GravityFlags.Top;

                case TextAlignment.Center:
                    return GravityFlags.CenterVertical;

                case TextAlignment.End:
                    return GravityFlags.Bottom;

                default:
                    return GravityFlags.CenterVertical;
            }
        }
    }

    public class ExtendedEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Index 0 matches the selected state and index 1 its absence, since a negative attribute
        /// in an Android state set requires the state to be off.
        /// </summary>
        public readonly int[][] States = new int[][]
        
        {
            new int [] { global::Android.Resource.Attribute.StateSelected },
            new int [] { -global::Android.Resource.Attribute.StateSelected },
        };

        /// <summary>
        /// Each captured original stays null until its first custom color is applied and is then
        /// reused to restore that color.
        /// </summary>
        private ColorStateList _hintTextColorDefault;

        private ColorStateList _textColorDefault;

        private ColorStateList _textFocusDefaultColor;

        private ColorStateList _placeholderTextFocusDefaultColor;

        private Android.Graphics.Drawables.Drawable _originalBackground;

        private ShapeDrawable _shape;

        private Android.Graphics.Color _textSelectedDefaultColor;

        public ExtendedEntryRenderer(Android.Content.Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if(e.NewElement != null && Control != null)
            {
                // The background is captured only once, so a renderer that receives another
                // element keeps the first control background.
                if (_originalBackground == null)
                {
                    _originalBackground = Control.Background;
                }

                UpdateBackgroundFocusColor();

                UpdateTextFocusColor();

                UpdatePlaceholderTextFocusColor();

                UpdateTextSelectedColor();

                UpdateTextSelectedBackgroundColor();

                // The border updates run after UpdateBackgroundFocusColor. Each one installs a new
                // ShapeDrawable as the control background, replacing any background color set
                // above.
                UpdateBorderColor();

                UpdateBorderSize();

                UpdatePadding();

                UpdateVerticalTextAlignment();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The ExtendedEntry properties are exclusive, one update each. The checks below are
            // separate ifs because they test base Entry and VisualElement properties.
            if (e.PropertyName == ExtendedEntry.BackgroundFocusColorProperty.PropertyName)
            {
                UpdateBackgroundFocusColor();
            }
            else if (e.PropertyName == ExtendedEntry.TextFocusColorProperty.PropertyName)
            {
                UpdateTextFocusColor();
            }
            else if (e.PropertyName == ExtendedEntry.PlaceholderTextFocusColorProperty.PropertyName)
            {
                UpdatePlaceholderTextFocusColor();
            }
            else if (e.PropertyName == ExtendedEntry.TextSelectedColorProperty.PropertyName)
            {
                UpdateTextSelectedColor();
            }
            else if (e.PropertyName == ExtendedEntry.TextSelectedBackgroundColorProperty.PropertyName)
            {
                UpdateTextSelectedBackgroundColor();
            }
            else if (e.PropertyName == ExtendedEntry.BorderColorProperty.PropertyName)
            {
                UpdateBorderColor();
            }
            else if (e.PropertyName == ExtendedEntry.BorderSizeProperty.PropertyName)
            {
                UpdateBorderSize();
            }
            else if (e.PropertyName == ExtendedEntry.PaddingProperty.PropertyName)
            {
                UpdatePadding();
            }
            else if (e.PropertyName == ExtendedEntry.VerticalTextAlignmentProperty.PropertyName)
            {
                UpdateVerticalTextAlignment();
            }

            // Each base change is followed by its focus variant, so while the entry is focused the
            // focus color, set last, wins over the plain one.
            if (e.PropertyName == VisualElement.IsFocusedProperty.PropertyName)
            {
                UpdateTextFocusColor();

                UpdateBackgroundFocusColor();
            }
            if (e.PropertyName == Entry.PlaceholderColorProperty.PropertyName)
            {
                UpdatePlaceholderTextColor();

                UpdatePlaceholderTextFocusColor();
            }
            if (e.PropertyName == Entry.TextColorProperty.PropertyName)
            {
                UpdateTextColor();

                UpdateTextFocusColor();
            }
            if (e.PropertyName == Entry.BackgroundColorProperty.PropertyName)
            {
                UpdateNormalBackgroundColor();

                UpdateBackgroundFocusColor();
            }
        }

        private void UpdateTextColor()
        {
            GraphicResourceHelpers.UpdateColor(Element.TextColor, ref _textColorDefault, () => Control.TextColors, (ColorStateList brush) => Control.SetTextColor(brush));
        }

        private void UpdatePlaceholderTextColor()
        {
            GraphicResourceHelpers.UpdateColor(Element.PlaceholderColor, ref _hintTextColorDefault, () => Control.HintTextColors, (ColorStateList brush) => Control.SetHintTextColor(brush));
        }

        private void UpdateNormalBackgroundColor()
        {
            Color backgroundColor = Element.BackgroundColor;

            Control.SetBackgroundColor(backgroundColor.ToAndroid());
        }

        /// <summary>
        /// Does nothing until BackgroundFocusColor is set. After that, a focus color of Yellow over
        /// a White background shows Yellow while focused and White after.
        /// </summary>
        private void UpdateBackgroundFocusColor()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            if (model.BackgroundFocusColor.IsDefault)
            {
                return;
            }

            Color backgroundFocusColor = Element.IsFocused ? model.BackgroundFocusColor : Element.BackgroundColor;

            Control.SetBackgroundColor(backgroundFocusColor.ToAndroid());
        }

        /// <summary>
        /// When unfocused, it restores the list captured when the focus color was applied, then
        /// UpdateTextColor puts TextColor on top. When focused, it applies TextFocusColor,
        /// capturing the current list the first time. Trace: with TextColor Black and
        /// TextFocusColor Red, focus shows Red and blur shows Black.
        /// </summary>
        private void UpdateTextFocusColor()
        {
            if (!Element.IsFocused)
            {
                if (_textFocusDefaultColor != null)
                {
                    Control.SetTextColor(_textFocusDefaultColor);
                }

                UpdateTextColor();
                return;
            }

            GraphicResourceHelpers.UpdateColor(((ExtendedEntry)Element).TextFocusColor, ref _textFocusDefaultColor, () => Control.TextColors, (ColorStateList color) => Control.SetTextColor(color));
        }

        /// <summary>
        /// Applies PlaceholderTextFocusColor to the hint color whatever the focus state, keeping
        /// its own captured original.
        /// </summary>
        private void UpdatePlaceholderTextFocusColor()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            GraphicResourceHelpers.UpdateColor(model.PlaceholderTextFocusColor, ref _placeholderTextFocusDefaultColor, () => Control.HintTextColors, (ColorStateList brush) => Control.SetHintTextColor(brush));
        }

        /// <summary>
        /// Takes the color the current text list gives for the selected state, falling back to the
        /// captured default, and hands it to UpdateColor as the current value. The result goes to
        /// the highlight color of selected text.
        /// </summary>
        private void UpdateTextSelectedColor()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            int selectedColor = Control.TextColors.GetColorForState(States[0], _textSelectedDefaultColor);

            Android.Graphics.Color selectedeColor = new Android.Graphics.Color(selectedColor);

            GraphicResourceHelpers.UpdateColor(model.TextSelectedColor, ref _textSelectedDefaultColor, () => selectedeColor, (Android.Graphics.Color color) => Control.SetHighlightColor(color));
        }

        private void UpdateTextSelectedBackgroundColor()
        {
            ExtendedEntry model = (ExtendedEntry)Element;
        }

        private void UpdateBorderColor()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            _shape = new ShapeDrawable(new RectShape());

            _shape.Paint.Alpha = 0;

            _shape.Paint.SetStyle(Paint.Style.Stroke);

            _shape.Paint.Color = model.BorderColor.ToAndroid();

            // Only the Left part of BorderSize sets the stroke width, which is used for all four
            // sides.
            _shape.Paint.StrokeWidth = (float)model.BorderSize.Left;

            Control.SetBackground(_shape);
        }

        private void UpdateBorderSize()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            // Builds the same drawable as UpdateBorderColor, so a change to either property
            // redraws both color and width.
            _shape = new ShapeDrawable(new RectShape());

            _shape.Paint.Alpha = 0;

            _shape.Paint.SetStyle(Paint.Style.Stroke);

            _shape.Paint.Color = model.BorderColor.ToAndroid();

            _shape.Paint.StrokeWidth = (float)model.BorderSize.Left;

            Control.SetBackground(_shape);
        }

        private void UpdatePadding()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            // Values go straight to SetPadding, which takes pixels. Adding 0.5 before the int cast
            // rounds halves up for non-negative values: 3.5 becomes 4 and 3.4 becomes 3.
            Control.SetPadding((int)(model.Padding.Left + 0.5), (int)(model.Padding.Top + 0.5), (int)(model.Padding.Right + 0.5), (int)(model.Padding.Bottom + 0.5));
        }

        private void UpdateVerticalTextAlignment()
        {
            ExtendedEntry model = (ExtendedEntry)Element;

            Control.Gravity = model.VerticalTextAlignment.ToAndroidVerticalAlignment();
        }
    }
}
