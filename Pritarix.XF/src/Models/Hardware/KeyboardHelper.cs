/*
 * Asks the platform IKeyboard implementation, resolved once via DependencyService, to hide the
 * keyboard, and does nothing when none is registered.
 */
using Xamarin.Forms;

using Pritarix.Interface;

namespace Pritarix.XF.Models.Hardware
{
    public class KeyboardHelper
    {
        private static IKeyboard _keyboard
            = DependencyService.Get<IKeyboard>();

        public static void Hide()
        {
            if (_keyboard == null)
                return;
    
            _keyboard.Hide();
        }
    }
}
