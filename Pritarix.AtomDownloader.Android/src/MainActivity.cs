/*
 * Android entry point that hosts a Xamarin.Forms app. MainActivity sets the Forms layout
 * resources, initialises Xamarin.Essentials, Forms and Helper, and then loads App. It passes
 * permission results and activity results on to library and app handlers. On a back press it runs
 * the current page's own action when that page supplies one. MainApplication registers itself for
 * activity lifecycle callbacks, logs each one, and keeps CrossCurrentActivity pointing at the
 * latest created, started or resumed activity.
 */
using System;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;

using Pritarix.Standard.Models.Diagnostics;
using Pritarix.XF.UI.Controls;
using Pritarix.XF.Droid.UI.Controls;
using Pritarix.XF.Droid;
using Pritarix.XF.Droid.Models.Hardware;
using Pritarix.XF.UI.Popups;

using Plugin.Permissions;

namespace Pritarix.AtomDownloader.Android
{
	/// <summary>
	/// Because these configuration changes are declared, Android does not recreate the activity on
	/// rotation, locale, keyboard, font scale or colour mode changes, so the loaded Forms app and
	/// its navigation stack stay in place.
	/// </summary>
	[Activity(Label = "AtomDownloader", Theme = "@style/MyTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Locale | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.FontScale | ConfigChanges.ColorMode)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		AutoResetEvent _locationEnableEvent;

		public const int REQUEST_ENABLE_LOCATION_SERVICE_SETTING = 1;
		public const int REQUEST_ACTION_LOCATION_SOURCE_SETTING = 2;

		protected override void OnCreate(Bundle bundle)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainActivity.OnCreate()");

			_locationEnableEvent = new AutoResetEvent(false);

			// These statics are assigned before base.OnCreate so the Forms activity inflates the
			// app's own tab bar and toolbar layouts.
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

			base.OnCreate(bundle);

			Xamarin.Essentials.Platform.Init(this, bundle);
			// Forms must be initialised before LoadApplication creates App and its pages.
			Forms.Init(this, bundle);
			Helper.Init(this, bundle);

			LoadApplication(new App());
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
		{
			// Results go to both libraries, so a pending permission request made through either
			// one can complete.
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		public override void OnBackPressed()
		{
			// This is the top page of the navigation stack. If the stack is empty it is null, the
			// cast below also yields null, and default back handling runs.
			var currentPage = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
			ContentPageExtended contentPageExtended = currentPage as ContentPageExtended;
			if (contentPageExtended != null)
			{
				// When the page supplies a custom action, only that action runs and
				// base.OnBackPressed is not called, so the page alone decides whether to navigate.
				if (contentPageExtended != null && contentPageExtended.CustomBackButtonAction != null)
				{
					contentPageExtended?.CustomBackButtonAction();
					if (contentPageExtended != null)
						if (contentPageExtended.CallDefaultBackButtonHandler == true) { }
				}
				else
				{
					base.OnBackPressed();
					return;
				}
			}
			else
			{
				base.OnBackPressed();
				return;
			}
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);

			// The toolbar is wired after creation has finished, so FindViewById can locate the
			// view with Resource.Id.toolbar.
			SetActionBar();
		}

		protected void SetActionBar()
		{
			// AndroidHelper keeps the activity, app and toolbar id in shared static state, and
			// toolbar navigation clicks are routed to its BackButtonClickListener.
			AndroidHelper.contextActivity = this;

			var toolbar = this.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

			AndroidHelper.CurrentApp = Xamarin.Forms.Application.Current;
			AndroidHelper.ToolBarId = Resource.Id.toolbar;
			AndroidHelper.OnClickListener = new AndroidHelper.BackButtonClickListener();
			toolbar.SetNavigationOnClickListener(AndroidHelper.OnClickListener);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			try
			{
				// Base handling runs first, then the hardware and settings handlers in turn. Any
				// exception from them is caught and discarded, so OnActivityResult never throws.
				base.OnActivityResult(requestCode, resultCode, data);

				PlatformHardwareServicesAndroid.OnActivityResult(requestCode, resultCode, data);
				AppSettingsAndroid.OnActivityResult(requestCode, resultCode, data);
			}
			catch (Exception) { }
		}
	}

	[Application]
	public class MainApplication : global::Android.App.Application, global::Android.App.Application.IActivityLifecycleCallbacks
	{
		public MainApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership transer) : base(handle, transer)
		{
		}

		public override void OnCreate()
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnCreate()");

			base.OnCreate();
			// Registering this instance makes the OnActivity methods below receive events for
			// every activity in the process.
			RegisterActivityLifecycleCallbacks(this);
		}

		public override void OnTerminate()
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnTerminate()");

			base.OnTerminate();
			UnregisterActivityLifecycleCallbacks(this);
		}

		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivityCreated()");
			// The current activity is set on create, start and resume but never cleared on pause,
			// stop or destroy, so it keeps the last such activity.
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivityDestroyed(Activity activity)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivityDestroyed()");
		}

		public void OnActivityPaused(Activity activity)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivityPaused()");
		}

		public void OnActivityResumed(Activity activity)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivityResumed()");
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivitySaveInstanceState()");
		}

		public void OnActivityStarted(Activity activity)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivityStarted()");
			Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
		}

		public void OnActivityStopped(Activity activity)
		{
			LogManager.WriteAll("AtomDownloader.Android.MainApplication.OnActivityStopped()");
		}
	}
}
