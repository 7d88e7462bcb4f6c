/*
 * The Win32 handle of a WPF window as a Windows Forms IWin32Window, so a Windows Forms dialog can
 * be shown as the window's child. IsValid tells whether the window has a handle yet.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Pritarix.DotNetFX.NativeApis
{
    public class Win32WindowHandle : System.Windows.Forms.IWin32Window
    {
        public Win32WindowHandle(Window window)
        {
            if (window != null)
                Handle = new WindowInteropHelper(window).Handle;
        }

        public IntPtr Handle { get; }

        public bool IsValid()
        {
            return Handle != IntPtr.Zero;
        }
    }
}
