/*
 * Refresh blocks until the element's dispatcher runs an empty delegate queued at Render priority,
 * so pending work queued at higher priority is processed first.
 */
using System.Windows;
using System.Windows.Threading;

namespace Pritarix.AtomDownloader.WPF.UserControls
{
    public static class UIExtensionMethods
    {
        private static readonly System.Action EmptyDelegate = delegate () { };

        public static void Refresh(this UIElement uiElement)
        {
          uiElement.Dispatcher.Invoke(
            DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
