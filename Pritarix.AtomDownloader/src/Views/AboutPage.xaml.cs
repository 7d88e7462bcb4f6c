/*
 * The About page that the toolbar of every page opens: the app's name, version and description
 * from the main view model, a link to the product web page, and the four documents (disclosures,
 * privacy policy, licence agreement, third-party licences), each opened as its own page.
 */
using System;
using Pritarix.AtomDownloader.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pritarix.AtomDownloader.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage(MainViewModelXF mainViewModelXF)
        {
            BindingContext = mainViewModelXF;
            InitializeComponent();
        }

        private async void OnDisclosuresClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DisclosuresPage());
        }

        private async void OnPrivacyPolicyClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PrivacyPolicyPage());
        }

        private async void OnSoftwareLicenseClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SoftwareLicensePage());
        }

        private async void OnThirdPartyLibraryLicensesClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ThirdPartyLibraryLicensesPage());
        }
    }
}
