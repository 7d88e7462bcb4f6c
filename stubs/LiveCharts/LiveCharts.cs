/*
 * Stand-in for the LiveCharts and LiveCharts.Wpf chart libraries, which no package registry here
 * serves. It holds only the members 001 calls: a pie series with its title, values, label
 * formatter and colours, the series collection, observable chart values and the chart point
 * handed to a label formatter. It keeps the data a chart would show; it draws nothing.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts
{
    public interface IChartValues : IList
    {
    }

    public class ChartValues<T> : ObservableCollection<T>, IChartValues
    {
    }

    public class ChartPoint
    {
        /// <summary>Share of this point in the sum of the values of its chart (0..1).</summary>
        public double Participation { get; set; }
    }

    public class SeriesCollection : ObservableCollection<Wpf.Series>
    {
    }
}

namespace LiveCharts.Defaults
{
    public class ObservableValue : INotifyPropertyChanged
    {
        private double _value;

        public ObservableValue(double value)
        {
            _value = value;
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

namespace LiveCharts.Wpf
{
    public class Series : Control
    {
        public string Title { get; set; }

        public IChartValues Values { get; set; }

        public bool DataLabels { get; set; }

        public Brush Fill { get; set; }

        public Func<ChartPoint, string> LabelPoint { get; set; }
    }

    public class PieSeries : Series
    {
    }
}
