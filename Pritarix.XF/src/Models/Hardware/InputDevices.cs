/*
 * Reports touch support from the platform IInputDevices implementation, resolved once via
 * DependencyService, answering false when none is registered.
 */
using Xamarin.Forms;

using Pritarix.Interface;

namespace Pritarix.XF.Models.Hardware
{
    public class InputDevices
    {
        private static IInputDevices _inputDevices
            = DependencyService.Get<IInputDevices>();

        public static bool IsTouchPresent()
        {
            if (_inputDevices == null)
                return false;

            return _inputDevices.IsTouchPresent();
        }
    }
}
