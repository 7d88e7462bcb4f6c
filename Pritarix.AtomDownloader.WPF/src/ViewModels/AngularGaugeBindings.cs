/*
 * The bindable values of a network speed gauge: its scale (FromValue..ToValue, label and tick
 * steps) and the value shown.
 */
using Pritarix.Standard.MVVM;

namespace Pritarix.AtomDownloader.WPF.ViewModels
{
    public class AngularGaugeBindings : ObservableObject
    {
        private double _fromValue;
        private double _toValue;
        private double _labelsStep;
        private double _ticksStep;
        private double _value;

        public double FromValue
        {
            get { return _fromValue; }
            set { SetProperty(ref _fromValue, value); }
        }

        public double ToValue
        {
            get { return _toValue; }
            set { SetProperty(ref _toValue, value); }
        }

        public double LabelsStep
        {
            get { return _labelsStep; }
            set { SetProperty(ref _labelsStep, value); }
        }

        public double TicksStep
        {
            get { return _ticksStep; }
            set { SetProperty(ref _ticksStep, value); }
        }

        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }
    }
}
