/*
 * Models a named, selectable time span for calendar views, with an Itenso TimeRange as the only
 * store of its dates. StartDate and EndDate read and write through that range, and each falls back
 * to the other end when its own end is missing. Every setter goes through SetProperty with its
 * property name.
 */
using System;

using Itenso.TimePeriod;
using Pritarix.Standard.MVVM;

namespace Pritarix.Standard.Models.DatesTimes
{
    public class Marker : ObservableObject
    {
        public Marker()
        {
            // Start is MaxValue and end is MinValue, so the marker begins with no real span.
            // Selected is set to false here, while the other constructors leave it null.
            TimeRange = new TimeRange(DateTime.MaxValue, DateTime.MinValue, false);
            Selected = false;
        }

        public Marker(DateTime startDate, DateTime endDate, string name = "")
        {
            TimeRange = new TimeRange(startDate, endDate, false);
            _displayName = name;
        }

        public Marker(DateTime startDate, TimeSpan duration, string name = "")
        {
            TimeRange = new TimeRange(startDate, duration, false);
            _displayName = name;
        }

        public DateTime StartDate
        {
            get
            {
                // If the range has no start, EndDate is returned, so a one-sided range still
                // yields a usable date.
                if (TimeRange.HasStart)
                    return TimeRange.Start;
                else
                    return TimeRange.End;
            }

            set
            {
                // The value returned by SetProperty is written straight into TimeRange.Start,
                // because there is no separate field for the date.
                TimeRange.Start = SetProperty(TimeRange.Start, value, "StartDate");
            }
        }

        public DateTime EndDate
        {
            get
            {
                // Works like StartDate in reverse: when the range has no end, Start is returned.
                if (TimeRange.HasEnd)
                    return TimeRange.End;
                else
                    return TimeRange.Start;
            }

            set
            {
                TimeRange.End = SetProperty(TimeRange.End, value, "EndDate");
            }
        }

        private string _displayName;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                SetProperty(ref _displayName, value, "DisplayName");
            }
        }

        private bool? _selected;
        public bool? Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                SetProperty(ref _selected, value, "Selected");
            }
        }

        private int _state;
        public int State
        {
            get
            {
                return _state;
            }

            set
            {
                SetProperty(ref _state, value, "State");
            }
        }

        private TimeRange _timeRange;
        public TimeRange TimeRange
        {
            get
            {
                return _timeRange;
            }

            set
            {
                SetProperty(ref _timeRange, value, "TimeRange");
            }
        }
    }
}
