/*
 * Carries which hardware key fired and when. The time is whatever the sender passes, and Key
 * passes UTC.
 */
using System;

namespace Pritarix.Standard.Azure.Mag.Models.Hardware.Events
{
    public class KeydEventArgs : EventArgs
    {
        public KeyType KeyType { get; set; }
        public DateTime EventTime { get; set; }

        public KeydEventArgs(KeyType key, DateTime time)
        {
            KeyType = key;
            EventTime = time;
        }
    }
}
