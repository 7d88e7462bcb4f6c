/*
 * Base class for content views that holds bindable styling properties for labels, entries,
 * pickers, buttons and a settings panel. Derived views or XAML can set these colors and font sizes
 * in one place and bind their inner controls to them. Each property is a static BindableProperty
 * paired with a CLR wrapper that only calls SetValue and GetValue, so values from XAML, styles or
 * bindings all land in the same bindable store. No property here has a change callback, and this
 * class applies none of them to a control itself.
 */
using Xamarin.Forms;

namespace Pritarix.XF.UI.Views
{
    public class ContentViewBase : ContentView
    {
        /// <summary>
        /// White with alpha 0x80 in the #AARRGGBB form that Color.FromHex reads, so about half
        /// opaque. It must stay declared above ButtonBackgroundColorProperty and
        /// SettingsPanelBackgroundColorProperty, because static fields initialize in textual order;
        /// moved below them, their default would be the zero-initialized Color.
        /// </summary>
        public static readonly Color Transparent128WhiteColor = Color.FromHex("#80ffffff");


        /// <summary>
        /// OneWay means a binding on this property flows only from the source into this view. The
        /// default is black text.
        /// </summary>
        public static readonly BindableProperty LabelTextColorProperty =
            BindableProperty.Create("LabelTextColor", typeof(Color), typeof(ContentViewBase), Color.Black, BindingMode.OneWay);
        public Color LabelTextColor
        {
            set => SetValue(LabelTextColorProperty, value);

            get => (Color)GetValue(LabelTextColorProperty);
        }



        public static readonly BindableProperty LabelTextBackgroundColorProperty =
            BindableProperty.Create("LabelTextBackgroundColor", typeof(Color), typeof(ContentViewBase), Color.Transparent, BindingMode.OneWay);
        public Color LabelTextBackgroundColor
        {
            set => SetValue(LabelTextBackgroundColorProperty, value);

            get => (Color)GetValue(LabelTextBackgroundColorProperty);
        }


        public static readonly BindableProperty LabelFontSizeProperty =
            BindableProperty.Create("LabelFontSize", typeof(double), typeof(ContentViewBase), 10.0, BindingMode.OneWay);
        /// <summary>
        /// FontSizeConverter lets XAML give either a number or a named size such as Small or Large,
        /// which is turned into a double. Without a value the size is 10.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize
        {
            set => SetValue(LabelFontSizeProperty, value);

            get => (double)GetValue(LabelFontSizeProperty);
        }

        /// <summary>
        /// Color.Default means no explicit color, so the control keeps its platform default. The
        /// label and picker properties instead default to concrete colors.
        /// </summary>
        public static readonly BindableProperty EntryTextColorProperty =
            BindableProperty.Create("EntryTextColor", typeof(Color), typeof(ContentViewBase), Color.Default, BindingMode.OneWay);
        public Color EntryTextColor
        {
            set => SetValue(EntryTextColorProperty, value);

            get => (Color)GetValue(EntryTextColorProperty);
        }

        public static readonly BindableProperty EntryTextBackgroundColorProperty =
            BindableProperty.Create("EntryTextBackgroundColor", typeof(Color), typeof(ContentViewBase), Color.Default, BindingMode.OneWay);
        public Color EntryTextBackgroundColor
        {
            set => SetValue(EntryTextBackgroundColorProperty, value);

            get => (Color)GetValue(EntryTextBackgroundColorProperty);
        }
        public static readonly BindableProperty EntryPlaceHolderColorProperty =
          BindableProperty.Create("EntryPlaceHolderColor", typeof(Color), typeof(ContentViewBase), Color.Default, BindingMode.OneWay);
        public Color EntryPlaceHolderColor
        {
            set => SetValue(EntryPlaceHolderColorProperty, value);

            get => (Color)GetValue(EntryPlaceHolderColorProperty);
        }

        public static readonly BindableProperty EntryFontSizeProperty =
            BindableProperty.Create("EntryFontSize", typeof(double), typeof(ContentViewBase), 10.0, BindingMode.OneWay);
        [TypeConverter(typeof(FontSizeConverter))]
        public double EntryFontSize
        {
            set => SetValue(EntryFontSizeProperty, value);

            get => (double)GetValue(EntryFontSizeProperty);
        }


        public static readonly BindableProperty PickerTextColorProperty =
            BindableProperty.Create("PickerTextColor", typeof(Color), typeof(ContentViewBase), Color.Black, BindingMode.OneWay);
        public Color PickerTextColor
        {
            set => SetValue(PickerTextColorProperty, value);

            get => (Color)GetValue(PickerTextColorProperty);
        }

        /// <summary>
        /// The picker defaults pair black text with a white background, so a picker stays readable
        /// when no style sets these.
        /// </summary>
        public static readonly BindableProperty PickerTextBackgroundColorProperty =
            BindableProperty.Create("PickerTextBackgroundColor", typeof(Color), typeof(ContentViewBase), Color.White, BindingMode.OneWay);
        public Color PickerTextBackgroundColor
        {
            set => SetValue(PickerTextBackgroundColorProperty, value);

            get => (Color)GetValue(PickerTextBackgroundColorProperty);
        }
 
        public static readonly BindableProperty ButtonTextColorProperty =
            BindableProperty.Create("ButtonTextColor", typeof(Color), typeof(ContentViewBase), Color.Black, BindingMode.OneWay);
        public Color ButtonTextColor
        {
            set => SetValue(ButtonTextColorProperty, value);

            get => (Color)GetValue(ButtonTextColorProperty);
        }

        /// <summary>
        /// Defaults to the same half-transparent white as SettingsPanelBackgroundColor, so both
        /// start alike until one is set.
        /// </summary>
        public static readonly BindableProperty ButtonBackgroundColorProperty =
            BindableProperty.Create("ButtonBackgroundColor", typeof(Color), typeof(ContentViewBase), Transparent128WhiteColor, BindingMode.OneWay);
        public Color ButtonBackgroundColor
        {
            set => SetValue(ButtonBackgroundColorProperty, value);

            get => (Color)GetValue(ButtonBackgroundColorProperty);
        }

        public static readonly BindableProperty SettingsPanelBackgroundColorProperty =
            BindableProperty.Create("SettingsPanelBackgroundColor", typeof(Color), typeof(ContentViewBase), Transparent128WhiteColor, BindingMode.OneWay);
        public Color SettingsPanelBackgroundColor
        {
            set =>
                SetValue(SettingsPanelBackgroundColorProperty, value);

            get =>
                (Color)GetValue(SettingsPanelBackgroundColorProperty);
        }

    }
}
