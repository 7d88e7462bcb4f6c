using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    /// <summary>
    /// A Picker whose items show the property named by ItemText.
    /// </summary>
    public class ExtentedPicker : Picker
    {
        public static readonly BindableProperty ItemTextProperty = BindableProperty.Create(
            nameof(ItemText), typeof(string), typeof(ExtentedPicker), null,
            propertyChanged: (bindable, oldValue, newValue) =>
                ((ExtentedPicker)bindable).ItemDisplayBinding = newValue == null ? null : new Binding((string)newValue));

        public string ItemText
        {
            get => (string)GetValue(ItemTextProperty);
            set => SetValue(ItemTextProperty, value);
        }
    }
}
