/*
 * Declares a XAML-compiled content page that only stores settings: a bindable flag for overriding
 * the back button, virtual auto-properties for cell, menu, shadow and table appearance, a
 * back-button action with a flag for the default handler, and a toolbar event. The class itself
 * applies none of these values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentPageExtended : ContentPage, IAddToolbarItem
    {
        #region //bindable properties

        /// <summary>
        /// Registered as a bindable property so XAML bindings and styles can set it; it defaults to
        /// false and flows one way, from source to page.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty
            = BindableProperty.Create(nameof(EnableBackButtonOverride), typeof(Boolean), typeof(ContentPageExtended), false, BindingMode.OneWay);
        #endregion


        #region //constructors

        public ContentPageExtended()
        {
            // Loads the XAML half of this partial class, which must happen before any element
            // named in the markup is used.
            InitializeComponent();
        }
        #endregion


        #region //properties

        /// <summary>
        /// Unlike EnableBackButtonOverride, these appearance settings are plain auto-properties, so
        /// bindings cannot target them and setting them raises no change notification; unset floats
        /// stay zero.
        /// </summary>
        public virtual Color CellBackgroundColor
        {
            get; set;
        }

        public virtual Color CellTextColor
        {
            get; set;
        }

        public virtual Color CellSelectedBackgroundColor
        {
            get; set;
        }

        public virtual Color CellSelectedTextColor
        {
            get; set;
        }

        public virtual Color MenuBackgroundColor
        {
            get; set;
        }

        public virtual float RowHeight
        {
            get; set;
        }

        public virtual Color ShadowColor
        {
            get; set;
        }

        public virtual float ShadowOpacity
        {
            get; set;
        }

        public virtual float ShadowRadius
        {
            get; set;
        }

        public virtual float ShadowOffsetDimension
        {
            get; set;
        }

        public virtual float TableWidth
        {
            get; set;
        }

        public virtual event EventHandler ToolbarItemAdded;

        public Action CustomBackButtonAction { get; set; }
        public bool CallDefaultBackButtonHandler { get; set; }

        /// <summary>
        /// Reads and writes go through the bindable store, so a binding or style can change the
        /// value; the cast relies on the property being registered as Boolean.
        /// </summary>
        public bool EnableBackButtonOverride
        {
            get { return (Boolean)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }
        #endregion
    }
}
