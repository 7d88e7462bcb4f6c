namespace Pritarix.Interface
{
    /// <summary>
    /// Platform side of KeyboardHelper: hides the soft keyboard.
    /// </summary>
    public interface IKeyboard
    {
        void Hide();
    }
}
