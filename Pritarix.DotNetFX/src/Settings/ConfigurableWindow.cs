/*
 * Window that keeps its placement in the IConfigurableWindowSettings that the derived window
 * gives from CreateSettings (none by default): a stored placement is applied when the window is initialized, and
 * the window's location, size and state are stored when it closes.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Pritarix.DotNetFX.Settings
{
    public class ConfigurableWindow : Window
    {
        private IConfigurableWindowSettings _settings;

        protected virtual IConfigurableWindowSettings CreateSettings()
        {
            return null;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            _settings = CreateSettings();

            if (_settings?.WindowPositionned == true)
            {
                Left = _settings.WindowLocation.X;
                Top = _settings.WindowLocation.Y;
                Width = _settings.WindowSize.Width;
                Height = _settings.WindowSize.Height;
                WindowState = _settings.WindowState;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (e.Cancel || _settings == null)
                return;

            Rect bounds = RestoreBounds;
            _settings.WindowLocation = bounds.Location;
            _settings.WindowSize = bounds.Size;
            _settings.WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
            _settings.WindowPositionned = true;
        }
    }
}
