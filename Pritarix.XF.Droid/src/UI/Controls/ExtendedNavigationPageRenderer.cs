/*
 * Navigation page renderer that adds only a private orientation marker, set to None in the
 * constructor, to the AppCompat NavigationPageRenderer.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace Pritarix.XF.Droid.UI.Controls
{
    public class ExtendedNavigationPageRenderer : NavigationPageRenderer
    {
        private enum Orientation
        {
            None,
            Portait,
            Landscape
        }

        private Orientation orientation;

        public ExtendedNavigationPageRenderer(Context context) : base(context)
        {
            this.orientation = Orientation.None;
        }
    }
}
