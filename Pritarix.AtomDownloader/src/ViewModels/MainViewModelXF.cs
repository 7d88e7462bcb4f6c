/*
 * Builds the view model behind the about page. It supplies a localized title and description, plus
 * a command that opens the product's web page in the device browser through Xamarin.Forms.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.Standard.Atoms.Settings;
using Pritarix.Standard.Atoms.ViewModels;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.ViewModels
{
    public class MainViewModelXF : MainViewModel
    {
        public ICommand OpenWebCommand { get; }
        public MainViewModelXF(IPcGroupSettings settings) : base(settings)
        {
            ViewTitle = AtomDownloaderCultures.Localize(Resources.AppResources.About);
            // The command has no parameter and no can-execute condition, so it is always enabled.
            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://www.seismic-vendor.example/product/atom-passive-seismic-system/")));
        }

        public override string Description => AtomDownloaderCultures.Localize(Resources.AppResources.AppDescription);
    }
}
