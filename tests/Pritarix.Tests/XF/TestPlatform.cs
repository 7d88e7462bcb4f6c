using Pritarix.AtomDownloaderHost;

namespace Pritarix.Tests.XF
{
    /// <summary>
    /// The desktop host's Xamarin.Forms platform (stubs/AtomDownloaderHost), on a UI thread of its own,
    /// for the 010 view models that tests use off a device.
    /// </summary>
    internal static class TestPlatform
    {
        public static void Init()
        {
            Xamarin.Forms.Device.PlatformServices = new DesktopPlatformServices(new UiThread(), _ => { }, () => { });
        }
    }
}
