// Stand-in for the source that the Microsoft.Windows.CsWin32 generator writes into Common (class
// name Win32Api), which no registry here serves: the user32 calls that WindowUtil and
// WindowTrayController make, and nothing more.
using System;
using System.Runtime.InteropServices;

namespace Windows.Win32
{
    internal static class Win32Api
    {
        [DllImport("USER32.dll", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(Foundation.HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindowAsync(Foundation.HWND hWnd, UI.WindowsAndMessaging.SHOW_WINDOW_CMD nCmdShow);
    }
}

namespace Windows.Win32.Foundation
{
    internal readonly struct HWND
    {
        internal readonly IntPtr Value;

        internal HWND(IntPtr value) => this.Value = value;
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    internal enum SHOW_WINDOW_CMD
    {
        SW_NORMAL = 1,
    }
}
