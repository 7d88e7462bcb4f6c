/*
 * The charts of a tree node in the WPF program (formerly the obsolete
 * AtomTreeViewItemViewModelWPF): pie series of the files and bytes downloaded or not, and gauges
 * of the real-time and average network speed, refreshed from the owning node on each tick of its
 * update timer.
 */
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Models.Diagnostics;
using Pritarix.Standard.MVVM;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using System;
using System.Linq;
using System.Windows.Media;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AtomChartsViewModelWPF : ObservableObject
    {
        /// <summary>
        /// The PieSeries used for the TotalFilesDownloaded value
        /// Note that PieSeries derives from Series that has a
        /// LabelPoint property of type Func&lt;ChartPoint, string&gt;
        /// that we can bind to. We can therefore bind to the LabelPoint
        /// of the Series to format the label in the pie.
        /// </summary>
        PieSeries _totalFilesDownloadedSerie;
        /// <summary>
        /// The PieSeries used for the TotalFilesNotDownloaded value
        /// </summary>
        PieSeries _totalFilesNotDownloadedSerie;

        /// <summary>
        /// The PieSeries used for the TotalBytesDownloaded value
        /// Note that PieSeries derives from Series that has a
        /// LabelPoint property of type Func&lt;ChartPoint, string&gt;
        /// that we can bind to. We can therefore bind to the LabelPoint
        /// of the Series to format the label in the pie.
        /// </summary>
        PieSeries _totalBytesDownloadedSerie;
        /// <summary>
        /// The PieSeries used for the TotalBytesNotDownloaded value
        /// </summary>
        PieSeries _totalBytesNotDownloadedSerie;

        public PieSeries TotalFilesDownloadedSerie
        {
            get { return _totalFilesDownloadedSerie; }
            set { _totalFilesDownloadedSerie = value; }
        }

        public PieSeries TotalFilesNotDownloadedSerie
        {
            get { return _totalFilesNotDownloadedSerie; }
            set { _totalFilesNotDownloadedSerie = value; }
        }

        public PieSeries TotalBytesDownloadedSerie
        {
            get { return _totalBytesDownloadedSerie; }
            set { _totalBytesDownloadedSerie = value; }
        }

        public PieSeries TotalBytesNotDownloadedSerie
        {
            get { return _totalBytesNotDownloadedSerie; }
            set { _totalBytesNotDownloadedSerie = value; }
        }


        private int _networkSpeedGaugeHeight = 80;
        public int NetworkSpeedGaugeHeight
        {
            get { return _networkSpeedGaugeHeight; }
            set { SetProperty(ref _networkSpeedGaugeHeight, value); }
        }

        private int _networkSpeedGaugeWidth = 80;
        public int NetworkSpeedGaugeWidth
        {
            get { return _networkSpeedGaugeWidth; }
            set { SetProperty(ref _networkSpeedGaugeWidth, value); }
        }

        private int _pieChartWidth = 80;
        public int PieChartWidth
        {
            get { return _pieChartWidth; }
            set { SetProperty(ref _pieChartWidth, value); }
        }

        private int _pieChartHeight = 80;
        public int PieChartHeight
        {
            get { return _pieChartHeight; }
            set { SetProperty(ref _pieChartHeight, value); }
        }




        AngularGaugeBindings _realTimeSpeedAngularGaugeBindings;
        public AngularGaugeBindings RealTimeSpeedAngularGaugeBindings
        {
            get
            {
                if (_realTimeSpeedAngularGaugeBindings == null)
                {
                    _realTimeSpeedAngularGaugeBindings = new AngularGaugeBindings();
                }
                return _realTimeSpeedAngularGaugeBindings;
            }
            set { _realTimeSpeedAngularGaugeBindings = value; }
        }


        AngularGaugeBindings _averageSpeedAngularGaugeBindings;
        public AngularGaugeBindings AverageSpeedAngularGaugeBindings
        {
            get
            {
                if (_averageSpeedAngularGaugeBindings == null)
                {
                    _averageSpeedAngularGaugeBindings = new AngularGaugeBindings();
                }
                return _averageSpeedAngularGaugeBindings;
            }
            set { _averageSpeedAngularGaugeBindings = value; }
        }

        private readonly AtomTreeViewItemViewModel _owner;

        public AtomChartsViewModelWPF(AtomTreeViewItemViewModel owner)
        {
            _owner = owner;
            CreateTotalFilesSeries();
            CreateTotalFilesSizeSeries();
        }

        bool firstTime = true;

        public SeriesCollection FileSeriesCollection { get; set; }
        public SeriesCollection FileSizeSeriesCollection { get; set; }


        // LiveChart: Create the Series Collections for Total Files
        // And also prepares the bindings for the LabelPointers
        public void CreateTotalFilesSeries()
        {
            Func<LiveCharts.ChartPoint, string> labelPoint = delegate (LiveCharts.ChartPoint chartPoint) { return $"{chartPoint.Participation:P0}"; };

            PieSeries totalFilesDownloadedSerie = CreateTotalFilesDownloadedSerie(labelPoint);
            PieSeries totalFilesNotDownloadedSerie = CreateTotalFilesNotDownloadedSerie(labelPoint);

            SeriesCollection fileSerieCollections = new SeriesCollection
            {
                totalFilesDownloadedSerie,
                totalFilesNotDownloadedSerie
            };

            this.FileSeriesCollection = fileSerieCollections;
            this._totalFilesDownloadedSerie = totalFilesDownloadedSerie;
            this._totalFilesNotDownloadedSerie = totalFilesNotDownloadedSerie;
        }

        public PieSeries CreateTotalFilesDownloadedSerie(System.Func<LiveCharts.ChartPoint, string> labelPoint)
        {
            PieSeries pieSeries = new PieSeries
            {
                Title = "Downloaded",
                Values = new ChartValues<ObservableValue> { new ObservableValue(0) },
                DataLabels = true,
                Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen),
                Foreground = new System.Windows.Media.SolidColorBrush(Colors.Black),                
                FontSize = 12
                
            };

            if (labelPoint == null)
                pieSeries.LabelPoint = chartPoint => $"{chartPoint.Participation:P0}"; 
            else
                pieSeries.LabelPoint = labelPoint;

            return pieSeries;
        }
                
        public PieSeries CreateTotalFilesNotDownloadedSerie(Func<ChartPoint, string> labelPoint)
        {
            PieSeries pieSeries = new PieSeries
            {
                Title = "Not Downloaded",
                Values = new ChartValues<ObservableValue> { new ObservableValue(0) },
                DataLabels = true,
                Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray),
                Foreground = new System.Windows.Media.SolidColorBrush(Colors.Black),
                FontSize = 12
            };

            if (labelPoint == null)
                pieSeries.LabelPoint = chartPoint => $"{chartPoint.Participation:P0}";
            else
                pieSeries.LabelPoint = labelPoint;

            return pieSeries;

        }

        public void CreateTotalFilesSizeSeries()
        {
            Func<ChartPoint, string> labelPoint = delegate (ChartPoint chartPoint)
            {
                return $"{chartPoint.Participation:P0}";
            };

            PieSeries totalBytesDownloadedSerie = CreateTotalBytesDownloadedSerie(labelPoint);
            PieSeries totalBytesNotDownloadedSerie = CreateTotalBytesNotDownloadedSerie(labelPoint);


            SeriesCollection byteSerieCollection = new SeriesCollection
            {
                totalBytesDownloadedSerie,
                totalBytesNotDownloadedSerie
            };

            this.FileSizeSeriesCollection = byteSerieCollection;
            TotalBytesDownloadedSerie = totalBytesDownloadedSerie;
            TotalBytesNotDownloadedSerie = totalBytesNotDownloadedSerie;
        }

        public PieSeries CreateTotalBytesDownloadedSerie(System.Func<LiveCharts.ChartPoint, string> labelPoint)
        {
            PieSeries pieSeries = new PieSeries
            {
                Title = "Downloaded",
                Values = new ChartValues<ObservableValue> { new ObservableValue(0) },
                DataLabels = true,
                Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen),
                Foreground = new System.Windows.Media.SolidColorBrush(Colors.Black),
                FontSize = 12

            };

            if (labelPoint == null)
                pieSeries.LabelPoint = chartPoint => $"{chartPoint.Participation:P0}";
            else
                pieSeries.LabelPoint = labelPoint;

            return pieSeries;
        }

        public PieSeries CreateTotalBytesNotDownloadedSerie(Func<ChartPoint, string> labelPoint)
        {
            PieSeries pieSeries = new PieSeries
            {
                Title = "Not Downloaded",
                Values = new ChartValues<ObservableValue> { new ObservableValue(0) },
                DataLabels = true,
                Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray),
                Foreground = new System.Windows.Media.SolidColorBrush(Colors.Black),
                FontSize = 12
            };

            if (labelPoint == null)
                pieSeries.LabelPoint = chartPoint => $"{chartPoint.Participation:P0}";
            else
                pieSeries.LabelPoint = labelPoint;

            return pieSeries;
        }


        #region Methods
        public void OnUpdateTimerChildren()
        {
            try
            {
                // updates the charts values
                if (TotalFilesDownloadedSerie != null && TotalFilesDownloadedSerie.Values != null)
                {
                    var valuesA = TotalFilesDownloadedSerie?.Values?.Cast<ObservableValue>();
                    foreach (var item in valuesA)
                    {
                        if (item != null)
                            item.Value = (double)_owner.TotalFilesDownloaded;
                    }
                }

                if (TotalFilesNotDownloadedSerie != null && TotalFilesNotDownloadedSerie.Values != null)
                {
                    var valuesB = TotalFilesNotDownloadedSerie?.Values?.Cast<ObservableValue>();
                    foreach (var item in valuesB)
                    {
                        if (item != null)
                            item.Value = (double)_owner.TotalFilesNotDownloaded;
                    }
                }

                if (TotalBytesDownloadedSerie != null && TotalBytesDownloadedSerie.Values != null)
                {
                    var valuesC = TotalBytesDownloadedSerie?.Values?.Cast<ObservableValue>();
                    foreach (var item in valuesC)
                    {
                        if (item != null)
                            item.Value = (double)_owner.TotalBytesDownloaded;
                    }
                }

                if (TotalBytesNotDownloadedSerie != null && TotalBytesNotDownloadedSerie.Values != null)
                {
                    var valuesD = TotalBytesNotDownloadedSerie?.Values?.Cast<ObservableValue>();
                    foreach (var item in valuesD)
                    {
                        if (item != null)
                            item.Value = (double)_owner.TotalBytesNotDownloaded;
                    }
                }

                if (firstTime)
                {
                    firstTime = false;
                    double gaugeSize = 150;
                    RealTimeSpeedAngularGaugeBindings.FromValue = 0;
                    RealTimeSpeedAngularGaugeBindings.LabelsStep = Math.Round(gaugeSize / 5);
                    RealTimeSpeedAngularGaugeBindings.TicksStep = Math.Round(gaugeSize / 10);
                    RealTimeSpeedAngularGaugeBindings.ToValue = gaugeSize;

                    AverageSpeedAngularGaugeBindings.FromValue = 0;
                    AverageSpeedAngularGaugeBindings.LabelsStep = Math.Round(gaugeSize / 5);
                    AverageSpeedAngularGaugeBindings.TicksStep = Math.Round(gaugeSize / 10);
                    AverageSpeedAngularGaugeBindings.ToValue = gaugeSize;
                }

                RealTimeSpeedAngularGaugeBindings.Value = Math.Min(150, UnitFormat.ConvertBytesToUnit(_owner.RealTimeNetworkSpeedInBytesPerSecond, ByteUnit.MBytes));
                AverageSpeedAngularGaugeBindings.Value = Math.Min(150, UnitFormat.ConvertBytesToUnit(_owner.AverageNetworkSpeedInBytesPerSecond, ByteUnit.MBytes));
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace, LogMessageType.Error);
            }

        }


        #endregion
    }
}
