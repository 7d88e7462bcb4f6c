/*
 * Controls Wi-Fi on Android through one WifiManager taken from the application context when the
 * object is built. ConnectToOpenWifi turns Wi-Fi on if needed, adds a network configuration built
 * by CreateOpenWifiConfiguration, and, unless already on that network, hands off to EnableNetwork.
 * EnableNetwork enables the saved network, reconnects and polls GetConnectedWifiSSID, making a
 * second full attempt before throwing localized errors. The shared WifiConnection class decides
 * whether location permission and service are in place, and that decides whether an unreadable
 * SSID counts as a failure. Checks on the SDK level decide which configuration fields are set and
 * whether a configuration is built at all.
 */
using Android.Net.Wifi;
using System;
using System.Linq;
using System.Threading.Tasks;
using Java.Lang;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Locations;
using Android.Net;
using Android.AccessibilityServices;
using Android.Views.Accessibility;
using Plugin.CurrentActivity;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Content.PM;
using Xamarin.Forms;
#pragma warning disable 618
using FM = Xamarin.Forms.Application;
#pragma warning restore 618

namespace Pritarix.XF.Droid.Models.Hardware
{
    public class WifiConnectionAndroid : Pritarix.XF.Models.Hardware.IWifiConnection
    {
        /// <summary>
        /// Null when the system returns no Wi-Fi service; the methods that use the null-conditional
        /// operator then return null instead of a value.
        /// </summary>
        private WifiManager _wifiManager;

        public WifiConnectionAndroid()
        {
            // Fetched once, so every later call in this object works against this same manager.
            _wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
        }

        /// <summary>
        /// Yields true or false from the manager, or null when there is no manager, so callers can
        /// tell "off" from "unknown".
        /// </summary>
        public bool? IsWifiEnable()
        {
            var wifiStatus = _wifiManager?.IsWifiEnabled;
            if (wifiStatus == true)
                wifiStatus = true;
            return wifiStatus;
        }

        /// <summary>
        /// Null means there was no manager to ask; otherwise this is the manager's own success flag
        /// for the request.
        /// </summary>
        public bool? EnableWifi(bool enable)
        {
            var sucessReturn = _wifiManager?.SetWifiEnabled(enable);
            if (sucessReturn == true)
                sucessReturn = true;
            return sucessReturn;
        }

        public bool IsLocationPermissionNeededForSSID()
        {
            // https://developer.android.com/about/versions/oreo/android-8.0-changes
            // Requires android 26+
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                // Requires ACCESS_COARSE_LOCATION permission 
                // Requires ACCESS_FINE_LOCATION permission 
                return true;
            }

            return false;
        }

        /// <summary>
        /// The shared WifiConnection pairs this with PlatformHardwareServices.IsLocationEnabled, so
        /// on SDK 28+ a disabled location service makes its location check fail.
        /// </summary>
        public bool IsLocationServiceNeededForSSID()
        {
            // https://developer.android.com/about/versions/pie/android-9.0-changes-28
            // Requires android 28+ 
            if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same three-way result as Reconnect: null without a manager, otherwise the manager's
        /// flag.
        /// </summary>
        public bool? Disconnect()
        {
            var sucess = _wifiManager?.Disconnect();
            if (sucess == null)
                return null;
            return sucess == true;
        }

        /// <summary>
        /// EnableNetwork calls this after enabling a network so that the device actually switches
        /// to it.
        /// </summary>
        public bool? Reconnect()
        {
            var sucess = _wifiManager?.Reconnect();
            if (sucess == null)
                return null;
            return sucess == true;
        }



        /// <summary>
        /// The flag records whether this call switched Wi-Fi on, and it is passed on to
        /// EnableNetwork.
        /// </summary>
        public async Task ConnectToOpenWifi(string ssid, string password = null)
        {
            var justTurnedOnWiFi = false;
            if (_wifiManager == null)
            {
                // Thrown first, so the later direct uses of _wifiManager in this method are
                // reached only when a manager exists.
                throw new System.Exception(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError1));
            }
            if (IsWifiEnable() == false)
            {
                justTurnedOnWiFi = true;
                EnableWifi(true);
            }

            // SSIDs are compared in quoted form, e.g. Home becomes "Home", matching how
            // CreateOpenWifiConfiguration stores them.
            var formattedSsid = "\"" + ssid + "\"";
            try
            {
                // Above SDK 28 this returns null and nothing is added, so the connection then
                // depends on a configuration with this SSID already being saved. An exception
                // while building or adding is caught here, and EnableNetwork later reports the
                // missing configuration instead.
                var netConfig = CreateOpenWifiConfiguration(ssid, password);
                if (netConfig != null)
                    _wifiManager.AddNetwork(netConfig);
            }
            catch
            {

            }
            if (_wifiManager.ConfiguredNetworks != null)
            {
                foreach (WifiConfiguration currentConfiguration in _wifiManager.ConfiguredNetworks)
                {
                    if (currentConfiguration.Ssid == formattedSsid)
                    {
                    }
                }
            }

            // Wi-Fi state is read again because the earlier enable request may not have taken
            // effect yet. If Wi-Fi is still off, the else branch asks again before connecting.
            if (IsWifiEnable() == true)
            {
                if (GetConnectedWifiSSID() == formattedSsid)
                {

                }
                else
                {
                    await EnableNetwork(ssid, justTurnedOnWiFi);
                }
            }
            else
            {
                EnableWifi(true);
                justTurnedOnWiFi = true;
                await EnableNetwork(ssid, justTurnedOnWiFi);
            }
        }

        /// <summary>
        /// Returns null above SDK 28. Otherwise the result carries the quoted SSID, and a
        /// key-management bit that depends on whether a password is given.
        /// </summary>
        public Android.Net.Wifi.WifiConfiguration CreateOpenWifiConfiguration(string ssid, string password = null)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt > 28)
            {
                // SDK 29 does not work
                return null;
            }
            string config_ssid = "\"" + ssid + "\"";

            var config = new Android.Net.Wifi.WifiConfiguration();

            ///////////////////////////////////////////
            // CREATE OPEN WIFI CONFIGURATION        //
            ///////////////////////////////////////////


            // required field. ssid name 
            config.Ssid = config_ssid;

            // required if api<26 and will determine priority of connection 
            // https://stackoverflow.com/questions/11849155/wifimanager-set-priority-for-wifi-connection
            if ((int)Android.OS.Build.VERSION.SdkInt < 26)
                config.Priority = 40;

            // passphrase must be double quoted if ASCII or 
            // in string of 64 hex digits if hex
            if (password != null)
            {
                // For example, the password abc becomes "abc" including the quotes.
                string password_double_quote = "\"" + password + "\"";
                config.PreSharedKey = password_double_quote;
            }

            // https://developer.android.com/reference/android/net/wifi/WifiConfiguration

            // set bit acording to: KeyMgmt interface for key management
            // for open wifi set only bit 0
            config.AllowedKeyManagement.Clear();
            // Traced: a null password sets only bit 0; any password, even an empty one, sets bit 1
            // instead.
            config.AllowedKeyManagement.Set(password != null ? 1 : 0);  // (enabled:WPA_PSK=bit1, WPA_EAP=bit2) (diabled:NONE=bit0, IEEE8021X=bit3)

            // set acording to: Protocols
            config.AllowedProtocols.Clear();
            config.AllowedProtocols.Set(0);
            config.AllowedProtocols.Set(1);

            // only allow OPEN auth algorithm 
            // for open wifi set only bit 0
            config.AllowedAuthAlgorithms.Clear();
            config.AllowedAuthAlgorithms.Set(0);

            // set pairwise cyphers used in wpa2psk
            config.AllowedPairwiseCiphers.Clear();
            config.AllowedPairwiseCiphers.Set(1); // wpa allows tkip but wpa2 does not
            config.AllowedPairwiseCiphers.Set(2); // both allow ccmp

            // set grpup cyphers used in wpa2psk 
            config.AllowedGroupCiphers.Clear();
            config.AllowedGroupCiphers.Set(0);  // wep40 
            config.AllowedGroupCiphers.Set(1);  // wep104
            config.AllowedGroupCiphers.Set(2);  // tkip
            config.AllowedGroupCiphers.Set(3);  // ccmp

            // macAddress of preffered network. If null any network of SSID will be connected
            config.Bssid = null;

            // fully qualifed domain name; if null any domain can be used
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                config.Fqdn = null;

            // default false
            config.HiddenSSID = false;

            // These fields are set only on SDK 26 and later.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                config.HttpProxy = null;
                config.IsHomeProviderNetwork = false;
            }

            // options for https://developer.android.com/reference/android/net/wifi/WifiEnterpriseConfig
            if ((int)Android.OS.Build.VERSION.SdkInt >= 18)
            {
                // Nested inside the SDK 18 block, so these three fields are set only from SDK 23.
                // The remaining enterprise fields are set from SDK 18.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    config.EnterpriseConfig.AltSubjectMatch = "";
                    config.EnterpriseConfig.Plmn = "";
                    config.EnterpriseConfig.Realm = "";
                }
                config.EnterpriseConfig.AnonymousIdentity = "";
                config.EnterpriseConfig.Identity = "";
                config.EnterpriseConfig.Password = "";
                config.EnterpriseConfig.Phase2Method = Android.Net.Wifi.WifiPhase2Method.None; //GTC for wpa-peap
            }

            return config;

        }

        /// <summary>
        /// Finds the saved configuration, enables it and waits for the connection. It returns
        /// normally only when the quoted SSID is seen, or when it ends on an unknown SSID that the
        /// location conditions may be hiding. Every other outcome throws.
        /// </summary>
        private async Task EnableNetwork(string ssid,bool justTurnedOnWiFi)
        {
            var formattedSsid = "\"" + ssid + "\"";

            // The first saved configuration whose SSID equals the quoted name is used; if there
            // are duplicates, the later ones are ignored.
            var wifiConfiguration = _wifiManager?.ConfiguredNetworks?.FirstOrDefault(n => n.Ssid == formattedSsid);
            if (wifiConfiguration == null)
            {
                throw new System.Exception(string.Format(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError2), ssid));
            }

            // The second argument asks the manager to disable the other saved networks while
            // enabling this one.
            var enableNetwprkSuccess = _wifiManager?.EnableNetwork(wifiConfiguration.NetworkId, true);
            if (enableNetwprkSuccess == true)
            {

                Reconnect();
                var newSSID = GetConnectedWifiSSID();
                // The SSID is checked six times, with a one-second wait after each check. After
                // the loop, one more read is left unchecked and is judged by the code that
                // follows.
                for (var j = 0; j < 6; j++)
                {
                    if (newSSID == formattedSsid)
                        return;
                    await System.Threading.Tasks.Task.Delay(1000);
                    newSSID = GetConnectedWifiSSID();
                }
                // When location permission and service are satisfied, an empty or unknown SSID
                // means the device really is not on a network, so this throws at once. Otherwise
                // the SSID may simply be unreadable, and a second attempt follows.
                var locationConditionsSatisfy = await Pritarix.XF.Models.Hardware.WifiConnection.IsLocationServicesAndPermisionsConditionsSatisfy();
                if (locationConditionsSatisfy == true)
                {
                    if (newSSID == "<unknown ssid>" || string.IsNullOrEmpty(newSSID) || newSSID == "0x")
                        throw new System.Exception(string.Format(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError3), ssid));
                }

                newSSID = GetConnectedWifiSSID();

                // The second attempt repeats enable, reconnect and a further six-second poll.
                _wifiManager?.EnableNetwork(wifiConfiguration.NetworkId, true);

                newSSID = GetConnectedWifiSSID();
                Reconnect();

                newSSID = GetConnectedWifiSSID();

                for (var j = 0; j < 6; j++)
                {
                    if (newSSID == formattedSsid)
                        return;
                    await System.Threading.Tasks.Task.Delay(1000);
                    newSSID = GetConnectedWifiSSID();
                }
                string exMess;
                // An unknown SSID ends without error when location conditions are unmet, because
                // the connection cannot be confirmed either way. An empty or "0x" SSID gets the
                // same message as an unknown SSID, and any other SSID is reported together with
                // the requested one.
                if (newSSID == "<unknown ssid>")
                {
                    if (locationConditionsSatisfy == true)
                    {
                        throw new System.Exception(string.Format(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError3), ssid));
                    }
                    else
                        return;
                }
                else if (string.IsNullOrEmpty(newSSID) || newSSID == "0x")
                {
                    exMess = string.Format(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError3), ssid);
                }
                else
                    exMess = string.Format(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError4), ssid, newSSID);
                throw new System.Exception(exMess);
            }

            //failed connecting
            throw new System.Exception(string.Format(Internal.PritarixLibraryCultures.Localize(Resources.LibResources.ConnectToOpenWifiError5), wifiConfiguration?.NetworkId));

        }

        /// <summary>
        /// True when the GPS provider or the network provider is enabled. A query that throws
        /// counts as disabled for that provider.
        /// </summary>
        public bool CanGetLocation()
        {
            bool canGetLocation = true;
            LocationManager locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            bool isGpsEnabled = false, isNetworkEnabled = false;

            try
            {
                isGpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
            catch (System.Exception ex)
            {

            }

            try
            {
                isNetworkEnabled = locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
            catch (System.Exception ex)
            {

            }
            if (!isGpsEnabled && !isNetworkEnabled)
            {
                canGetLocation = false;
            }
            else
            {
                canGetLocation = true;
            }

            return canGetLocation;
        }

        /// <summary>
        /// Returns an empty string when all four connection-info fields hold exactly these values
        /// together. Otherwise it returns the SSID as the manager reports it, which is compared
        /// against quoted names elsewhere.
        /// </summary>
        public string GetConnectedWifiSSID()
        {
            var wifiInf = _wifiManager.ConnectionInfo;
            if (wifiInf.Frequency == -1 && wifiInf.LinkSpeed == -1 && wifiInf.BSSID == "00:00:00:00:00:00" && wifiInf.IpAddress == 0)
            {
                return "";
            }
            return wifiInf?.SSID;
        }
        public bool IsWifiCodeImplementedOrSupported()
        {

            // Uses the same SDK cutoff as CreateOpenWifiConfiguration, so a false result here
            // means ConnectToOpenWifi adds no configuration.
            if ((int)Android.OS.Build.VERSION.SdkInt > 28)
            {
                // SDK 29 does not work
                return false;
            }

            return true;

        }

    }

}
