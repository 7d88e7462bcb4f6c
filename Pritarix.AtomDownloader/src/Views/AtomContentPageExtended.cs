/*
 * Serves as the base page for the downloader: each time a page appears it rebuilds its overflow
 * menu with Help, a debug-only Log Info entry and About, then raises an event once the menu is
 * rebuilt. Each entry's command runs an overridable handler, and the About handler navigates using
 * the shared MainViewModelXF property. The page also fixes the colour, shadow and size values that
 * the extended base page exposes.
 */
using Pritarix.AtomDownloader.Internal;
using Pritarix.AtomDownloader.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pritarix.AtomDownloader.Views
{
    public class AtomContentPageExtended : Pritarix.XF.UI.Controls.ContentPageExtended
    {
        public MainViewModelXF MainViewModelXF { get; set; }
        public AtomContentPageExtended()
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override void OnAppearing()
        {
            // The toolbar is rebuilt before the base call, so the entries exist by the time the
            // page is shown.
            RefreshToolbarOptions();
            base.OnAppearing();
        }

        #region LogInfo Toolbar item

        // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/data-binding/commanding
        public ICommand LogInfoCommand { get; set; }
        /// <summary>
        /// When debugging is off, the method returns before creating a command, so LogInfoCommand
        /// keeps its previous value.
        /// </summary>
        public virtual void AddLogInfoToolbarItemWithCommand()
        {
            // Only if debug enabled
            if (Pritarix.Standard.MVVM.DebuggableObservableObject.DebugEnable == false)
                return;

            // Each refresh builds a new command, and the old command is discarded along with the
            // cleared toolbar item.
            LogInfoCommand = new Command(async () => await OnLogInfoCommand());
            // Secondary order places the entry in the overflow menu rather than on the toolbar
            // itself.
            ToolbarItem toolbarItem = new ToolbarItem
            {
                Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.LogInfo),
                Command = LogInfoCommand,
                Order = ToolbarItemOrder.Secondary
            };
            this.ToolbarItems.Add(toolbarItem);
        }
        protected virtual async Task OnLogInfoCommand()
        {
            var logMessagesPage = new LogMessagesPage();
            await this.Navigation.PushAsync(logMessagesPage); ;
        }

        #endregion

        #region Help Toolbar item
        // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/data-binding/commanding
        public ICommand HelpCommand { get; set; }
        public virtual void AddHelpToolbarItemWithCommand()
        {
            HelpCommand = new Command(async () => await OnHelpCommand());
            ToolbarItem toolbarItem = new ToolbarItem
            {
                Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.Help),
                Command = HelpCommand,
                Order = ToolbarItemOrder.Secondary
            };
            this.ToolbarItems.Add(toolbarItem);
        }
        protected virtual async Task OnHelpCommand()
        {
            await Task.CompletedTask;
        }
        #endregion

        #region About Toolbar item

        // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/data-binding/commanding
        public ICommand AboutCommand { get; set; }
        public virtual void AddAboutToolbarItemWithCommand()
        {
            AboutCommand = new Command(async () => await OnAboutCommand());
            ToolbarItem toolbarItem = new ToolbarItem
            {
                Text = AtomDownloaderCultures.Localize(Pritarix.AtomDownloader.Resources.AppResources.About),
                Command = AboutCommand,
                Order = ToolbarItemOrder.Secondary
            };
            this.ToolbarItems.Add(toolbarItem);
        }
        protected virtual async Task OnAboutCommand()
        {
            // Passes MainViewModelXF as it stands at the moment of the tap, so a page that never
            // sets the property hands null to AboutPage.
            var aboutPage = new AboutPage(MainViewModelXF);
            await this.Navigation.PushAsync(aboutPage);
        }
        #endregion

        public override event System.EventHandler ToolbarItemAdded;
        /// <summary>
        /// Clearing first keeps repeated appearances from stacking duplicate entries. The add calls
        /// fix the menu order as Help, then Log Info when present, then About, and subclasses that
        /// override the add methods change only their own entry.
        /// </summary>
        public virtual void RefreshToolbarOptions()
        {
            this.ToolbarItems.Clear();
            AddHelpToolbarItemWithCommand();
            AddLogInfoToolbarItemWithCommand();
            AddAboutToolbarItemWithCommand();

            // The event fires once per refresh, after all entries are added, not once for each
            // item.
            OnToolbarItemAdded();
        }

        #region Events
        protected void OnToolbarItemAdded()
        {
            ToolbarItemAdded?.Invoke(this, new System.EventArgs());
        }
        #endregion


        #region Extended Colors definitions
        /// <summary>
        /// These fixed values give white cells with black text, light grey for the selection, and a
        /// white menu, whatever the platform theme.
        /// </summary>
        public override Color CellBackgroundColor
        {
            get
            {
                return Color.White;
            }
        }
        public override Color CellTextColor
        {
            get
            {
                return Color.Black;
            }
        }
        public override Color CellSelectedBackgroundColor
        {
            get
            {
                return Color.LightGray;
            }
        }

        public override Color MenuBackgroundColor
        {
            get
            {
                return Color.White;
            }
        }
        #endregion

        #region Extended Shadow definitions
        /// <summary>
        /// The shadow is green at 30 percent opacity, with a radius and offset of 5 each.
        /// </summary>
        public override Color ShadowColor => Color.Green;
        public override float ShadowOpacity => 0.3f;
        public override float ShadowRadius => 5;
        public override float ShadowOffsetDimension => 5;
        #endregion

        #region Extended Heights and Width definitions
        /// <summary>
        /// Tables are 250 wide and rows are 56 high on every page that derives from this one.
        /// </summary>
        public override float TableWidth => 250;
        public override float RowHeight => 56;
        #endregion
    }
}
