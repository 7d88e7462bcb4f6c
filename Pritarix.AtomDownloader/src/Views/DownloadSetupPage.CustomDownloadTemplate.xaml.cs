using System;
using Pritarix.AtomDownloader.Internal;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views {

	public partial class DownloadSetupPage: AtomContentPageExtended {

		internal object LoadDataTemplate() {

			var grid = new Grid {
				BackgroundColor = Color.FromRgb(247, 247, 165),
				Padding = new Thickness(4),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
			};
			var nameScope = new NameScope();
			NameScope.SetNameScope(grid, nameScope);

			var titleLabel = new Label {
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Text = Translate("SelectDownloadRange"),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			grid.Children.Add(titleLabel, 0, 0);

			var downloadDatePicker = new DatePicker {
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker)),
				StyleId = "downloadDatePicker",
				MinimumDate = new DateTime(2016, 1, 1),
				TextColor = Color.Black,
				BackgroundColor = Color.White
			};
			downloadDatePicker.DateSelected += OnDownloadDatePickerDateSelected;
			((INameScope)nameScope).RegisterName("downloadDatePicker", downloadDatePicker);
			grid.Children.Add(downloadDatePicker, 0, 1);

			var downloadTimePicker = new TimePicker {
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(TimePicker)),
				StyleId = "downloadTimePicker",
				TextColor = Color.Black,
				BackgroundColor = Color.White
			};
			downloadTimePicker.PropertyChanged += OnDownloadTimePropertyChanged;
			((INameScope)nameScope).RegisterName("downloadTimePicker", downloadTimePicker);
			grid.Children.Add(downloadTimePicker, 0, 2);

			var twoDigitsEntryWidthRequest = new OnPlatform<double> { Android = 43, iOS = 33, WinPhone = 80 };
			var fiveDigitsEntryWidthRequest = new OnPlatform<double> { Android = 73, iOS = 61, WinPhone = 73 };

			var durationDays = new ExtendedEntry {
				StyleId = "durationDays",
				WidthRequest = fiveDigitsEntryWidthRequest,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Keyboard = Keyboard.Numeric,
				MaxLength = 5
			};
			durationDays.SetDynamicResource(VisualElement.StyleProperty, "setupEntryStyle");
			durationDays.TextChanged += OnDurationDaysTextChanged;
			((INameScope)nameScope).RegisterName("durationDays", durationDays);

			var durationHours = new ExtendedEntry {
				StyleId = "durationHours",
				WidthRequest = twoDigitsEntryWidthRequest,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Keyboard = Keyboard.Numeric,
				MaxLength = 2
			};
			durationHours.SetDynamicResource(VisualElement.StyleProperty, "setupEntryStyle");
			durationHours.TextChanged += OnDurationHourTextChanged;
			((INameScope)nameScope).RegisterName("durationHours", durationHours);

			var durationMinutes = new ExtendedEntry {
				StyleId = "durationMinutes",
				WidthRequest = twoDigitsEntryWidthRequest,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Keyboard = Keyboard.Numeric,
				MaxLength = 2
			};
			durationMinutes.SetDynamicResource(VisualElement.StyleProperty, "setupEntryStyle");
			durationMinutes.TextChanged += OnDurationMinutesTextChanged;
			((INameScope)nameScope).RegisterName("durationMinutes", durationMinutes);

			var durationLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(2, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Resources = {
					{ "TwoDigitsEntryWidthRequest", twoDigitsEntryWidthRequest },
					{ "FiveDigitsEntryWidthRequest", fiveDigitsEntryWidthRequest }
				},
				Children = {
					durationDays,
					new Label {
						FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
						Text = Translate("Days"),
						VerticalOptions = LayoutOptions.Center
					},
					durationHours,
					new Label {
						FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
						Text = Translate("Hours"),
						VerticalOptions = LayoutOptions.Center
					},
					durationMinutes,
					new Label {
						FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
						Text = Translate("Minutes"),
						VerticalOptions = LayoutOptions.Center
					}
				}
			};
			grid.Children.Add(durationLayout, 0, 3);

			var downloadButton = new Button {
				Text = Translate("DownloadSpecifiedRange")
			};
			downloadButton.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
			downloadButton.Clicked += OnClickDownloadSpecifiedRange;
			grid.Children.Add(downloadButton, 0, 4);

			return grid;
		}

#if false // repeats Translate in DownloadSetupPage.InitializeComponent.xaml.cs, kept out of the build
		static string Translate(string key) {
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}
#endif
	}
}
