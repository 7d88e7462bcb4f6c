/*
 * Adds styling values to an Entry for focus, text selection, border, padding and vertical text
 * alignment, each kept as a bindable property with a plain wrapper property. Every property has
 * propertyChanged set to null, so this class only holds the values: setting one raises the usual
 * property-change notification and applies nothing itself. Each wrapper and its BindableProperty
 * field must keep matching names for XAML bindings and styles to resolve them.
 */
using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// Colour properties default to Color.Default rather than a concrete colour, so a consumer
        /// can check IsDefault to tell an unset value from any explicit choice, including
        /// transparent.
        /// </summary>
        public static readonly BindableProperty BackgroundFocusColorProperty = BindableProperty.Create(
            propertyName: "BackgroundFocusColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedEntry),
            defaultValue: Color.Default,
            propertyChanged: null);

        public static readonly BindableProperty TextFocusColorProperty = BindableProperty.Create(
            propertyName: "TextFocusColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedEntry),
            defaultValue: Color.Default,
            propertyChanged: null);
        /// <summary>
        /// Getters cast straight to the declared type; SetValue rejects values that do not fit the
        /// property's returnType, so the cast cannot see a foreign type.
        /// </summary>
        public Color BackgroundFocusColor
        {
            set => SetValue(BackgroundFocusColorProperty, value);
            get => (Color)GetValue(BackgroundFocusColorProperty);
        }
        public Color TextFocusColor
        {
            set => SetValue(TextFocusColorProperty, value);
            get => (Color)GetValue(TextFocusColorProperty);
        }

        /// <summary>
        /// Applies to the placeholder while focused, kept apart from TextFocusColor so hint text
        /// and typed text can differ.
        /// </summary>
        public static readonly BindableProperty PlaceholderTextFocusColorProperty = BindableProperty.Create(
            propertyName: "PlaceholderTextFocusColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedEntry),
            defaultValue: Color.Default,
            propertyChanged: null);
        public Color PlaceholderTextFocusColor
        {
            set => SetValue(PlaceholderTextFocusColorProperty, value);
            get => (Color)GetValue(PlaceholderTextFocusColorProperty);
        }

        public static readonly BindableProperty TextSelectedColorProperty = BindableProperty.Create(
            propertyName: "TextSelectedColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedEntry),
            defaultValue: Color.Default,
            propertyChanged: null);

        public static readonly BindableProperty TextSelectedBackgroundColorProperty = BindableProperty.Create(
            propertyName: "TextSelectedBackgroundColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedEntry),
            defaultValue: Color.Default,
            propertyChanged: null);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: "BorderColor",
            returnType: typeof(Color),
            declaringType: typeof(ExtendedEntry),
            defaultValue: Color.Default,
            propertyChanged: null);
        /// <summary>
        /// Thickness(2) sets all four sides to 2, so Left, Top, Right and Bottom each read 2 until
        /// changed; in XAML a value such as "1,0" gives Left and Right 1 and Top and Bottom 0.
        /// </summary>
        public static readonly BindableProperty BorderSizeProperty = BindableProperty.Create(
            propertyName: "BorderSize",
            returnType: typeof(Thickness),
            declaringType: typeof(ExtendedEntry),
            defaultValue: new Thickness(2),
            propertyChanged: null);
        /// <summary>
        /// Starts at the same uniform Thickness(2) as BorderSize but is a separate property, so
        /// changing one leaves the other at its own value.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(
            propertyName: "Padding",
            returnType: typeof(Thickness),
            declaringType: typeof(ExtendedEntry),
            defaultValue: new Thickness(2),
            propertyChanged: null);
        /// <summary>
        /// Unlike the colours, this defaults to a concrete value, TextAlignment.Center, so centring
        /// is reported even when nothing was set.
        /// </summary>
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(
            propertyName: "VerticalTextAlignment",
            returnType: typeof(TextAlignment),
            declaringType: typeof(ExtendedEntry),
            defaultValue: TextAlignment.Center,
            propertyChanged: null);

        public Color TextSelectedColor
        {
            set => SetValue(TextSelectedColorProperty, value);
            get => (Color)GetValue(TextSelectedColorProperty);
        }
        public Color TextSelectedBackgroundColor
        {
            set => SetValue(TextSelectedBackgroundColorProperty, value);
            get => (Color)GetValue(TextSelectedBackgroundColorProperty);
        }

        public Color BorderColor
        {
            set => SetValue(BorderColorProperty, value);
            get => (Color)GetValue(BorderColorProperty);
        }
        public Thickness BorderSize
        {
            set => SetValue(BorderSizeProperty, value);
            get => (Thickness)GetValue(BorderSizeProperty);
        }
        public Thickness Padding
        {
            set => SetValue(PaddingProperty, value);
            get => (Thickness)GetValue(PaddingProperty);
        }
        public TextAlignment VerticalTextAlignment
        {
            set => SetValue(VerticalTextAlignmentProperty, value);
            get => (TextAlignment)GetValue(VerticalTextAlignmentProperty);
        }
    }
}
