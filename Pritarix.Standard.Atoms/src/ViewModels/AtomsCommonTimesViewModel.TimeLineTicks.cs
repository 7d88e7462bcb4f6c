/*
 * Builds the major and minor tick markers for a timeline running from MinDate to MaxDate, and sets
 * the matching unit labels and scroll-button tooltips. ComputeTimeLineTicks clears both marker
 * collections and measures the span. It then picks one of ten granularity bands, testing the
 * widest first, from over five years down to five minutes or less. Each band sets BaseDate,
 * MinorDate, the six scroll tooltip strings and SelectedTimeScale from resource strings. It then
 * runs two date loops: one fills MajorTimeLineTicksCollection with coarse intervals and one fills
 * MinorTimeLineTicksCollection with finer ones, each starting at MinDate cut back to a unit
 * boundary. The method reads MinDate and MaxDate as they stand, so both must hold the wanted range
 * before it is called.
 */
using Pritarix.Standard.Models.DatesTimes;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using System;
using System.Timers;

namespace Pritarix.Standard.Atoms.ViewModels
{
    /// <summary>
    /// Common Times Management
    /// </summary>
    public partial class AtomsCommonTimesViewModel : BaseViewModel
    {
        /// <summary>
        /// This Function produces the Combined Buttons Sets for the Ticks 
        /// Depending on how big the Time Bar it sets appropriate Subintervals 
        /// for the Ticks.
        /// </summary>
        public void ComputeTimeLineTicks()
        {
            // A multiplier of 1 applied to every band threshold below, so each threshold equals
            // its shown number. It also multiplies the hour and minute thresholds, so changing it
            // would scale all ten bands together, not just the day-based ones.
            int    MondayAdjustOffsetForWeekday = 1;

            // The span and its length in days are computed once and shared by every band test. The
            // three DateTime locals are reused by each loop as the aligned start, the current
            // interval start and the current interval end.
            TimeSpan   dSpan;
            double     diff;       // in Days
            DateTime   minTickDate;
            DateTime   tickDate;
            DateTime   nextTickDate;

            // Both collections are emptied first so that markers from an earlier range never mix
            // with the new ones, including when the range is rejected just below.
            MajorTimeLineTicksCollection.Markers.Clear();
            MinorTimeLineTicksCollection.Markers.Clear();

            // A reversed range produces no ticks: the unit labels and all six scroll tooltips
            // become empty strings, and the method returns with both collections empty and
            // SelectedTimeScale unchanged. Equal dates are not rejected; a zero span falls through
            // every strict comparison to the final seconds band.
            if (MaxDate < MinDate)
            {
                BaseDate = "";
                MinorDate = "";
                ScrollLeftNormalDate = "";
                ScrollRightNormalDate = "";
                ScrollLeftSlowDate = "";
                ScrollRightSlowDate = "";
                ScrollLeftFastDate = "";
                ScrollRightFastDate = "";
                return;
            }

            // Bands are chosen by strictly-greater comparisons from widest to narrowest, so a span
            // exactly on a threshold falls into the next finer band. For example, a span of
            // exactly 365.0 days skips the yearly band and takes the monthly band with weekly
            // minor ticks. diff keeps the fractional part of the day.
            dSpan = MaxDate - MinDate;
            diff = dSpan.TotalDays;
            // Spans over 1825 days use the yearly scale with stepped intervals. For 100 years,
            // about 36525 days: yrs is 100, incres is 1 + 100/60 = 2, and since yrs > 60 incYr
            // becomes 24, so major ticks fall every 2 years and minor ticks every 24 months. For
            // 40 years incres is 1 and incYr is 6; for 10 years incres is 1 and incYr stays 3.
            if (diff > (5 * 365) * MondayAdjustOffsetForWeekday)
            {
                // The cast applies to the rounded day count before the integer division by 365, so
                // the division still drops its remainder: 2200.3 days becomes 2200, then 2200 /
                // 365 = 6 years.
                int    yrs = (int)(dSpan.TotalDays + 0.5) / 365;    //**NOTE** Added .5 to round instead of Truncate.
                int    incYr = 3;                     // Default to atleast have 3 Months per Tick
                // Integer division makes incres step up only every 60 years: 1 below 60 years, 2
                // from 60 to 119, 3 from 120 to 179. At exactly 60 years incres is already 2,
                // while incYr takes the 6-month value because its test is strictly greater than
                // 60.
                int    incres = 1 + yrs / 60;         // Restricted Wizzy-WigWam per Year Ticks
                if (yrs > 60)
                {
                    incYr = incres * 12;             // Years
                }
                else
                if (yrs > 30)
                {
                    incYr = 6;                       // Months
                }

                // The yearly scale labels major ticks as years and minor ticks as months. The
                // normal scroll tooltips name one year and the slow ones one month, each filled by
                // string.Format with the unit text as its only argument.
                SelectedTimeScale = TimeScale.Years;
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksYears;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMonths;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneYear);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneYear);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);

                // The page tooltips state the whole span in years, dividing by 365 with no
                // leap-day correction and formatting with one decimal in the current culture; 1826
                // days gives 5.0.
                string diffsSpec = (dSpan.TotalDays / 365).ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksYears;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                // Major ticks start at January 1 of MinDate's year, so the first marker can begin
                // before MinDate. Labels use the four-digit year.
                minTickDate = new DateTime(MinDate.Year, 1, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    // The loop adds one marker per interval whose start is not after MaxDate. Each
                    // marker spans from its start to the next start, so consecutive markers cover
                    // the range without gaps or overlaps.
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddYears(incres);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("yyyy")));
                        tickDate = nextTickDate;
                    }
                    // After the loop, one more marker is added, starting at the first boundary
                    // past MaxDate. Example with a one-year step: MinDate in March 2001 and
                    // MaxDate in June 2003 give loop markers starting in 2001, 2002 and 2003, then
                    // one starting in 2004 from this line, four in all.
                    nextTickDate = tickDate.AddYears(incres);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("yyyy")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    // Adding years past DateTime.MaxValue throws ArgumentOutOfRangeException. It
                    // is logged as a warning and the markers added before the throw stay in the
                    // collection, so a range near year 9999 yields a shortened tick set instead of
                    // an exception to the caller.
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Minor ticks restart from the same January 1 and step by incYr months, labeled
                // with the culture's abbreviated month name. With incYr 3 they fall in January,
                // April, July and October; with incYr 24 they land on the same dates as 2-year
                // major ticks.
                minTickDate = new DateTime(MinDate.Year, 1, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMonths(incYr);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMonths(incYr);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    // As in the major loop, an overflow only stops the minor ticks and is logged;
                    // the major markers already built are kept.
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (diff > 365 * MondayAdjustOffsetForWeekday)
            {
                // Spans over one year up to 1825 days keep the yearly scale and the same labels
                // and tooltips as the band above, but with fixed steps: one major marker per year
                // and one minor marker per month.
                SelectedTimeScale = TimeScale.Years;
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksYears;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMonths;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneYear);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneYear);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);

                // The page text is still in years, so a 400-day span reads 1.1.
                string diffsSpec = (dSpan.TotalDays / 365).ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksYears;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                // Yearly markers still start at January 1, while the monthly markers below start
                // at the first of MinDate's own month. The two sets therefore begin on different
                // dates when MinDate is not in January.
                minTickDate = new DateTime(MinDate.Year, 1, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddYears(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("yyyy")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddYears(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("yyyy")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Example: MinDate 2020-05-17 gives a first minor marker from May 1 to June 1.
                // AddMonths keeps the day at 1, so every later marker also starts on the first of
                // a month.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMonths(1);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMonths(1);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (diff > (31*5) * MondayAdjustOffsetForWeekday)
            {
                // Spans over 155 days up to one year switch to the month scale: the base unit is
                // months, the minor unit is days, normal scrolling moves by one month and slow
                // scrolling by one day.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMonths;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);

                // From this band down to one day, the page tooltip states the span in days rather
                // than years; 200.37 days reads 200.4.
                string diffsSpec = dSpan.TotalDays.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                SelectedTimeScale = TimeScale.Months;

                // Major markers are one per calendar month from the first of MinDate's month,
                // labeled with the abbreviated month name.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMonths(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMonths(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Minor markers step seven days from the first of the month, not from a weekday,
                // and AddDays carries across month ends. After February 1 in a non-leap year they
                // fall on the 1st, 8th, 15th and 22nd, then March 1. From January 1 they run 1, 8,
                // 15, 22, 29 and then February 5. Labels use the two-digit day.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddDays(7);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddDays(7);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (diff > 31 * MondayAdjustOffsetForWeekday)
            {
                // Spans over 31 days up to 155 days use the same month scale, labels and tooltips
                // as the band above; only the minor step changes, to daily.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMonths;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMonth);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);

                string diffsSpec = dSpan.TotalDays.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                SelectedTimeScale = TimeScale.Months;
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, 1, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMonths(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMonths(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("MMM")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Daily minor markers start at midnight of MinDate's own day rather than the first
                // of the month. A range from the 20th therefore gets its first day marker on the
                // 20th, while its first month marker starts on the 1st.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddDays(1);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddDays(1);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (diff > 7 * MondayAdjustOffsetForWeekday)    // DaysOfMonths
            {
                // Spans over 7 days up to 31 days use the day scale: the base unit is days, the
                // minor unit is hours, and scrolling moves by one day or one hour.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHours;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);

                string diffsSpec = dSpan.TotalDays.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                // Major markers are one per day from midnight of MinDate's day, labeled with the
                // two-digit day of the month.
                SelectedTimeScale = TimeScale.DaysOfMonths;
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddDays(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddDays(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Minor markers step four hours from midnight, so their 24-hour labels read 00,
                // 04, 08, 12, 16 and 20 each day.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddHours(4);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddHours(4);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (diff > MondayAdjustOffsetForWeekday)        // DaysOfWeeks
            {
                // Spans over one day up to 7 days share the day-scale labels, tooltips and the
                // DaysOfMonths value of the band above; what differs is the hourly minor step.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHours;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneDay);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);

                string diffsSpec = dSpan.TotalDays.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksDays;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                SelectedTimeScale = TimeScale.DaysOfMonths;
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, 0, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddDays(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddDays(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("dd")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Hourly minor markers start at MinDate's own hour, not midnight. A range starting
                // at 13:40 gets its first hour marker at 13:00, while its first day marker starts
                // at 00:00.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddHours(1);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddHours(1);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (dSpan.TotalHours > 8 * MondayAdjustOffsetForWeekday)  // Show full 24-hours
            {
                // From here the tests use TotalHours. Spans over 8 hours up to one day use the
                // hour scale, with minutes as the minor unit and one-hour and one-minute
                // scrolling.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHours;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMinutes;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);

                // The page tooltip gives the span in hours with one decimal; 10.5 hours reads
                // 10.5.
                string diffsSpec = dSpan.TotalHours.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHours;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                SelectedTimeScale = TimeScale.Hours;
                // Major markers are one per hour from the start of MinDate's hour, labeled with
                // the two-digit 24-hour hour.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddHours(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddHours(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Minor markers step 15 minutes from the same hour start. The mm specifier means
                // minutes, so labels read 00, 15, 30 and 45.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMinutes(15);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMinutes(15);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (dSpan.TotalHours > MondayAdjustOffsetForWeekday)
            {
                // Spans over 1 hour up to 8 hours use the same hour-scale labels, tooltips and
                // hourly major markers as the band above, but with one-minute minor markers.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHours;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMinutes;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneHour);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);

                string diffsSpec = dSpan.TotalHours.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHours;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                SelectedTimeScale = TimeScale.Hours;
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, 0, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddHours(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddHours(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("HH")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Minute markers start at MinDate's own minute with seconds dropped; an 8-hour
                // span produces about 480 of them plus the trailing one.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, MinDate.Minute, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMinutes(1);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMinutes(1);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else if (dSpan.TotalMinutes > 5 * MondayAdjustOffsetForWeekday)
            {
                // From here the test uses TotalMinutes. Spans over 5 minutes up to 1 hour use the
                // minute scale, with seconds as the minor unit, one-minute and one-second
                // scrolling, and a page tooltip that gives the span in minutes.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMinutes;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksSeconds;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneSecond);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneSecond);

                string diffsSpec = dSpan.TotalMinutes.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMinutes;
                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                SelectedTimeScale = TimeScale.Minutes;

                // Major markers are one per minute, labeled with the two-digit minute. Both loops
                // in this band start at MinDate with seconds dropped.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, MinDate.Minute, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMinutes(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMinutes(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Minor markers step 15 seconds, labeled 00, 15, 30 and 45 by the ss specifier.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, MinDate.Minute, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddSeconds(15);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("ss")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddSeconds(15);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("ss")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
            else        // Seconds
            {
                // Spans of 5 minutes or less, including a zero span when MinDate equals MaxDate,
                // keep the minute-scale labels and tooltips but mark every second.
                BaseDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMinutes;
                MinorDate = Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksSeconds;
                ScrollLeftNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);
                ScrollRightNormalDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneMinute);
                ScrollLeftSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollLeftToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneSecond);
                ScrollRightSlowDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtontScrollRightToolTips, Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksOneSecond);

                string diffsSpec;
                // The page text depends on the span. Under 100 milliseconds it is the fixed count
                // 1 followed by the hour unit resource; under 60 seconds it is the span in seconds
                // with one decimal; otherwise it is minutes. So 42.5 seconds reads 42.5 and 3
                // minutes reads 3.0.
                if (dSpan.TotalMilliseconds < 100)
                    diffsSpec = "1 " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksHour;
                else
                if (dSpan.TotalSeconds < 60)
                    diffsSpec = dSpan.TotalSeconds.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksSeconds;
                else
                    diffsSpec = dSpan.TotalMinutes.ToString("N1") + " " + Pritarix.Standard.Atoms.Properties.Resources.TimeLineTicksMinutes;

                ScrollLeftFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageLeftToolTips, diffsSpec);
                ScrollRightFastDate = string.Format(Pritarix.Standard.Atoms.Properties.Resources.TimeLineButtonPageRightToolTips, diffsSpec);

                // This band reports the same Minutes scale as the band above.
                SelectedTimeScale = TimeScale.Minutes;

                // Major minute markers start at MinDate's minute. When MinDate equals MaxDate the
                // loop adds one marker and the trailing step adds a second.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, MinDate.Minute, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddMinutes(1);
                        if (MajorTimeLineTicksCollection != null)
                            MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddMinutes(1);
                    if (MajorTimeLineTicksCollection != null)
                        MajorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("mm")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }

                // Second markers start at the top of MinDate's minute, so a range starting at
                // 10:15:40 gets markers from 10:15:00 onward. A 5-minute span yields roughly 300
                // to 360 of them.
                minTickDate = new DateTime(MinDate.Year, MinDate.Month, MinDate.Day, MinDate.Hour, MinDate.Minute, 0);
                tickDate = minTickDate;
                try
                {
                    while (tickDate <= MaxDate)
                    {
                        nextTickDate = tickDate.AddSeconds(1);
                        if (MinorTimeLineTicksCollection != null)
                            MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("ss")));
                        tickDate = nextTickDate;
                    }
                    nextTickDate = tickDate.AddSeconds(1);
                    if (MinorTimeLineTicksCollection != null)
                        MinorTimeLineTicksCollection.AddMarker(new Marker(tickDate, nextTickDate, tickDate.ToString("ss")));
                }
                catch(ArgumentOutOfRangeException aoroex)
                {
                    // An overflow near DateTime.MaxValue ends the second markers early and is only
                    // logged as a warning.
                    LogManager.WriteAll(aoroex.Message, aoroex.StackTrace, LogMessageType.Warning);
                }
            }
        }

    }
}
