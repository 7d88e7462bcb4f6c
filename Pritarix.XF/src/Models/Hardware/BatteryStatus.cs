namespace Pritarix.XF.Models.Hardware
{
    public enum BatteryStatus
    {
        Charging,
        Discharging,
        Full,
        NotCharging,
        Unknown
    }
}
