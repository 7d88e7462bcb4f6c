using Pritarix.XF.Models.Hardware;

namespace Pritarix.Interface
{
    /// <summary>
    /// Platform side of Battery.
    /// </summary>
    public interface IBattery
    {
        int RemainingChargeInPercent { get; }
        BatteryStatus Status { get; }
        PowerSource PowerSource { get; }
    }
}
