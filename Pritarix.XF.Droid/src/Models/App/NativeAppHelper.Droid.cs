/*
 * Android implementation that ends the app by killing its own process and checks package
 * installation through the package manager.
 */
using Android.App;
using Android.Content;
using System;
using Android.Content.PM;
using Xamarin.Forms;
using Android.OS;
using Android.Net.Wifi.Aware;
using Java.Interop;
using Plugin.CurrentActivity;
using Pritarix.XF.Internal;
using Pritarix.XF.Utilities;

namespace Pritarix.XF.Droid.Models.App
{
    public class NativeAppHelper : Pritarix.XF.Models.App.INativeAppHelper
    {

        public void CloseApp()
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());

        }



        /// <summary>
        /// Returns false for a blank name or an unknown package, null when no context is available,
        /// and true otherwise.
        /// </summary>
        public bool? IsAppInstalled(string packageName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(packageName))
                    return false;
                // Falls back to the application context when no activity is current.
                var context = CrossCurrentActivity.Current.Activity ?? CrossCurrentActivity.Current.AppContext;
                if (context == null)
                    return null;
                var packMan = context.PackageManager;
                // The result is discarded; only whether this throws NameNotFoundException decides
                // the answer.
                packMan.GetApplicationInfo(packageName, 0);
                return true;
            }
            catch (PackageManager.NameNotFoundException e)
            {
                return false;
            }
        }

    }
}
