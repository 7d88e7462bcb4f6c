namespace Pritarix.Interface
{
    /// <summary>
    /// Platform side of InputDevices.
    /// </summary>
    public interface IInputDevices
    {
        bool IsTouchPresent();
    }
}
