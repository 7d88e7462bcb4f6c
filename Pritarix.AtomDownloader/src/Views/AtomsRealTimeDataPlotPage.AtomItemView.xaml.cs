using Pritarix.AtomDownloader.Internal;
using Pritarix.XF.UI.Controls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsRealTimeDataPlotPage : AtomContentPageExtended
    {
#if false // another design (AtomsManager, TimerHelper, dataCanvas); the constructor is in .PlotSettingsView, OnAppearing and OnDisappearing in .EventHandlers
        private bool handlersAttached;

        public AtomsRealTimeDataPlotPage()
        {
            InitializeComponent();
        }

        public AtomsRealTimeDataPlotPage(AtomsManager atomsManager) : this()
        {
            this.BindingContext = this.atomsManager = atomsManager;

            this.Appearing += async (s, e) =>
            {
                scaleValuesStepper.SetBinding(CustomStepper.ValueProperty, new Binding(nameof(atomsManager.HalfScaleValueInMilliVolt)));
                await atomsManager.OnAppearing();

                await UpdateConnectionIndicator();

                if (!handlersAttached)
                {
                    handlersAttached = true;

                    atomsManager.ConnectionChanged += async (s, isConnected) => await UpdateConnectionIndicator();

                    atomsManager.DataCaptured += async (s, e) => await atomsManager.OnDataCaptured(s, e);
                }

                dataCanvas.EnableTouchEvents = !Helper.AutomationTestsEnabled;
                dataCanvas.HasRenderLoop = true;

                await atomsManager.StoreLogsStatus();

            };

            this.Disappearing += async (s, e) => await atomsManager.OnDisappearing();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Action action = new Action(() => dataCanvas.InvalidateSurface());

            TimerHelper.StartTimer(TimerHelper.XF613_DRAWING_TIMER_NAME, 100, action);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            TimerHelper.StopTimerIfExist(TimerHelper.XF613_DRAWING_TIMER_NAME);
        }
#endif

        private View CreateAtomItemView()
        {
            var frameResources = new ResourceDictionary();

            frameResources.Add("imageAspect", Aspect.AspectFit);

            var busyStyle = new Style(typeof(VisualElement));
            busyStyle.Triggers.Add(new DataTrigger(typeof(VisualElement))
            {
                Binding = new Binding("BindingContext.IsBusy", source: this),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            busyStyle.Triggers.Add(new MultiTrigger(typeof(VisualElement))
            {
                Conditions = { new BindingCondition { Binding = new Binding("BindingContext.IsBusy", source: this), Value = true } },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            busyStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            frameResources.Add("busyStyle", busyStyle);

            var notBusyStyle = new Style(typeof(VisualElement));
            notBusyStyle.Triggers.Add(new DataTrigger(typeof(VisualElement))
            {
                Binding = new Binding("BindingContext.IsBusy", source: this),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });
            notBusyStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            frameResources.Add("notBusyStyle", notBusyStyle);

            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var notBusyLabelStatusStyle = new Style(typeof(Label)) { BasedOn = notBusyStyle };
            notBusyLabelStatusStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = smallFontSize });
            notBusyLabelStatusStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("ListViewCellStandardTextColor") });
            frameResources.Add("notBusyLabelStatusStyle", notBusyLabelStatusStyle);

            var busyLabelStyle = new Style(typeof(Label)) { BasedOn = busyStyle };
            busyLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("ListViewCellStandardTextColor") });
            busyLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = smallFontSize });
            frameResources.Add("busyLabelStyle", busyLabelStyle);

            var notBusyLabelStyle = new Style(typeof(Label)) { BasedOn = notBusyStyle };
            notBusyLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("ListViewCellStandardTextColor") });
            notBusyLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = smallFontSize });
            frameResources.Add("notBusyLabelStyle", notBusyLabelStyle);

            var stepper = new CustomStepper
            {
                StyleId = "scaleValuesStepper",
                Margin = new Thickness(5, 0, 0, 0),
                ButtonDiameter = (double)GetStaticResource("StepperButtonDiameter"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(stepper, 0);
            stepper.SetValue(CustomStepper.BiggestLabelStringProperty, "M0.004 mV");
            stepper.SetValue(CustomStepper.ButtonBorderColorProperty, Color.FromRgb(132, 132, 130));
            stepper.SetValue(CustomStepper.ButtonColorProperty, Color.FromRgb(51, 125, 88));
            stepper.SetValue(CustomStepper.ButtonTextColorProperty, Color.White);
            stepper.SetValue(CustomStepper.LabelFontSizeProperty, Device.GetNamedSize(NamedSize.Small, stepper));
            stepper.SetValue(CustomStepper.OrientationProperty, StackOrientation.Horizontal);
            stepper.SetValue(CustomStepper.UnitProperty, "mV");
            stepper.SetValue(CustomStepper.UpdateIntervalProperty, 100);
            stepper.SetValue(CustomStepper.ValuesTableProperty, "0.001,0.002,0.003,0.004,0.005,0.006,0.007,0.008,0.009,0.01,0.02,0.03,0.04,0.05,0.06,0.07,0.08,0.09,0.1,0.2,0.3,0.4,0.5,0.6,0.7,0.8,0.9,1,2,3,4,5,6,7,8,9,10,20,30,40,50,60,70,80,90,100,200,300,400,500,600,700,800,900,1000,2000,2500");
            stepper.SetBinding(CustomStepper.ValueProperty, new Binding("HalfScaleValueInMilliVolt"));

            var swipeGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            swipeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            swipeGrid.Children.Add(stepper);

            var swipeItems = new SwipeItems { SwipeBehaviorOnInvoked = SwipeBehaviorOnInvoked.RemainOpen };
            swipeItems.Add(new SwipeItemView { Content = swipeGrid });

            var serialNumberLabel = new Label
            {
                Margin = new Thickness(3),
                Padding = new Thickness(1),
                BackgroundColor = (Color)GetStaticResource("AtomStandardBackgroundColor"),
                FontAttributes = FontAttributes.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("SerialNumberLabelStyle"),
                TextColor = (Color)GetStaticResource("AtomStandardTextColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            serialNumberLabel.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
            serialNumberLabel.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions = { new BindingCondition { Binding = new Binding("IsConnected"), Value = false } },
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("AtomConnectionPendingBackgroundColor") },
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("AtomConnectionPendingTextColor") }
                }
            });

            var serialNumberFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = (Color)GetStaticResource("AtomStandardBorderColor"),
                BorderColor = (Color)GetStaticResource("AtomStandardBorderColor"),
                CornerRadius = 5,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.Center,
                Rotation = -90,
                VerticalOptions = LayoutOptions.Center,
                Content = serialNumberLabel
            };
            Grid.SetRow(serialNumberFrame, 0);
            Grid.SetRowSpan(serialNumberFrame, 3);
            Grid.SetColumn(serialNumberFrame, 0);
            serialNumberFrame.SetBinding(View.MarginProperty, new Binding("SerialNumberMargin", source: this));
            serialNumberFrame.Triggers.Add(new MultiTrigger(typeof(Frame))
            {
                Conditions = { new BindingCondition { Binding = new Binding("IsConnected"), Value = false } },
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("AtomConnectionPendingBorderColor") },
                    new Setter { Property = Frame.BorderColorProperty, Value = GetStaticResource("AtomConnectionPendingBorderColor") }
                }
            });

            var canvasView = new SKCanvasView
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(canvasView, 0);
            Grid.SetRowSpan(canvasView, 3);
            Grid.SetColumn(canvasView, 1);
            canvasView.PaintSurface += OnCanvasViewPaintSurface;

            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)GetStaticResource("ListViewCellStandardBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.Children.Add(serialNumberFrame);
            contentGrid.Children.Add(canvasView);

            var plotFrame = new Frame
            {
                Resources = frameResources,
                Padding = new Thickness(5),
                BackgroundColor = (Color)GetStaticResource("ListViewCellStandardBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                OutlineColor = (Color)GetStaticResource("ListViewCellStandardBorderColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = GetPlatformMargin(new Thickness(0, 0, 3, 0), new Thickness(0, 0, 10, 0), new Thickness(0, 0, 3, 0)),
                Content = contentGrid
            };
            plotFrame.SetBinding(VisualElement.HeightRequestProperty, new Binding("GraphHeight"));

            var swipeView = new SwipeView
            {
                BackgroundColor = Color.White,
                Margin = GetPlatformMargin(new Thickness(0, 0, 3, 0), new Thickness(0, 0, 10, 0), new Thickness(0)),
                RightItems = swipeItems,
                Content = plotFrame
            };

            return new ContentView
            {
                Margin = new Thickness(10),
                Content = swipeView
            };
        }

        private static Thickness GetPlatformMargin(Thickness iOS, Thickness uwp, Thickness android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.UWP:
                    return uwp;
                case Device.Android:
                    return android;
                default:
                    return new Thickness(0);
            }
        }

        private object GetStaticResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
                return value is OnPlatform<double> onPlatform ? (double)onPlatform : value; // as a XAML StaticResource, an OnPlatform gives its value

            return Application.Current.Resources[key];
        }
    }
}
