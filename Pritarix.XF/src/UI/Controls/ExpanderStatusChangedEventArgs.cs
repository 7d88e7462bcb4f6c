/*
 * Carries the ExpanderStatus given at construction as a read-only Status for event handlers.
 */
using System;

namespace Pritarix.XF.UI.Controls
{
    public class ExpanderStatusChangedEventArgs : EventArgs
    {
        public ExpanderStatusChangedEventArgs(ExpanderStatus status)
        {
            Status = status;
        }

        public ExpanderStatus Status { get; }
    }
}
