/*
 * Implements a stepper control: two buttons change a numeric Value, and a label shows it with an
 * optional unit. Without a table, each press moves Value by Increment and clamps it to Maximum or
 * Minimum. When ValuesTable parses into Values, each press instead moves one entry along that
 * array from the entry nearest the current Value. The OnPropertyChanged override is the hub: it
 * refreshes the label text, keeps Minimum no greater than Maximum with Value inside them, swaps
 * button roles on Orientation, parses the table, fits the button to its glyph and resizes the
 * label.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.XF.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomStepper : ContentView
    {
        public static readonly Color DefaultButtonColor = Color.Black;
        public static readonly Color DefaultButtonTextColor = Color.White;
        public static readonly Color DefaultButtonBorderColor = Color.Transparent;
        public static readonly double DefaultButtonDiameter = 30;
        public static readonly double DefaultButtonCornerRadius = 15;
        public static readonly double DefaultLabelWidth = 70;
        public static readonly double DefaultLabelHeight = 30;
        public static readonly double DefaultLabelFontSize = 15;
        public static readonly Color DefaultLabelColor = Color.Black;

        /// <summary>
        /// Any change re-measures the label, so the reserved width and height follow the font.
        /// </summary>
        public static readonly BindableProperty LabelFontSizeProperty =
            BindableProperty.Create("LabelFontSize", typeof(double), typeof(CustomStepper), DefaultLabelFontSize, BindingMode.TwoWay,
                propertyChanged: (BindableObject bindingObject, object oldValue, object newValue) => { ((CustomStepper)bindingObject).UpdateLabelSize(); });

        public static readonly BindableProperty LabelWidthProperty =
            BindableProperty.Create("LabelWidth", typeof(double), typeof(CustomStepper), DefaultLabelWidth);

        /// <summary>
        /// UpdateLabelSize measures this string to size the value label, so it should be at least
        /// as wide as the widest text the label will show.
        /// </summary>
        public static readonly BindableProperty BiggestLabelStringProperty =
            BindableProperty.Create("BiggestLabelString", typeof(string), typeof(CustomStepper), "0123456789");

        public static readonly BindableProperty LabelHeightProperty =
            BindableProperty.Create("LabelHeight", typeof(double), typeof(CustomStepper), DefaultLabelHeight);
        public static readonly BindableProperty LabelColorProperty =
            BindableProperty.Create("LabelColor", typeof(Color), typeof(CustomStepper), DefaultLabelColor);

        public static readonly BindableProperty ButtonDiameterProperty =
            BindableProperty.Create("ButtonDiameter", typeof(double), typeof(CustomStepper), DefaultButtonDiameter);

        public static readonly BindableProperty ButtonCornerRadiusProperty =
            BindableProperty.Create("ButtonCornerRadius", typeof(double), typeof(CustomStepper), DefaultButtonCornerRadius);

        /// <summary>
        /// Two-way by default, so a button press writes the new value back to a bound source.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(double), typeof(CustomStepper), 1.0, BindingMode.TwoWay);

        public static readonly BindableProperty UnitProperty =
            BindableProperty.Create("Unit", typeof(string), typeof(CustomStepper), null);

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create("Maximum", typeof(double), typeof(CustomStepper), 100.0);

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create("Minimum", typeof(double), typeof(CustomStepper), 0.0);

        public static readonly BindableProperty IncrementProperty =
            BindableProperty.Create("Increment", typeof(double), typeof(CustomStepper), 1.0);

        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create("ButtonColor", typeof(Color), typeof(CustomStepper), DefaultButtonColor, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonTextColorProperty =
            BindableProperty.Create("ButtonTextColor", typeof(Color), typeof(CustomStepper), DefaultButtonTextColor, BindingMode.TwoWay);

        public static readonly BindableProperty ButtonBorderColorProperty =
            BindableProperty.Create("ButtonBorderColor", typeof(Color), typeof(CustomStepper), DefaultButtonBorderColor, BindingMode.TwoWay);

        public static readonly BindableProperty UpdateIntervalProperty =
            BindableProperty.Create("UpdateInterval", typeof(int), typeof(CustomStepper), 150, BindingMode.TwoWay);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create("Orientation", typeof(StackOrientation), typeof(CustomStepper), StackOrientation.Horizontal);

        /// <summary>
        /// Registered under the name "ValuesTableProperty"; the ValuesTable branch in
        /// OnPropertyChanged compares against this registered name.
        /// </summary>
        public static readonly BindableProperty ValuesTableProperty =
            BindableProperty.Create("ValuesTableProperty", typeof(string), typeof(CustomStepper), null, BindingMode.TwoWay);

        public string BiggestLabelString
        {
            get => (string)GetValue(BiggestLabelStringProperty);
            set => SetValue(BiggestLabelStringProperty, value);
        }

        public double LabelWidth
        {
            get => (double)GetValue(LabelWidthProperty);
            set => SetValue(LabelWidthProperty, value);
        }

        public double LabelHeight
        {
            get => (double)GetValue(LabelHeightProperty);
            set => SetValue(LabelHeightProperty, value);
        }

        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }

        /// <summary>
        /// The converter lets XAML give named font sizes as well as numbers.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize
        {
            get => (double)GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }

        public double ButtonCornerRadius
        {
            get => (double)GetValue(ButtonCornerRadiusProperty);
            set => SetValue(ButtonCornerRadiusProperty, value);
        }

        public double ButtonDiameter
        {
            get => (double)GetValue(ButtonDiameterProperty);
            set => SetValue(ButtonDiameterProperty, value);
        }

        public string ValuesTable
        {
            get => (string)GetValue(ValuesTableProperty);
            set => SetValue(ValuesTableProperty, value);
        }

        /// <summary>
        /// Parsed form of ValuesTable, in the table's own order; null or empty means plain
        /// Increment stepping.
        /// </summary>
        public double[] Values { get; set; } = null;

        public string Unit
        {
            get => (string)GetValue(UnitProperty);
            set => SetValue(UnitProperty, value);
        }

        public int UpdateInterval
        {
            get => (int)GetValue(UpdateIntervalProperty);
            set => SetValue(UpdateIntervalProperty, value);
        }

        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Increment
        {
            get => (double)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }

        public Color ButtonTextColor
        {
            get => (Color)GetValue(ButtonTextColorProperty);
            set => SetValue(ButtonTextColorProperty, value);
        }

        public Color ButtonBorderColor
        {
            get => (Color)GetValue(ButtonBorderColorProperty);
            set => SetValue(ButtonBorderColorProperty, value);
        }

        /// <summary>
        /// Plain CLR properties, read only when Orientation changes, so changing them later does
        /// not relabel the buttons.
        /// </summary>
        public string IncrementButtonText { get; set; } = "+";
        public string DecrementButtonText { get; set; } = "-";

        public CustomStepper()
        {
            InitializeComponent();
        }

        private void IncrementValue()
        {
            // With no table, step by Increment and clamp only to Maximum, e.g. Value 99.5,
            // Increment 1, Maximum 100 gives 100.
            if (Values is null || Values.Count() <= 0)
            {
                var tempValue = Value;
                tempValue += Increment;
                Value = Math.Min(Maximum, tempValue);
                return;
            }

            var currentValue = Value;
            // OrderBy is stable, so on a tie the earlier entry wins: with Values {1, 2, 5} and
            // Value 3.5, distances 2.5, 1.5, 1.5 pick 2, and the step then gives 5.
            var closestValue = Values.OrderBy(a => Math.Abs(currentValue - a)).First();
            var currentValueIndex = Array.IndexOf(Values, closestValue);
            // Stops at the last entry instead of wrapping; table stepping ignores Minimum, Maximum
            // and Increment. With {1, 2, 5, 10} and Value 4, the nearest is 5 at index 2, so Value
            // becomes 10.
            currentValueIndex = Math.Min(currentValueIndex + 1, Values.Count() - 1);
            Value = Values[currentValueIndex];
        }

        private void DecrementValue()
        {
            if (Values is null || Values.Count() <= 0)
            {
                var tempValue = Value;
                tempValue -= Increment;
                // Clamps only to Minimum, e.g. Value 0.5, Increment 1, Minimum 0 gives 0.
                Value = Math.Max(Minimum, tempValue);
                return;
            }

            var currentValue = Value;
            var closestValue = Values.OrderBy(a => Math.Abs(currentValue - a)).First();
            var currentValueIndex = Array.IndexOf(Values, closestValue);
            // Stops at index 0; with {1, 2, 5, 10} and Value 4, the nearest 5 at index 2 steps
            // back to 2.
            currentValueIndex = Math.Max(currentValueIndex - 1, 0);
            Value = Values[currentValueIndex];
        }

        private void OnPlusButtonClicked(object sender, EventArgs e)
        {
            // In vertical layout the plus button takes the decrement role; this matches the text
            // swap in the Orientation branch of OnPropertyChanged.
            if (Orientation == StackOrientation.Horizontal)
            {
                IncrementValue();
            }
            else
            {
                DecrementValue();
            }
        }

        private void OnMinusButtonClicked(object sender, EventArgs e)
        {
            if (Orientation == StackOrientation.Horizontal)
            {
                DecrementValue();
            }
            else
            {
                IncrementValue();
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Run the base notification first so bindings and listeners still see every change
            // before the steps below.
            base.OnPropertyChanged(propertyName);

            if (propertyName == ValueProperty.PropertyName)
            {
                // double.ToString() without arguments formats with the current culture, so the
                // label may show a comma decimal even though the table is parsed invariantly.
                if (!string.IsNullOrEmpty(Unit))
                {
                    stepperCurrentValueLabel.Text = Value.ToString() + " " + Unit.ToString();
                    return;
                }

                stepperCurrentValueLabel.Text = Value.ToString();
                return;
            }

            // A Unit change rebuilds the same text as a Value change.
            if (propertyName == UnitProperty.PropertyName)
            {
                if (!string.IsNullOrEmpty(Unit))
                {
                    stepperCurrentValueLabel.Text = Value.ToString() + " " + Unit.ToString();
                    return;
                }

                stepperCurrentValueLabel.Text = Value.ToString();
                return;
            }

            if (propertyName == MaximumProperty.PropertyName)
            {
                // Setting Minimum here re-enters this method through the Minimum branch. E.g.
                // Minimum 10, Maximum 100, Value 50, then Maximum set to 5: Minimum becomes 5, the
                // nested pass leaves Value 50 (not below 5), and this pass then clamps Value to 5.
                if (Maximum < Minimum)
                {
                    Minimum = Maximum;
                }

                if (Value > Maximum)
                {
                    Value = Maximum;
                    return;
                }
            }
            else if (propertyName == MinimumProperty.PropertyName)
            {
                // Mirror of the Maximum branch, so Minimum never ends above Maximum.
                if (Minimum > Maximum)
                {
                    Maximum = Minimum;
                }

                if (Value < Minimum)
                {
                    Value = Minimum;
                    return;
                }
            }
            else if (propertyName == OrientationProperty.PropertyName)
            {
                // Only the button texts swap here; the click handlers swap the actions by checking
                // Orientation on each press.
                if (Orientation == StackOrientation.Vertical)
                {
                    minusButton.Text = IncrementButtonText;
                    plusButton.Text = DecrementButtonText;
                }
                else
                {
                    minusButton.Text = DecrementButtonText;
                    plusButton.Text = IncrementButtonText;
                }
            }
            else if (propertyName == ValuesTableProperty.PropertyName)
            {
                try
                {
                    // The table is comma-separated and parsed with the invariant culture, so
                    // decimals use a dot, e.g. "0.5,1,2.5".
                    var _values = ValuesTable.Split(new char[] { ',' });
                    Values = Array.ConvertAll(_values, new Converter<string, double>(i => Convert.ToDouble(i, CultureInfo.InvariantCulture)));
                    UpdateLabelSize();
                }
                catch (Exception)
                {
                    // A null table makes Split throw, and so does any entry that fails to parse;
                    // both reset Values to null, which falls back to Increment stepping.
                    Values = null;
                    UpdateLabelSize();
                }
            }
            else if (propertyName == ButtonDiameterProperty.PropertyName)
            {
                // Grows the diameter to at least the larger side of the measured "+" glyph, so the
                // button can be enlarged by this step but never set smaller than its text.
                var textBoundary = TextSize.CalculateTextSize("+", plusButton.Font);
                var textWidth = textBoundary.Width;
                var textHeight = textBoundary.Height;
                var width = Math.Max(textWidth, textHeight);
                // Setting ButtonDiameter re-enters this branch; the second pass computes the same
                // value, so the recursion settles.
                ButtonDiameter = Math.Max(ButtonDiameter, width);
                // Half the diameter gives a circular button, e.g. diameter 24 gives radius 12;
                // this replaces any radius set earlier.
                ButtonCornerRadius = ButtonDiameter / 2;
            }
            else if (propertyName == BiggestLabelStringProperty.PropertyName)
            {
                UpdateLabelSize();
            }
        }

        /// <summary>
        /// Reserves label space for BiggestLabelString at the label's current font size; the
        /// changes to LabelFontSize, ValuesTable and BiggestLabelString all call it.
        /// </summary>
        private void UpdateLabelSize()
        {
            var textBoundary = TextSize.CalculateTextSize(BiggestLabelString, stepperCurrentValueLabel.FontSize);
            LabelWidth = textBoundary.Width;
            LabelHeight = textBoundary.Height;
        }
    }
}
