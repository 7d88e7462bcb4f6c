using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using Pritarix.AtomDownloader.Internal;
using Pritarix.XF.UI.Controls;
using Pritarix.AtomDownloader.Resources;

namespace Pritarix.AtomDownloader.Views
{
	public partial class AtomsPage : AtomContentPageExtended
	{
      private AtomsPage atomsPage;
      private Xamarin.Forms.ListView atomsListView;
      private Xamarin.Forms.Frame statusFrame;
      private Xamarin.Forms.Label statusLabel;
      private Xamarin.Forms.Button wifiConnectButton;

#if false // another design (AtomList); the page is built by the constructor in AtomsPage.xaml.cs
		public AtomsPage()
		{
			InitializeComponent();
         atomsListView.ItemsSource = AtomList.ListOfAtoms;
         this.BackButtonOverride = true;
      }
#endif

      private void InitializeComponent()
      {
         atomsPage = this;

         var resources = new ResourceDictionary();
         resources.Add("ListViewCellStandardBackgroundColor", Color.FromHex("#FFFFD9"));
         resources.Add("ListViewCellStandardBorderColor", Color.FromHex("#9D9D46"));
         resources.Add("ListViewCellStandardTextColor", Color.FromHex("#000000"));
         resources.Add("AtomStandardBackgroundColor", Color.FromHex("#FBFB85"));
         resources.Add("AtomStandardBorderColor", Color.FromHex("#F7A461"));
         resources.Add("AtomStandardTextColor", Color.FromHex("#000000"));
         resources.Add("ListViewCellErrorBackgroundColor", Color.FromHex("#FCE6E4"));
         resources.Add("ListViewCellErrorBorderColor", Color.Red);
         resources.Add("ListViewCellErrorTextColor", Color.FromHex("#000000"));
         resources.Add("AtomErrorBackgroundColor", Color.FromHex("#FF857D"));
         resources.Add("AtomErrorBorderColor", Color.Red);
         resources.Add("AtomErrorTextColor", Color.FromHex("#000000"));
         resources.Add("ListViewCellDownloadCompletedBackgroundColor", Color.FromHex("#CFFCE4"));
         resources.Add("ListViewCellDownloadCompletedBorderColor", Color.FromHex("#337D58"));
         resources.Add("ListViewCellDownloadCompletedTextColor", Color.FromHex("#000000"));
         resources.Add("AtomDownloadCompletedBackgroundColor", Color.FromHex("#9BF7C6"));
         resources.Add("AtomDownloadCompletedBorderColor", Color.FromHex("#337D58"));
         resources.Add("AtomDownloadCompletedTextColor", Color.FromHex("#000000"));
         resources.Add("AtomConnectionPendingBackgroundColor", Color.LightGray);
         resources.Add("AtomConnectionPendingBorderColor", Color.DarkGray);
         resources.Add("AtomConnectionPendingTextColor", Color.FromHex("#000000"));
         resources.Add("AtomDownloadProgressColor", Color.Green);
         resources.Add("AtomCancelingActivityIndicatorColor", Color.DarkGreen);

         var atomCancelingActivityIndicatorStyle = new Style(typeof(ActivityIndicator));
         atomCancelingActivityIndicatorStyle.Setters.Add(new Setter { Property = ActivityIndicator.ColorProperty, Value = resources["AtomCancelingActivityIndicatorColor"] });
         atomCancelingActivityIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d });
         atomCancelingActivityIndicatorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 20d });
         resources.Add("atomCancelingActivityIndicatorStyle", atomCancelingActivityIndicatorStyle);

         resources.Add("WifiStatusErrorBackgroundColor", Color.FromHex("#FF857D"));
         resources.Add("WifiStatusErrorBorderColor", Color.Red);
         resources.Add("WifiStatusErrorTextColor", Color.FromHex("#000000"));
         resources.Add("WifiStatusNoErrorBackgroundColor", Color.FromHex("#9BF7C6"));
         resources.Add("WifiStatusNoErrorBorderColor", Color.FromHex("#337D58"));
         resources.Add("WifiStatusNoErrorTextColor", Color.FromHex("#000000"));
         Resources = resources;

         SetBinding(TitleProperty, new Binding("ViewTitle"));
         SetValue(ContentPageExtended.EnableBackButtonOverrideProperty, true);
         SetDynamicResource(VisualElement.StyleProperty, "pageStyle");

         switch (Device.RuntimePlatform)
         {
            case Device.iOS:
               Padding = new Thickness(10, 10, 10, 20);
               break;
            case Device.UWP:
               Padding = new Thickness(10, 10, 0, 10);
               break;
            case Device.Android:
               Padding = new Thickness(10, 10, 10, 10);
               break;
         }

         var grid = new Xamarin.Forms.Grid
         {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
         };
         grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
         grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

         atomsListView = new Xamarin.Forms.ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
         {
            Margin = new Thickness(0),
            HasUnevenRows = true,
            IsPullToRefreshEnabled = false,
            RowHeight = -1,
            VerticalOptions = LayoutOptions.FillAndExpand
         };
         Xamarin.Forms.Grid.SetRow(atomsListView, 0);

         var atomCellTemplate = new AtomCellTemplate { root = this };
         var itemTemplate = new DataTemplate(atomCellTemplate.LoadDataTemplate);
         atomCellTemplate.parentValues = new object[] { itemTemplate, atomsListView, grid, this };
         atomsListView.ItemTemplate = itemTemplate;
         grid.Children.Add(atomsListView);

         statusFrame = new Xamarin.Forms.Frame
         {
            Margin = new Thickness(0, 0, 0, 0),
            Padding = new Thickness(0),
            BackgroundColor = (Color)resources["WifiStatusNoErrorBorderColor"],
            BorderColor = (Color)resources["WifiStatusNoErrorBorderColor"],
            CornerRadius = 0f,
            HasShadow = true,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.EndAndExpand
         };
         Xamarin.Forms.Grid.SetRow(statusFrame, 1);

         var statusLayout = new Xamarin.Forms.StackLayout();

         statusLabel = new Xamarin.Forms.Label
         {
            Margin = new Thickness(3),
            Padding = new Thickness(5),
            BackgroundColor = (Color)resources["WifiStatusNoErrorBackgroundColor"],
            HorizontalOptions = LayoutOptions.FillAndExpand,
            LineBreakMode = LineBreakMode.WordWrap,
            TextColor = (Color)resources["WifiStatusNoErrorTextColor"],
            VerticalOptions = LayoutOptions.Center
         };
         statusLayout.Children.Add(statusLabel);

         wifiConnectButton = new Xamarin.Forms.Button();
         wifiConnectButton.Clicked += OnWifiConnect;
         wifiConnectButton.SetDynamicResource(VisualElement.StyleProperty, "buttonStyle");
         string connectFormat = (string)new TranslateExtension { Text = "ConnectToSSID" }.ProvideValue(null);
         wifiConnectButton.SetBinding(Xamarin.Forms.Button.TextProperty, new Binding("AtomSSID", stringFormat: connectFormat, source: this));
         statusLayout.Children.Add(wifiConnectButton);

         statusFrame.Content = statusLayout;
         grid.Children.Add(statusFrame);

         INameScope nameScope = new NameScope();
         NameScope.SetNameScope(this, nameScope);
         nameScope.RegisterName("atomsPage", this);
         nameScope.RegisterName("atomsListView", atomsListView);
         nameScope.RegisterName("statusFrame", statusFrame);
         nameScope.RegisterName("statusLabel", statusLabel);
         nameScope.RegisterName("wifiConnectButton", wifiConnectButton);

         Content = grid;
      }

#if false // another design (AtomStatusUpdate, AtomList, ListViewCell); OnAppearing is in AtomsPage.xaml.cs, the cell template in AtomsPage.Templates.xaml.cs
      async protected override void OnAppearing()
      {
         base.OnAppearing();

         try
         {
            await AtomStatusUpdate(new AtomMessageBase() { Message = AtomStatuses.DISCONNECT });
         }
         catch (Exception ex)
         {
            global::System.Diagnostics.Debug.WriteLine(ex);
            statusLabel.Text = ex.Message;
         }
      }

      protected override async Task AtomStatusUpdate(AtomMessageBase atomMessageBase)
      {
         switch (atomMessageBase.Message)
         {
            case AtomStatuses.DISCONNECT:

               statusLabel.Text = "";

               await Atom.DisconnectFromATOMWIFI();

               statusLabel.Text = Translate("Disconnected.");
               if (AtomList.SelectAtom != null)
               {
                  statusLabel.Text = AtomList.SelectAtom.CLogger;
               }

               if (atomsListView.ItemsSource == null)
               {
                  atomsListView.ItemsSource = AtomList.ListOfAtoms;
               }

               atomsListView.IsRefreshing = false;

               break;
            case AtomStatuses.CONNECT_TO_ATOMS_WIFI:

               bool Rcvd_X = false;

               // This is the first status/event in the sequence
               statusLabel.Text = Translate("Obtaining new ATOM data...");

               if (AtomList.SelectAtom == null)
               {
                  AtomList.SelectAtom = new Atom();
               }

               while (!Rcvd_X)
               {
                  await Atom.ConnectToATOMWIFI();

                  Rcvd_X = atomsListView.IsRefreshing = true;

                  // once done, the next event changes - download of data process could start
                  AtomStatusUpdate(new AtomMessageBase() { Message = AtomStatuses.AWAITING_WIFI_CONNECTED });
               }
               break;
            case AtomStatuses.WIFI_CONNECTED:
               if (App.DoNotShowWifiNotConnected)
               {
                  // Unfortunately the message has been sent not just for Wifi but also for mobile data
                  // The tracking is done alread in App once user has asked that these notifications should not be shown
               }
               else
               {
                  statusLabel.Text = Translate("Please shut off all network connections other than ATOM to perform downloads");
               }
               break;
         }
      }

      bool StatusFrameVisible
      {
         get { return statusFrame.IsEnabled; }
         set { if (value != statusFrame.IsEnabled) { statusFrame.IsEnabled = statusFrame.IsVisible = statusFrame.IsVisible = value; } }
      }

      public class AtomCellTemplate
      {
         internal global::Xamarin.Forms.DataTemplate __parentDataTemplate;
         internal global::Xamarin.Forms.ListView __parentListView;
         internal global::Xamarin.Forms.Grid __parentGrid;
         internal global::Xamarin.Forms.ContentPage __parentContentPage;
         internal global::Pritarix.AtomDownloader.Views.AtomsPage root;
         public object[] parentValues;
         //called by the DataTemplate to get the Content
         public global::System.Object LoadDataTemplate()
         {
            Object atomViewCell;
            try
            {
               //generating a new 'Content' based on the parents
               __parentDataTemplate = (global::Xamarin.Forms.DataTemplate)parentValues[0];
               __parentListView = (global::Xamarin.Forms.ListView)parentValues[1];
               __parentGrid = (global::Xamarin.Forms.Grid)parentValues[2];
               __parentContentPage = (global::Xamarin.Forms.ContentPage)parentValues[3];
               //
               //intial object creation <local:ListViewCell ...>
               //     
               atomViewCell = new global::Pritarix.AtomDownloader.Views.ListViewCell();
               ((global::Pritarix.AtomDownloader.Views.ListViewCell)atomViewCell).SetValue(global::Pritarix.AtomDownloader.Views.ListViewCell.AtomBackgroundColorProperty, new global::Pritarix.XF.UI.Controls.ReactiveBindingExpression(converter: ((global::Pritarix.XF.UI.Controls.IValueConverter)(((global::Pritarix.AtomDownloader.App)(global::Xamarin.Forms.Application.Current)).AtomCellBackgroundColorConverter)),
               targetObject: atomViewCell,
               currentPropertyName: "AtomStatus",
               fallback: ((global::Xamarin.Forms.Color)((global::Xamarin.Forms.ResourceDictionary)__parentContentPage.Resources)["AtomConnectionPendingBackgroundColor"]),
               resourceProviders: new global::System.Func<global::System.Object>[] { () => ((global::Xamarin.Forms.ResourceDictionary)root.Resources), }));
               ((global::Pritarix.AtomDownloader.Views.ListViewCell)atomViewCell).SetValue(global::Pritarix.AtomDownloader.Views.ListViewCell.AtomBorderColorProperty, new global::Pritarix.XF.UI.Controls.ReactiveBindingExpression(converter: ((global::Pritarix.XF.UI.Controls.IValueConverter)(((global::Pritarix.AtomDownloader.App)(global::Xamarin.Forms.Application.Current)).AtomCellBorderColorConverter)), targetObject: atomViewCell, currentPropertyName: "AtomStatus", fallback: ((global::Xamarin.Forms.Color)((global::Xamarin.Forms.ResourceDictionary)__parentContentPage.Resources)["AtomConnectionPendingBorderColor"]), resourceProviders: new global::System.Func<global::System.Object>[] { () => ((global::Xamarin.Forms.ResourceDictionary)root.Resources), }));
               //
               //second object <Grid...
               //     
               var __objectGrid1 = new global::Xamarin.Forms.Grid();
               __objectGrid1.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 450d);
               __objectGrid1.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 5d, 0d, 5d));

               __objectGrid1.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0d);

               //link into the view cell's content property
               ((global::Xamarin.Forms.ViewCell)atomViewCell).View = __objectGrid1;

               //inner object of object 2
               var __objectActivityIndicator1 = new global::Pritarix.XF.UI.Controls.XFActivityIndicator();
               __objectActivityIndicator1.SetDynamicResource(VisualElement.StyleProperty, "atomActivityIndicatorStyle");
               __objectActivityIndicator1.LockParent = true;
               __objectActivityIndicator1.WillResetParentOnDispose = true;
               ((global::Xamarin.Forms.BindableObject)__objectActivityIndicator1).SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, (global::Xamarin.Forms.LayoutOptions)new global::Xamarin.Forms.LayoutOptionsTypeConverter().ConvertFromInvariantString("Center"));
               __objectActivityIndicator1.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding() { Mode = (global::Xamarin.Forms.BindingMode)global::Xamarin.Forms.BindingMode.Default, Path = "AtomDownloadInProgress", });
               ((global::Xamarin.Forms.BindableObject)__objectActivityIndicator1).SetValue(global::Pritarix.XF.UI.Controls.XFActivityIndicator.WillResetParentOnDisposeProperty, true);
               ((global::Xamarin.Forms.BindableObject)__objectActivityIndicator1).SetValue(global::Pritarix.XF.UI.Controls.XFBindableActivityIndicator.LockParentProperty, true);
               //add object to the pervious grid
               __objectGrid1.Children.Add(__objectActivityIndicator1);
               //second object in the second grid 
               var __objectBoxView1 = new global::Pritarix.XF.UI.Controls.StackLayout();
               __objectBoxView1.SetValue(global::Xamarin.Forms.View.BackgroundColorProperty, new global::Pritarix.XF.UI.Controls.ReactiveBindingExpression(converter: ((global::Pritarix.XF.UI.Controls.IValueConverter)(((global::Pritarix.AtomDownloader.App)(global::Xamarin.Forms.Application.Current)).AtomCellBackgroundColorConverter)), targetObject: __objectBoxView1, currentPropertyName: "AtomStatus", fallback: ((global::Xamarin.Forms.Color)((global::Xamarin.Forms.ResourceDictionary)__parentContentPage.Resources)["AtomConnectionPendingBackgroundColor"]), resourceProviders: new global::System.Func<global::System.Object>[] { () => ((global::Xamarin.Forms.ResourceDictionary)root.Resources), }));

               __objectBoxView1.SetBinding(global::Xamarin.Forms.BindableObject.BindingContextProperty, new global::Xamarin.Forms.Binding("BindingContext", source: atomViewCell));
               __objectBoxView1.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
               __objectBoxView1.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);

               __objectGrid1.Children.Add(__objectBoxView1);
               //
               // 3rd element in two
               //
               var button2 = new global::Xamarin.Forms.Button();
               button2.SetBinding(global::Xamarin.Forms.BindableObject.BindingContextProperty, new global::Xamarin.Forms.Binding("BindingContext", source: atomViewCell));
               button2.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "buttonStyle");
               button2.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d));
               
               button2.SetValue(global::Xamarin.Forms.Label.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d));
               button2.Released += (object sender, global::System.EventArgs e) => { ((global::Pritarix.AtomDownloader.Views.AtomsPage)((global::Pritarix.AtomDownloader.Views.ListViewCell)atomViewCell).FindByName("atomsPage")).OnDownload(sender, e); };

               button2.SetBinding(global::Xamarin.Forms.Button.TextProperty, new global::Xamarin.Forms.Binding() { Mode = (global::Xamarin.Forms.BindingMode)global::Xamarin.Forms.BindingMode.Default, Path = "AtomConnectAchronym", });

               button2.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding() { Mode = (global::Xamarin.Forms.BindingMode)global::Xamarin.Forms.BindingMode.Default, Path = "AtomEnabled", });
               ((global::Xamarin.Forms.View)button2).SetValue(global::Xamarin.Forms.Label.VerticalOptionsProperty, (global::Xamarin.Forms.LayoutOptions)new global::Xamarin.Forms.LayoutOptionsTypeConverter().ConvertFromInvariantString("Center"));
               __objectGrid1.Children.Add(button2);

               Button button3 = new global::Xamarin.Forms.Button();
               button3.SetBinding(global::Xamarin.Forms.BindableObject.BindingContextProperty, new global::Xamarin.Forms.Binding("BindingContext", source: atomViewCell));
               button3.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "buttonStyle");
               ((global::Xamarin.Forms.View)button3).SetValue(global::Xamarin.Forms.Label.HorizontalOptionsProperty, (global::Xamarin.Forms.LayoutOptions)new global::Xamarin.Forms.LayoutOptionsTypeConverter().ConvertFromInvariantString("FillAndExpand"));
               ((global::Xamarin.Forms.View)button3).SetValue(global::Xamarin.Forms.Label.VerticalOptionsProperty, (global::Xamarin.Forms.LayoutOptions)new global::Xamarin.Forms.LayoutOptionsTypeConverter().ConvertFromInvariantString("FillAndExpand"));
               button3.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d));
               button3.SetValue(global::Xamarin.Forms.Label.MarginProperty, new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d));

               button3.Released += (object sender, global::System.EventArgs e) => { ((global::Pritarix.AtomDownloader.Views.AtomsPage)((global::Pritarix.AtomDownloader.Views.ListViewCell)atomViewCell).FindByName("atomsPage")).Onreport(sender, e); };

               button3.SetBinding(global::Xamarin.Forms.Button.TextProperty, new global::Xamarin.Forms.Binding() { Mode = (global::Xamarin.Forms.BindingMode)global::Xamarin.Forms.BindingMode.Default, Path = "AtomReport" });
               
               ((global::Xamarin.Forms.View)button3).SetValue(global::Xamarin.Forms.Label.VerticalOptionsProperty, (global::Xamarin.Forms.LayoutOptions)new global::Xamarin.Forms.LayoutOptionsTypeConverter().ConvertFromInvariantString("Center"));
               __objectGrid1.Children.Add(button3);
               return (atomViewCell);
            }
            catch (Exception e) { global::System.Diagnostics.Debug.WriteLine(@"Warning Xamarin.Forms.Xaml: Cannot create a new instance of ""ListViewCell"", due to a constructor which throws an exception. {0}", e); throw; }
         }
      }
#endif
	}

#if false // another design (ListViewCell, ReactiveBindingExpression), kept out of the build
   public class ListViewCell : ViewCell
   {
      public static BindableProperty AtomBackgroundColorProperty =
          BindableProperty.Create(propertyName: "AtomBackgroundColor", returnType: typeof(Color), declaringType: typeof(ViewCell), defaultValue: Color.White);

      public Color AtomBackgroundColor
      {
         set { SetValue(AtomBackgroundColorProperty, value); }
      }


      public static BindableProperty AtomBorderColorProperty =
          BindableProperty.Create(propertyName: "AtomBorderColor", returnType: typeof(Color), declaringType: typeof(ViewCell), defaultValue: Color.DarkGray);

      public Color AtomBorderColor
      {
         set { SetValue(AtomBorderColorProperty, value); }
      }
   }
#endif
}
