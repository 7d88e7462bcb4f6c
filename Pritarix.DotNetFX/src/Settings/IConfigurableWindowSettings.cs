/*
 * Settings contract, extending IBaseSettings, that stores a window's placement: the
 * WindowPositionned flag, top-left location, size and window state.
 */
using System.Windows;
using Pritarix.Standard.Settings;

namespace Pritarix.DotNetFX.Settings
{
    public interface IConfigurableWindowSettings : IBaseSettings
    {
        bool WindowPositionned
        {
            get;
            set;
        }

        Point WindowLocation
        {
            get;
            set;
        }

        Size WindowSize
        {
            get;
            set;
        }

        WindowState WindowState
        {
            get;
            set;
        }
    }
}
