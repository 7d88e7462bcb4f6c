/*
 * Declares the compiled-XAML page class, whose only code is an empty child-change handler, so
 * added views keep the bindings they already carry.
 */
using Pritarix.XF.Atoms; /*extended atoms*/
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AtomsCommandPage : AtomContentPageExtended /*extended atoms*/
{
    /// <summary>
    /// The body is empty, so e.View is left exactly as received.
    /// </summary>
    void AtomsCommandPage_AddSubview(object sender, AtomChildChangedEventArgs e)
    {
        // e.View bindingContext is already inherited, 
        //   but this form of AddSubView can be usefull to tweak the inherited bindings.
    }
}
