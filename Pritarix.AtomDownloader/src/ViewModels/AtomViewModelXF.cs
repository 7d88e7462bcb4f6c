/*
 * Converts one recorder's live sample buffer into screen coordinates for a scrolling graph, and
 * asks the SkiaSharp canvas to repaint when those coordinates change. A timer calls
 * UpdateDataPointAndPaint, which calls GetDataPoints. GetDataPoints locks the monitor's buffer,
 * walks the samples from newest to oldest, and maps each one through ScaleX and ScaleY into the
 * per-channel point lists. It also records a marker for every sample that falls exactly on a whole
 * minute. The lists are rebuilt from scratch when the window length, canvas size or scale changes,
 * and overwritten in place otherwise; the stored first and last samples let a tick with no new
 * data skip all work.
 */
using Pritarix.Standard.Atoms.Models;
using Pritarix.Standard.Atoms.Services.RealTimeMonitor;
using Pritarix.Standard.Atoms.ViewModels;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.ViewModels
{
    /// <summary>
    ///  ViewModel based code for the a tree view item that is an Atom.
    /// </summary>
    public class AtomViewModelXF : AtomViewModel
    {
        /// <summary>
        /// The point lists are cleared, appended to and indexed in place by GetDataPoints, so the
        /// property setters, which raise change notification, only fire when a whole list is
        /// replaced. With one component only the Z list is filled; with three, X, Y and Z each hold
        /// one channel.
        /// </summary>
        private List<Point> _dataPointsChannelX = new List<Point>();
        private List<Point> _dataPointsChannelY = new List<Point>();
        private List<Point> _dataPointsChannelZ = new List<Point>();
        private List<Point> _dataPointsFirstMinuteSamples = new List<Point>();
        public List<Point> DataPointsChannelX { get => _dataPointsChannelX; set => SetProperty(ref _dataPointsChannelX, value); }
        public List<Point> DataPointsChannelY { get => _dataPointsChannelY; set => SetProperty(ref _dataPointsChannelY, value); }
        public List<Point> DataPointsChannelZ { get => _dataPointsChannelZ; set => SetProperty(ref _dataPointsChannelZ, value); }
        public List<Point> DataPointsFirstMinuteSamples { get => _dataPointsFirstMinuteSamples; set => SetProperty(ref _dataPointsFirstMinuteSamples, value); }
        /// <summary>
        /// Canvas whose surface is invalidated after each tick that produced new points; it may be
        /// null, in which case no repaint is requested.
        /// </summary>
        private SKCanvasView _sKCanvasView;
        /// <summary>
        /// Both samples are compared by reference against the monitor buffer's own first and last
        /// samples, so a tick on an unchanged buffer returns false without recomputing anything.
        /// </summary>
        public DataSample FirstDataSample;
        public DataSample LastDataSample;
        private double _topMargin; // top margin where horizontal lines are not shown.
        private double _bottomMargin; // bottom margin where horizontal lines are not shown. 


        public SKCanvasView SKCanvasView { get => _sKCanvasView; set => SetProperty(ref _sKCanvasView, value); }
        /// <summary>
        /// Number of horizontal slots the graph is divided into; ScaleX divides by it, and
        /// GetDataPoints replaces it with the window length in samples.
        /// </summary>
        private int _totalDataPoints = 1000;
        private double _pixelWidth = 1000;
        public double PixelWidth { get => _pixelWidth; set => SetProperty(ref _pixelWidth, value); }
        /// <summary>
        /// The starting value of -1 can never equal a real width or height, so the first
        /// GetDataPoints call always takes the full rebuild path. These setters skip SetProperty,
        /// so no change notification is raised.
        /// </summary>
        private double _oldPixelWidth = -1;
        public double OldPixelWidth { get => _oldPixelWidth; set => _oldPixelWidth = value; }
        private double _pixelHeight = 60;
        public double PixelHeight { get => _pixelHeight; set => SetProperty(ref _pixelHeight, value); }
        private double _oldPixelHeight = -1;
        public double OldPixelHeight { get => _oldPixelHeight; set => _oldPixelHeight = value; }
        public double TopMargin { get => _topMargin; set => SetProperty(ref _topMargin, value); }
        public double BottomMargin { get => _bottomMargin; set => SetProperty(ref _bottomMargin, value); }

        private double _minValueY = -1;

        private double _maxValueY = 1;

        /// <summary>
        /// Line thickness in pixels; ScaleY offsets by half of it so a trace at full scale stays
        /// inside the plotting area instead of being clipped at the edge.
        /// </summary>
        private double _strokeWidth = 1;

        public double StrokeWidth { get => _strokeWidth; set => SetProperty(ref _strokeWidth, value); }

        /// <summary>
        /// Vertical gap in pixels between the three stacked channel blocks; it is only used by the
        /// two-argument ScaleY.
        /// </summary>
        private double _spaceBetweenChannels = 5;
        public double SpaceBetweenChannels { get => _spaceBetweenChannels; set => SetProperty(ref _spaceBetweenChannels, value); }


        /// <summary>
        /// All three constructors set the item name and then run Init, so the starting stroke width
        /// and slot count are the same whichever base constructor is used.
        /// </summary>
        public AtomViewModelXF(Atom atom) : base(atom)
        {
            ItemName = "AtomViewModelXF";
            Init();
        }

        public AtomViewModelXF(Atom atom, AtomsGroupViewModel parent, bool lazyLoadChildren = true) : base(atom, parent, lazyLoadChildren)
        {
            ItemName = "AtomViewModelXF";
            Init();
        }

        public AtomViewModelXF(Atom atom, AtomTreeViewItemViewModel parent, bool lazyLoadChildren = false) : base(atom, parent, lazyLoadChildren)
        {
            ItemName = "AtomViewModelXF";
            Init();
        }

        /// <summary>
        /// Sets starting values only; the first GetDataPoints call recomputes the slot count from
        /// the display window and sample rate.
        /// </summary>
        private void Init()
        {
            if (Device.RuntimePlatform == Device.Android) 
            {
                this.StrokeWidth = 2.0;
            }
            // With no monitor attached, 4000 slots are assumed; otherwise the monitor's current
            // buffer capacity is used, so the graph starts with one slot per buffered sample.
            AtomRealTimeMonitor atomRealTimeMonitor = Atom?.AtomSocket?.AtomRealTimeMonitor;
            if (atomRealTimeMonitor == null)
            {
                _totalDataPoints = 4000;
                return;
            }
            _totalDataPoints = atomRealTimeMonitor.MaxSamples;
        }

        /// <summary>
        /// Maps a slot index to a horizontal pixel. For example, a width of 1000 and 4000 slots put
        /// index 3999 at 999.75 and index 0 at 0, so the newest sample sits at the right edge.
        /// </summary>
        double ScaleX(double x)
        {
            return (PixelWidth * x / _totalDataPoints); // pixel = number of pixels to display/ total data sample count
        }

        /// <summary>
        /// Translate the specified value into Y coordinates for putting onto the display.
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        double ScaleY(double y)
        {
            // The usable height excludes both margins and one full stroke width; it is floored at
            // zero so a canvas smaller than its margins draws a flat line rather than an inverted
            // one.
            double plottingAreaHeight = PixelHeight - TopMargin - BottomMargin - StrokeWidth;
            if (plottingAreaHeight < 0) plottingAreaHeight = 0;
            // Values at or beyond plus or minus the half-scale value are pinned to the top or
            // bottom edge, so out-of-range samples cannot leave the plotting area.
            if (y >= HalfScaleValueInMilliVolt)
            {
                return (TopMargin + StrokeWidth / 2);
            }
            else if (y <= -HalfScaleValueInMilliVolt)
            {
                return (TopMargin + StrokeWidth / 2 + plottingAreaHeight); // in boundary area this needs to be the new pixel height not the old one.
            }
            // Linear map with positive values upward. With a height of 60, no margins, a stroke of
            // 2 and a half scale of 0.5, the usable height is 58: y = 0.5 gives 1, y = 0 gives 1 +
            // 58 × 0.5 / 1 = 30, and y = -0.5 gives 59.
            return (TopMargin + StrokeWidth / 2 + plottingAreaHeight * Math.Abs(HalfScaleValueInMilliVolt - y) / (2 * HalfScaleValueInMilliVolt));
        }

        /// <summary>
        /// Same mapping as the one-argument version, but inside one of NumberOfComponents equal
        /// blocks stacked top to bottom; OffsetIndex picks the block, with 0 at the top.
        /// </summary>
        double ScaleY(double y, int OffsetIndex)
        {
            // Each block gets an equal share of the height left after the margins, one stroke per
            // block and the gaps between blocks. For example, a height of 80, no margins, 3
            // components, a stroke of 2 and a gap of 5 give (80 - 6 - 10) / 3 ≈ 21.33. Block 1
            // then starts at 1 + 1 × (21.33 + 2 + 5) ≈ 29.33.
            double plottingBlockHeight = (PixelHeight - TopMargin - NumberOfComponents * StrokeWidth - (NumberOfComponents - 1) * SpaceBetweenChannels - BottomMargin) / NumberOfComponents;
            if (plottingBlockHeight < 0) plottingBlockHeight = 0;
            if (y >= HalfScaleValueInMilliVolt)
            {
                return (TopMargin + StrokeWidth / 2 + OffsetIndex * (plottingBlockHeight + StrokeWidth + SpaceBetweenChannels));
            }
            else if (y <= -HalfScaleValueInMilliVolt)
            {
                return (TopMargin + StrokeWidth / 2 + plottingBlockHeight + OffsetIndex * (plottingBlockHeight + StrokeWidth + SpaceBetweenChannels)); // in boundary area this needs to be the new pixel height not the old one.
            }
            return (TopMargin + StrokeWidth / 2 + OffsetIndex * (plottingBlockHeight + StrokeWidth + SpaceBetweenChannels) + plottingBlockHeight * Math.Abs(HalfScaleValueInMilliVolt - y) / (2 * HalfScaleValueInMilliVolt));
        }

        /// <summary>
        /// Pop the new data out of the data queue, puts into a list of data to display. For matched
        /// data, update the pixel equivalent for y (in the display) only.
        /// </summary>
        /// <returns></returns>
        public bool GetDataPoints()
        {
            // Any exception raised while reading the buffer or filling the lists is swallowed and
            // reported as "nothing to repaint", so a timer tick never throws.
            try
            {
                AtomRealTimeMonitor realTimeMonitor = Atom?.AtomSocket?.AtomRealTimeMonitor;
                if (realTimeMonitor == null) // could happen if sample rate is changed - the whole atom is being replaced there.
                {
                    return false;
                }
                // A window shorter than one second switches live plotting off. The lists are
                // emptied once and true is returned so the canvas repaints blank. Later ticks find
                // the Z list empty and return false.
                if (AmountOfDataToDisplayInSeconds < 1)
                {
                    Atom.PlotRealTimeData = false;
                    if (DataPointsChannelZ.Count > 0)
                    {
                        DataPointsChannelZ.Clear();
                        DataPointsChannelX.Clear();
                        DataPointsChannelY.Clear();
                        DataPointsFirstMinuteSamples.Clear();
                        return true;
                    }
                    return false;
                }
                // The monitor's buffer lock is held for the whole read, so the sample list and its
                // first and last samples cannot change mid-walk.
                lock (realTimeMonitor.DataSamples.LockBuffer)
                {
                    Atom.PlotRealTimeData = true;
                    // Work is done only when the buffer's oldest or newest sample is a different
                    // object from the one seen on the last productive tick.
                    if (FirstDataSample != realTimeMonitor.DataSamples.FirstDataSample || LastDataSample != realTimeMonitor.DataSamples.LastDataSample)
                    {
                        bool Panning = false;
                        NumberOfComponents = realTimeMonitor.RthNumberOfComponents;
                        // Window length in samples: seconds × 1,000,000 / sample period in
                        // microseconds. For example, 5 s at 4000 µs gives 1250 slots. Integer
                        // division drops any remainder.
                        int totalDataPoints = (AmountOfDataToDisplayInSeconds * 1000000) / realTimeMonitor.RthSampleRateInMicroSeconds;
                        // A full rebuild is needed when the slot count changed, the buffer holds
                        // more samples than slots, the Z list is not yet longer than the buffer
                        // (which is true on every tick while the buffer is still filling), the
                        // canvas size changed, or the half-scale changed. The current values are
                        // then saved so the next tick can compare against them.
                        if ((totalDataPoints != _totalDataPoints) || (totalDataPoints < realTimeMonitor.DataSamples.DataSampleList.Count) || (DataPointsChannelZ.Count <= realTimeMonitor.DataSamples.DataSampleList.Count) ||
                            (OldPixelWidth != PixelWidth) || (OldPixelHeight != PixelHeight) || (HalfScaleValueOldInMilliVolt != HalfScaleValueInMilliVolt))
                        {
                            OldPixelWidth = PixelWidth;
                            OldPixelHeight = PixelHeight;
                            HalfScaleValueOldInMilliVolt = HalfScaleValueInMilliVolt;
                            // The monitor's capacity is set to the window length, so its buffer
                            // holds exactly as many samples as there are slots.
                            realTimeMonitor.MaxSamples = totalDataPoints;
                            _totalDataPoints = totalDataPoints;
                            Panning = true;

                            DataPointsChannelZ.Clear(); // clear existing data, since it will be redrawn to adjust to new total number of samples.
                            DataPointsFirstMinuteSamples.Clear();
                            // The X and Y lists are only cleared for three-component data, since
                            // one-component data fills only Z.
                            if (NumberOfComponents == 3)
                            {
                                DataPointsChannelX.Clear();
                                DataPointsChannelY.Clear();
                            }
                        }
                        // Parse all data that does not exists already in the data to be drawn, or reuse existing one if the time matches
                        int dataIndex = _totalDataPoints - 1;
                        _maxValueY = realTimeMonitor.DataSamples.MaxDataSampleInMv.Channel1;
                        _minValueY = realTimeMonitor.DataSamples.MinDataSampleInMv.Channel1;
                        DataSample firstDataSample = null;
                        // The walk goes newest to oldest, and dataIndex counts down from the last
                        // slot, so the newest sample always lands at the right edge.
                        if (NumberOfComponents == 1)
                        {
                            foreach (DataSample dataSample in realTimeMonitor.DataSamples.DataSampleList.AsEnumerable().Reverse())
                            {
                                // The first sample visited, which is the newest, becomes
                                // LastDataSample for the next change check.
                                if (dataIndex == (_totalDataPoints - 1))
                                {
                                    LastDataSample = dataSample;
                                }
                                double x = ScaleX(dataIndex);
                                double y = ScaleY(dataSample.Channel1);
                                // In rebuild mode the lists were just cleared, so each point is
                                // appended. The list therefore ends up ordered newest first, even
                                // though the x values decrease along it.
                                if (Panning) // simply add new points
                                {
                                    this.DataPointsChannelZ.Add(new Point(x, y));
                                    // A sample is marked only when its timestamp has exactly zero
                                    // seconds and zero milliseconds; the marker sits at the
                                    // sample's x and at the top margin.
                                    if ((dataSample.DateTime.Second == 0) && (dataSample.DateTime.Millisecond == 0))
                                    {
                                        Point pt = new Point(x, TopMargin);
                                        DataPointsFirstMinuteSamples.Add(pt);
                                    }
                                    dataIndex--;
                                }
                                else // replace existing points with new data.
                                {
                                    // In replace mode the walk stops once every slot has been
                                    // written, so a buffer holding more samples than slots cannot
                                    // index below zero.
                                    if (dataIndex < 0)
                                    {
                                        break;
                                    }
                                    this.DataPointsChannelZ[dataIndex--] = new Point(x, y);    // replace with new
                                    if ((dataSample.DateTime.Second == 0) && (dataSample.DateTime.Millisecond == 0))
                                    {
                                        Point pt = new Point(x, TopMargin);
                                        DataPointsFirstMinuteSamples.Add(pt);
                                    }
                                }
                                // Overwritten on every pass, so after the loop it holds the oldest
                                // sample visited.
                                firstDataSample = dataSample;
                            }
                        }
                        else
                        {
                            foreach (DataSample dataSample in realTimeMonitor.DataSamples.DataSampleList.AsEnumerable().Reverse())
                            {
                                if (dataIndex == (_totalDataPoints - 1))
                                {
                                    LastDataSample = dataSample;
                                }
                                double x = ScaleX(dataIndex);
                                // Channel 2 is drawn in the top block, channel 1 in the middle and
                                // channel 3 at the bottom; they are stored in the Y, X and Z lists
                                // respectively.
                                double y1 = ScaleY(dataSample.Channel1, 1);
                                double y2 = ScaleY(dataSample.Channel2, 0);
                                double y3 = ScaleY(dataSample.Channel3, 2);

                                if (Panning) // simply add new points
                                {
                                    this.DataPointsChannelX.Add(new Point(x, y1));
                                    this.DataPointsChannelY.Add(new Point(x, y2));
                                    this.DataPointsChannelZ.Add(new Point(x, y3));
                                    if ((dataSample.DateTime.Second == 0) && (dataSample.DateTime.Millisecond == 0))
                                    {
                                        Point pt = new Point(x, TopMargin);
                                        DataPointsFirstMinuteSamples.Add(pt);
                                    }
                                    dataIndex--;
                                }
                                else // replace existing points with new data.
                                {
                                    if (dataIndex < 0)
                                    {
                                        break;
                                    }
                                    this.DataPointsChannelX[dataIndex] = new Point(x, y1);    // replace with new
                                    this.DataPointsChannelY[dataIndex] = new Point(x, y2);
                                    this.DataPointsChannelZ[dataIndex--] = new Point(x, y3);
                                    if ((dataSample.DateTime.Second == 0) && (dataSample.DateTime.Millisecond == 0))
                                    {
                                        Point pt = new Point(x, TopMargin);
                                        DataPointsFirstMinuteSamples.Add(pt);
                                    }
                                }
                                firstDataSample = dataSample;
                            }
                        }
                        // Storing the oldest visited sample completes the pair used by the change
                        // check; true tells the caller to repaint.
                        FirstDataSample = firstDataSample;
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Call on each timer tick to update graph.
        /// </summary>
        public override void UpdateDataPointAndPaint()
        {
            // The canvas is only invalidated when GetDataPoints reports changed points, so idle
            // ticks cause no redraw.
            if (GetDataPoints())
            {
                SKCanvasView?.InvalidateSurface();
            }
        }
    }
}
