/*
 * Brings an already open window of a given kind back to the front instead of opening a duplicate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Common.Utils;

public class WindowUtil
{
    /// <summary>
    /// Runs on the application's dispatcher; if a T is already open it is restored and activated,
    /// otherwise a new one is built with its parameterless constructor and shown.
    /// </summary>
    public static void ShowSingle<T>() where T : Window, new()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (!IsOpenWindow<T>())
            {
                new T().Show();
            }
        });
    }

    public static bool IsOpenWindow<T>(Func<T, bool>? filter = null) where T : Window
    {
        var window = (filter == null)
                         ? Application.Current.Windows.OfType<T>().FirstOrDefault()
                         : Application.Current.Windows.OfType<T>().FirstOrDefault(filter);

        if (window != null)
        {
            // SW_NORMAL also returns a maximized window to its normal size, not only a minimized
            // one.
            var hwnd = new WindowInteropHelper(window).Handle;
            // 确保窗口可见
            Windows.Win32.Win32Api.ShowWindowAsync(new(hwnd), Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD.SW_NORMAL);
            // 激活窗口并置于前台
            Windows.Win32.Win32Api.SetForegroundWindow(new(hwnd));
            return true;
        }
        return false;
    }

    public static bool IsOpenUserControl<T>() where T : System.Windows.Controls.UserControl
    {
        foreach (var win in Application.Current.Windows.OfType<Window>())
        {
            // Only a window whose Content is a Border holding the control directly counts; a T
            // placed anywhere else is not found.
            if (win.Content is System.Windows.Controls.Border border && border.Child is T)
            {
                var hwnd = new WindowInteropHelper(win).Handle;
                Windows.Win32.Win32Api.ShowWindowAsync(new(hwnd), Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD.SW_NORMAL);
                Windows.Win32.Win32Api.SetForegroundWindow(new(hwnd));
                return true;
            }
        }
        return false;
    }
}
