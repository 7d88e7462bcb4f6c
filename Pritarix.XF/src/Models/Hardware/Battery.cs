/*
 * Reads battery charge, status and power source from the platform IBattery implementation, falling
 * back to -1, Unknown and Other when DependencyService resolved none.
 */
using Xamarin.Forms;

using Pritarix.Interface;

namespace Pritarix.XF.Models.Hardware
{
    public class Battery
    {
        /// <summary>
        /// Resolved once per instance when constructed; null when no platform registered IBattery,
        /// which every getter checks first.
        /// </summary>
        private IBattery _battery = DependencyService.Get<IBattery>();

        public int RemainingChargeInPercent
        {
            get
            {
                if (_battery != null)
                    return _battery.RemainingChargeInPercent;

                return -1;
            }
        }

        public BatteryStatus Status
        {
            get
            {
                if (_battery != null)
                    return _battery.Status;

                return BatteryStatus.Unknown;
            }
        }

        public PowerSource PowerSource
        {
            get
            {
                if (_battery != null)
                    return _battery.PowerSource;

                return PowerSource.Other;
            }
        }
    }
}
