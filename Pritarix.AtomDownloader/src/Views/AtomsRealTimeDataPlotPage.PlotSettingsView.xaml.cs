/*
 * Builds the plot settings panel of the real-time plot page in code: a grid with translated header
 * labels over three steppers, then two full-width rows that each hold a labelled checkbox.
 * CreateStepper gives every stepper the same look, and each caller then sets its own increment,
 * limits, unit or value table and binds its value to a path on the binding context. Font and
 * button sizes come from FindStaticResource, and label text comes from Translate. The grid sits in
 * a horizontally scrolling view inside a StackLayout that gets its own name scope, so the
 * amplitude stepper can be found by name.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
    {
        public AtomsRealTimeDataPlotPage()
        {
            // Resources declared in the page XAML are only in Resources after this call, and
            // FindStaticResource looks there first.
            InitializeComponent();
        }

        private View CreatePlotSettingsView()
        {
            // The grid, scroll view, root and both option rows all use this one color, so the
            // panel shows a single flat background.
            var background = Color.FromRgb(247, 247, 165);

            // Auto-sized rows and columns make each column as wide as its widest child: row 0
            // holds headers, row 1 holds steppers, and rows 2 and 3 hold the option rows.
            var grid = new Grid
            {
                Padding = new Thickness(4),
                BackgroundColor = background,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            grid.Children.Add(CreateHeaderLabel("DataWidth"), 0, 0);

            var dataWidthStepper = CreateStepper("M60 s");
            dataWidthStepper.SetValue(CustomStepper.IncrementProperty, 1d);
            // The upper limit is bound rather than fixed, so it follows
            // MaxAmountOfDataToDisplayInSeconds on the binding context, while the lower limit
            // stays at 0 and each step is 1 second.
            dataWidthStepper.SetBinding(CustomStepper.MaximumProperty, "MaxAmountOfDataToDisplayInSeconds");
            dataWidthStepper.SetValue(CustomStepper.MinimumProperty, 0d);
            dataWidthStepper.SetValue(CustomStepper.UnitProperty, "s");
            dataWidthStepper.SetBinding(CustomStepper.ValueProperty, "AmountOfDataToDisplayInSecondsBinding");
            grid.Children.Add(dataWidthStepper, 0, 1);

            grid.Children.Add(CreateHeaderLabel("AmplitudeScale"), 1, 0);

            var scaleValuesStepper = CreateStepper("M0.008 mV");
            // The same name is registered in the root's name scope below, so both the StyleId and
            // a name lookup reach this stepper.
            scaleValuesStepper.StyleId = "scaleValuesStepper";
            scaleValuesStepper.SetValue(CustomStepper.UnitProperty, "mV");
            // This stepper has no increment or limits. The table lists its allowed values instead,
            // as 1 to 9 in each decade from 0.001 up to 1000, then 2000 and 2500.
            scaleValuesStepper.SetValue(CustomStepper.ValuesTableProperty, "0.001,0.002,0.003,0.004,0.005,0.006,0.007,0.008,0.009,0.01,0.02,0.03,0.04,0.05,0.06,0.07,0.08,0.09,0.1,0.2,0.3,0.4,0.5,0.6,0.7,0.8,0.9,1,2,3,4,5,6,7,8,9,10,20,30,40,50,60,70,80,90,100,200,300,400,500,600,700,800,900,1000,2000,2500");
            scaleValuesStepper.VerticalOptions = LayoutOptions.Center;
            scaleValuesStepper.SetBinding(CustomStepper.ValueProperty, "HalfScaleValueInMilliVoltBinding");
            grid.Children.Add(scaleValuesStepper, 1, 1);

            grid.Children.Add(CreateHeaderLabel("RowsHeight"), 2, 0);

            var rowsHeightStepper = CreateStepper("M500");
            rowsHeightStepper.SetValue(CustomStepper.IncrementProperty, 10d);
            // The row height is fixed to the range 30 to 500 in steps of 10, and the sample string
            // "M500" matches that maximum.
            rowsHeightStepper.SetValue(CustomStepper.MaximumProperty, 500d);
            rowsHeightStepper.SetValue(CustomStepper.MinimumProperty, 30d);
            rowsHeightStepper.SetBinding(CustomStepper.ValueProperty, "GraphHeightBinding");
            grid.Children.Add(rowsHeightStepper, 2, 1);

            var saveLayout = CreateOptionLayout(background);
            saveLayout.Children.Add(CreateOptionLabel("SaveRealTimeData"));
            saveLayout.Children.Add(CreateOptionCheckBox(LayoutOptions.End, "SaveRealTimeDataBinding"));
            // The four-index Add takes left, right, top and bottom with exclusive ends, so this
            // row spans columns 0 to 2 in grid row 2.
            grid.Children.Add(saveLayout, 0, 3, 2, 3);

            var uploadLayout = CreateOptionLayout(background);
            uploadLayout.Children.Add(CreateOptionLabel("UploadRealTimeDataToServer"));
            uploadLayout.Children.Add(CreateOptionCheckBox(LayoutOptions.Center, "UploadRealTimeDataToServerBinding"));

            var internetStatusLabel = new Label
            {
                FontSize = (double)FindStaticResource("ParametersLabelFontSize"),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            // The source is the page itself, so InternetStatus is read from this page and not from
            // the binding context the other controls use.
            internetStatusLabel.SetBinding(Label.TextProperty, new Binding("InternetStatus", source: this));
            uploadLayout.Children.Add(internetStatusLabel);
            grid.Children.Add(uploadLayout, 0, 3, 3, 4);

            // Horizontal scrolling keeps all three columns reachable when the grid is wider than
            // the screen.
            var scrollView = new ScrollView
            {
                BackgroundColor = background,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = ScrollOrientation.Horizontal,
                Content = grid
            };

            var root = new StackLayout
            {
                Padding = new Thickness(0),
                BackgroundColor = background,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(scrollView);

            // A separate name scope on the root limits name lookups inside this view to what is
            // registered here, and the cast reaches RegisterName through the interface.
            var nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);
            ((INameScope)nameScope).RegisterName("scaleValuesStepper", scaleValuesStepper);

            return root;
        }

        /// <summary>
        /// Header labels are bold, centred and have a 5-unit right margin that spaces the columns
        /// apart.
        /// </summary>
        private Label CreateHeaderLabel(string textKey)
        {
            return new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindStaticResource("ParametersLabelFontSize"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate(textKey),
                TextColor = Color.Black
            };
        }

        private Label CreateOptionLabel(string textKey)
        {
            return new Label
            {
                FontSize = (double)FindStaticResource("ParametersLabelFontSize"),
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate(textKey),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
        }

        private static StackLayout CreateOptionLayout(Color background)
        {
            return new StackLayout
            {
                Padding = new Thickness(0),
                BackgroundColor = background,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// The IsChecked binding path is resolved against the inherited binding context. The color
        /// is a dynamic resource, so later changes to SetupCheckBoxBackgroundColor reach the
        /// checkbox.
        /// </summary>
        private static CheckBox CreateOptionCheckBox(LayoutOptions horizontalOptions, string isCheckedPath)
        {
            var checkBox = new CheckBox
            {
                HorizontalOptions = horizontalOptions
            };
            checkBox.SetBinding(CheckBox.IsCheckedProperty, isCheckedPath);
            checkBox.SetDynamicResource(CheckBox.ColorProperty, "SetupCheckBoxBackgroundColor");
            return checkBox;
        }

        /// <summary>
        /// Sets the look shared by all three steppers: a button diameter from resources, fixed
        /// button colors, the platform's small font size, a vertical layout and an update interval
        /// of 150. The caller supplies the sample label string and everything that depends on the
        /// value.
        /// </summary>
        private CustomStepper CreateStepper(string biggestLabelString)
        {
            var stepper = new CustomStepper
            {
                ButtonDiameter = (double)FindStaticResource("StepperButtonDiameter"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            stepper.SetValue(CustomStepper.BiggestLabelStringProperty, biggestLabelString);
            stepper.SetValue(CustomStepper.ButtonBorderColorProperty, Color.FromRgb(132, 132, 130));
            stepper.SetValue(CustomStepper.ButtonColorProperty, Color.FromRgb(51, 125, 88));
            stepper.SetValue(CustomStepper.ButtonTextColorProperty, Color.White);
            stepper.SetValue(CustomStepper.LabelFontSizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(CustomStepper)));
            stepper.SetValue(CustomStepper.OrientationProperty, StackOrientation.Vertical);
            stepper.SetValue(CustomStepper.UpdateIntervalProperty, 150);
            return stepper;
        }

        /// <summary>
        /// The page's own dictionary is checked first and the application dictionary second.
        /// Callers cast the result to double, so the key must hold a double or an OnPlatform of
        /// double.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value is OnPlatform<double> onPlatform ? (double)onPlatform : value; // as a XAML StaticResource, an OnPlatform gives its value
            // The application dictionary indexer throws when the key is missing there as well.
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // The translate markup extension is used directly with no service provider, and its
            // result is cast to string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
