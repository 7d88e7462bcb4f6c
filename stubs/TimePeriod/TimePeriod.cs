/*
 * Stand-in for the Itenso.TimePeriod library, which no package registry here serves. It holds only
 * the members the project calls: time ranges, a collection of them, and the combine and intersect
 * operations that the common-times download windows rest on. Periods that only touch intersect
 * (HasIntersectionPeriods, GetIntersection); the intersector keeps spans of non-zero length that at
 * least two periods cover.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Itenso.TimePeriod
{
    public interface ITimePeriod
    {
        DateTime Start { get; }
        DateTime End { get; }
        bool HasStart { get; }
        bool HasEnd { get; }
    }

    public interface ITimePeriodCollection : IList<ITimePeriod>
    {
        /// <summary>The earliest start and the latest end of the periods (DateTime.MinValue / MaxValue when empty).</summary>
        DateTime Start { get; }
        DateTime End { get; }
    }

    public class TimeRange : ITimePeriod
    {
        public TimeRange(DateTime start, DateTime end, bool isReadOnly = false)
        {
            Start = start <= end ? start : end;
            End = start <= end ? end : start;
        }

        public TimeRange(DateTime start, TimeSpan duration, bool isReadOnly = false)
            : this(start, start + duration, isReadOnly)
        {
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        /// <summary>DateTime.MinValue stands for an open start, DateTime.MaxValue for an open end.</summary>
        public bool HasStart => Start != DateTime.MinValue;
        public bool HasEnd => End != DateTime.MaxValue;

        public bool IntersectsWith(ITimePeriod test) => test != null && test.Start <= End && test.End >= Start;

        /// <summary>The common part of both periods, or null when they do not meet.</summary>
        public TimeRange GetIntersection(ITimePeriod period)
        {
            if (!IntersectsWith(period)) return null;
            return new TimeRange(period.Start > Start ? period.Start : Start, period.End < End ? period.End : End);
        }

        public bool IsSamePeriod(ITimePeriod test) => test != null && test.Start == Start && test.End == End;

        public override string ToString() => $"{Start:O} - {End:O}";
    }

    public class TimePeriodCollection : List<ITimePeriod>, ITimePeriodCollection
    {
        public TimePeriodCollection()
        {
        }

        public TimePeriodCollection(IEnumerable<ITimePeriod> periods) : base(periods)
        {
        }

        public void AddAll(IEnumerable<ITimePeriod> periods) => AddRange(periods);

        public DateTime Start => this.Any(p => p != null) ? this.Where(p => p != null).Min(p => p.Start) : DateTime.MinValue;
        public DateTime End => this.Any(p => p != null) ? this.Where(p => p != null).Max(p => p.End) : DateTime.MaxValue;

        public bool HasIntersectionPeriods(ITimePeriod test) =>
            test != null && this.Any(p => p != null && test.Start <= p.End && test.End >= p.Start);
    }

    /// <summary>Merges overlapping or touching periods into the fewest disjoint periods, in time order.</summary>
    public class TimePeriodCombiner<T> where T : ITimePeriod
    {
        public ITimePeriodCollection CombinePeriods(IEnumerable<ITimePeriod> periods)
        {
            var result = new TimePeriodCollection();
            DateTime? start = null, end = null;
            foreach (var p in periods.Where(p => p != null).OrderBy(p => p.Start))
            {
                if (start != null && p.Start <= end.Value)
                {
                    if (p.End > end.Value) end = p.End;
                    continue;
                }
                if (start != null) result.Add(new TimeRange(start.Value, end.Value));
                start = p.Start;
                end = p.End;
            }
            if (start != null) result.Add(new TimeRange(start.Value, end.Value));
            return result;
        }
    }

    /// <summary>Returns, in time order and merged, the spans that at least two of the periods cover.</summary>
    public class TimePeriodIntersector<T> where T : ITimePeriod
    {
        public ITimePeriodCollection IntersectPeriods(IEnumerable<ITimePeriod> periods)
        {
            // Ends sort before starts at the same moment, so touching periods do not overlap.
            var moments = periods.Where(p => p != null)
                .SelectMany(p => new[] { (Time: p.Start, Step: 1), (Time: p.End, Step: -1) })
                .OrderBy(m => m.Time).ThenBy(m => m.Step);
            var result = new TimePeriodCollection();
            var count = 0;
            DateTime start = default;
            foreach (var m in moments)
            {
                var before = count;
                count += m.Step;
                if (before < 2 && count >= 2)
                    start = m.Time;
                else if (before >= 2 && count < 2 && m.Time > start)
                {
                    if (result.Count > 0 && result[result.Count - 1].End == start)
                        result[result.Count - 1] = new TimeRange(result[result.Count - 1].Start, m.Time);
                    else
                        result.Add(new TimeRange(start, m.Time));
                }
            }
            return result;
        }
    }
}
