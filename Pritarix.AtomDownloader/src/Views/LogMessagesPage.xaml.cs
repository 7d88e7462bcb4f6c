/*
 * Builds a view model over the shared log message collection, makes it the page's binding context,
 * then loads the layout, showing any exception from loading the layout in an alert instead of
 * letting construction fail.
 */
using System;

using Pritarix.Standard;
using Pritarix.Standard.MVVM;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pritarix.XF.UI.Controls;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogMessagesPage : ContentPage
    {
        private LogViewModel _logViewModel;

        public LogMessagesPage()
        {
            LogViewModel = new LogViewModel(LogManager.LogMessages);

            // The layout's bindings, such as the title and the list's items, resolve against this
            // view model.
            BindingContext = LogViewModel;

            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "OK");
            }
        }
        
        /// <summary>
        /// Assigning a new view model here only replaces the field and does not update
        /// BindingContext, so the page keeps showing the one built in the constructor.
        /// </summary>
        public LogViewModel LogViewModel { get => _logViewModel; set => _logViewModel = value; }
    }
}
