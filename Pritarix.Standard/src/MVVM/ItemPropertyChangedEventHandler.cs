/*
 * Callback for change events that carry an ItemPropertyChangedEventArgs payload.
 */
namespace Pritarix.Standard.MVVM
{
    public delegate void ItemPropertyChangedEventHandler(object sender, ItemPropertyChangedEventArgs args);
}
