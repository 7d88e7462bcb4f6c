/*
 * Subclasses NavigationPage; both constructors, with or without a root page, just call the base.
 */
using Xamarin.Forms;

namespace Pritarix.XF.UI.Controls
{
    public class ExtendedNavigationPage : NavigationPage
    {
        public ExtendedNavigationPage(Page page) : base(page)
        {

        }
        public ExtendedNavigationPage() : base()
        {

        }
    }
}
