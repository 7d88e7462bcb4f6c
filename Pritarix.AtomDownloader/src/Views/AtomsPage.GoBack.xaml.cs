/*
 * Adds a private GoBack helper to the page that hands every return request to OnBackButtonClicked,
 * so code in this class goes back through that one path.
 */
using Pritarix.AtomDownloader.ViewModels;
using Xamarin.Forms;
using Pritarix.Standard;
using Pritarix.XF;
using SkiaSharp;
using Xamarin.Forms.Xaml;
using Pritarix.Standard.Atoms.ViewModels;
using Pritarix.Standard.Atoms.Models;
using Plugin.Settings;
using Pritarix.Standard.Atoms;
using Xamarin.Essentials;

namespace Pritarix.AtomDownloader.Views
{
    public partial class AtomsPage : AtomContentPageExtended
    {
        /// <summary>
        /// Being private, only code inside this partial class can call it.
        /// </summary>
        private void GoBack()
        {
            OnBackButtonClicked();
        }
    }
}
