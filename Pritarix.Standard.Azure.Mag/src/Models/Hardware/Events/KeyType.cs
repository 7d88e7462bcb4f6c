/*
 * The hardware keys that Key.SendKeyEvent can report: mark, end and pause.
 */
namespace Pritarix.Standard.Azure.Mag.Models.Hardware.Events
{
    public enum KeyType
    {
        Mark = 0,
        End = 1,
        Pause = 2
    }
}
