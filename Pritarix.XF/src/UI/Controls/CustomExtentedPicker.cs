/*
 * Subclasses ExtentedPicker, adding nothing; its constructor just calls the base.
 */
using Xamarin.Forms;


namespace Pritarix.XF.UI.Controls
{
    public class CustomExtentedPicker : ExtentedPicker
    {

        public CustomExtentedPicker() : base()
        {

            
        }
    }
}
