namespace Pritarix.XF.Models.Hardware
{
    public enum PowerSource
    {
        Battery,
        AC,
        USB,
        Wireless,
        Other
    }
}
