/*
 * Initializes the Android side of the library. It runs the shared XF.Helper initialization,
 * registers each Android implementation with the Xamarin.Forms DependencyService so that shared
 * code can resolve it by interface, and keeps the activity passed in. Call Init once from the
 * activity before any shared code asks DependencyService for these services.
 */
using Android.App;
using Android.Widget;
using Android.Views;
using Java.Interop;
using Android.Runtime;
using Android.OS;
using Android.Content;
using Java.Lang;
using Pritarix.XF;
using Pritarix.XF.Droid.UI.Controls;
using Pritarix.XF.Droid.Models.Hardware;
using Pritarix.XF.Droid.Models.Cultures;
using Pritarix.XF.Droid.Models.Storage;
using Pritarix.XF.Droid.Models.App;
using Pritarix.XF.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using Pritarix.XF.Droid.Services;

namespace Pritarix.XF.Droid
{
    public static class Helper
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            XF.Helper.Init();
            DependencyService.Register<UI.Controls.TextSize>();
            DependencyService.Register<Locale>();
            DependencyService.Register<FileHelper>();
            DependencyService.Register<NativeAppHelper>();
            DependencyService.Register<AppSettingsAndroid>();
            DependencyService.Register<KeyboardAndroid>();
            DependencyService.Register<PlatformHardwareServicesAndroid>();
            DependencyService.Register<WifiConnectionAndroid>();
            DependencyService.Register<BatteryAndroid>();
            DependencyService.Register<AuthenticationService>();
            DependencyService.Register<InputDevicesAndroid>();

            // The activity is stored only after every registration, so Activity stays null until
            // Init has run.
            Activity = activity;
        }

        public static Activity Activity { get; private set; }
    }
}
