/*
 * Throttles a binding: a value passes only if at least UpdateDelay milliseconds have gone by since
 * the last value that passed, and otherwise the target keeps its old value. Values that are held
 * back are not sent later.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Pritarix.DotNetFX.Converters
{
    public class PropertyUpdateDelayConverter : MarkupExtension, IValueConverter
    {
        private int _updateDelay;
        /// <summary>
        /// MinValue makes the first Convert call always pass; the timestamp belongs to the
        /// instance, so all bindings that share it share one throttle.
        /// </summary>
        private DateTime _lastUpdate = DateTime.MinValue;

        public int UpdateDelay
        {
            get { return _updateDelay; }

            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("UpdateDelay", value, "Cannot be less than zero.");

                _updateDelay = value;
            }
        }
    
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var now = DateTime.Now;
            var delta = now - _lastUpdate;

            // With UpdateDelay 500 and a pass at time 0, a call at 300 ms returns DoNothing, while
            // one at 600 ms passes and restarts the window; a delay of 0 lets every value through.
            if (UpdateDelay <= delta.TotalMilliseconds)
            {
                _lastUpdate = now;
                return value;
            }
        
            return Binding.DoNothing;
        }
    
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
