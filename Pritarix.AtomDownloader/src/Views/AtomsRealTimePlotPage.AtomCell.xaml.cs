using Pritarix.AtomDownloader.Internal;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views {
    public partial class AtomsRealTimePlotPage : AtomContentPageExtended {
#if false // repeats the constructor in AtomsRealTimePlotPage.InitializeComponent.xaml.cs, kept out of the build
        public AtomsRealTimePlotPage() {
            InitializeComponent();
        }
#endif

        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        private Binding CreateIsBusyBinding() {
            return new Binding("BindingContext.IsBusy", source: this);
        }

        private ViewCell CreateAtomCell() {
            var imageAspect = new OnPlatform<Aspect>();
            imageAspect.Platforms.Add(new On {
                Platform = new List<string> { Device.Android, "WinPhone", Device.iOS },
                Value = Aspect.AspectFit
            });

            var busyStyle = new Style(typeof(VisualElement)) {
                Triggers = {
                    new DataTrigger(typeof(VisualElement)) {
                        Binding = CreateIsBusyBinding(),
                        Value = true,
                        Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                    },
                    new MultiTrigger(typeof(VisualElement)) {
                        Conditions = { new BindingCondition { Binding = CreateIsBusyBinding(), Value = true } },
                        Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                    }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            };

            var notBusyStyle = new Style(typeof(VisualElement)) {
                Triggers = {
                    new DataTrigger(typeof(VisualElement)) {
                        Binding = CreateIsBusyBinding(),
                        Value = true,
                        Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
                    }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            };

            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var notBusyLabelStatusStyle = new Style(typeof(Label)) {
                BasedOn = notBusyStyle,
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = smallFontSize },
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("ListViewCellStandardTextColor") }
                }
            };

            var busyLabelStyle = new Style(typeof(Label)) {
                BasedOn = busyStyle,
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("ListViewCellStandardTextColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = smallFontSize }
                }
            };

            var notBusyLabelStyle = new Style(typeof(Label)) {
                BasedOn = notBusyStyle,
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("ListViewCellStandardTextColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = smallFontSize }
                }
            };

            var resources = new ResourceDictionary();
            resources.Add("imageAspect", imageAspect);
            resources.Add("busyStyle", busyStyle);
            resources.Add("notBusyStyle", notBusyStyle);
            resources.Add("notBusyLabelStatusStyle", notBusyLabelStatusStyle);
            resources.Add("busyLabelStyle", busyLabelStyle);
            resources.Add("notBusyLabelStyle", notBusyLabelStyle);

            var serialNumberLabel = new Label {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BackgroundColor = (Color)GetStaticResource("AtomStandardBackgroundColor"),
                FontAttributes = FontAttributes.Bold,
                FontSize = smallFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetStaticResource("AtomStandardTextColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            serialNumberLabel.SetBinding(Label.TextProperty, new Binding("SerialNumber"));
            serialNumberLabel.Triggers.Add(new MultiTrigger(typeof(Label)) {
                Conditions = { new BindingCondition { Binding = new Binding("IsConnected"), Value = false } },
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("AtomConnectionPendingBackgroundColor") },
                    new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("AtomConnectionPendingTextColor") }
                }
            });

            var serialNumberFrame = new Frame {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)GetStaticResource("AtomStandardBorderColor"),
                BorderColor = (Color)GetStaticResource("AtomStandardBorderColor"),
                CornerRadius = 5f,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = serialNumberLabel
            };
            serialNumberFrame.Triggers.Add(new MultiTrigger(typeof(Frame)) {
                Conditions = { new BindingCondition { Binding = new Binding("IsConnected"), Value = false } },
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("AtomConnectionPendingBorderColor") },
                    new Setter { Property = Frame.BorderColorProperty, Value = GetStaticResource("AtomConnectionPendingBorderColor") }
                }
            });

            var serialNumberStack = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = { serialNumberFrame }
            };
            Grid.SetRow(serialNumberStack, 0);
            Grid.SetRowSpan(serialNumberStack, 3);
            Grid.SetColumn(serialNumberStack, 0);

            var plotLine = new Polyline {
                Stroke = new SolidColorBrush(Color.Red),
                StrokeDashArray = new DoubleCollection { 1, 1 },
                StrokeDashOffset = 6d,
                StrokeThickness = 2d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            plotLine.SetBinding(Polyline.PointsProperty, new Binding("DataPoints"));

            var plotFrame = new Frame {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = plotLine
            };
            Grid.SetRow(plotFrame, 0);
            Grid.SetRowSpan(plotFrame, 3);
            Grid.SetColumn(plotFrame, 1);

            var grid = new Grid {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)GetStaticResource("ListViewCellStandardBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            grid.Children.Add(serialNumberStack);
            grid.Children.Add(plotFrame);

            bool hasRightMargin = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP;

            var cardFrame = new Frame {
                Resources = resources,
                Padding = new Thickness(5),
                BackgroundColor = (Color)GetStaticResource("ListViewCellStandardBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = (Color)GetStaticResource("ListViewCellStandardBorderColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = hasRightMargin ? new Thickness(0, 0, 10, 0) : new Thickness(0),
                Content = grid
            };

            return new ViewCell { View = cardFrame };
        }
    }
}
