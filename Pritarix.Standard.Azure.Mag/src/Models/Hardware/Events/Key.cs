/*
 * Broadcasts hardware key presses through one static event. SendKeyEvent stamps the key with the
 * current UTC time and raises KeyEvent, using typeof(Key) as the sender because the class is
 * static.
 */
using System;

namespace Pritarix.Standard.Azure.Mag.Models.Hardware.Events
{
    public static class Key
    {
        public static event EventHandler<KeydEventArgs> KeyEvent;
        public static DateTime EventTime { get; set; }

        public static void SendKeyEvent(KeyType key)
        {
            KeydEventArgs hwEvent = new KeydEventArgs(key, DateTime.UtcNow);



            // Can be invoked on a non-UI thread, so must use safebuiltin method
            KeyEvent?.Invoke(typeof(Key), hwEvent);

        }
    }
}
