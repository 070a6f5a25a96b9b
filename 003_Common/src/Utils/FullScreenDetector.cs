/*
 * Decides whether the foreground window is full screen through a chain of checks, each of which
 * returns false on failure. The window rectangle must match its nearest monitor, its client area
 * must match the window, and its thread must differ from that of the window at the work area's
 * top-left. The final answer comes from whether attaching that thread's input to the foreground
 * thread fails with ERROR_INVALID_PARAMETER. The user32 imports and the three structs exist only
 * to support these calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Common.Utils
{
    public static class FullScreenDetector
    {
        private const uint MONITOR_DEFAULTTONEAREST = 0x00000002;
        private const uint ERROR_INVALID_PARAMETER = 0x00000057;
        private const uint SPI_GETWORKAREA = 0x00000030;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref RECT pvParam, uint fWinIni);

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(POINT pt);

        /// <summary>
        /// 判断前台窗口是否全屏
        /// </summary>
        public static bool IsFullScreen()
        {
            var hwnd = GetForegroundWindow();
            if (hwnd == IntPtr.Zero) return false;

            if (!GetWindowRect(hwnd, out var windowRect)) return false;
            var bounds = windowRect.ToRectangle();

            var monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor == IntPtr.Zero) return false;

            // cbSize must be set to the struct size before GetMonitorInfo, which reads it to know
            // which structure it was given.
            var monitorInfo = new MONITORINFO { cbSize = (uint)Marshal.SizeOf(typeof(MONITORINFO)) };
            if (!GetMonitorInfo(monitor, ref monitorInfo)) return false;

            var monitorBounds = monitorInfo.rcMonitor.ToRectangle();
            // Each edge and dimension gets a 1-pixel tolerance. Example on a 1920×1080 monitor at
            // (0,0): a window at (0,0) sized 1920×1040 is off by 40 in height, so the method
            // returns false.
            var coversMonitor = Math.Abs(bounds.Width - monitorBounds.Width) <= 1 &&
                                Math.Abs(bounds.Height - monitorBounds.Height) <= 1 &&
                                Math.Abs(bounds.X - monitorBounds.X) <= 1 &&
                                Math.Abs(bounds.Y - monitorBounds.Y) <= 1;
            if (!coversMonitor) return false;

            //客户区与窗口大小一致（无边框）
            if (GetClientRect(hwnd, out var clientRect))
            {
                var client = clientRect.ToRectangle();
                // Allows 2 pixels per dimension. If GetClientRect itself fails, this check is
                // skipped rather than failing the result.
                var borderless = Math.Abs(client.Width - bounds.Width) <= 2 &&
                                 Math.Abs(client.Height - bounds.Height) <= 2;
                if (!borderless) return false;
            }

            // GetShellWindow here is the private helper below, not the user32 function of the same
            // name; it gives IntPtr.Zero when the work area cannot be read.
            var shellThreadId = GetWindowThreadProcessId(GetShellWindow(), out _);
            var foregroundThreadId = GetWindowThreadProcessId(hwnd, out _);
            // A foreground window owned by the same thread as the sampled window is treated as not
            // full screen.
            if (shellThreadId == foregroundThreadId) return false;

            var attached = AttachThreadInput(shellThreadId, foregroundThreadId, true);
            // The error code is read right after the call, and only when it failed; SetLastError
            // is enabled for this import alone.
            var error = attached ? 0u : (uint)Marshal.GetLastWin32Error();
            // A successful attach is undone straight away, so the two input queues do not stay
            // joined.
            if (attached) AttachThreadInput(shellThreadId, foregroundThreadId, false);
            // True only when the attach failed with ERROR_INVALID_PARAMETER; a successful attach
            // or any other error gives false.
            return error == ERROR_INVALID_PARAMETER;
        }

        private static IntPtr GetShellWindow()
        {
            try
            {
                var workArea = default(RECT);
                if (SystemParametersInfo(SPI_GETWORKAREA, 0, ref workArea, 0))
                {
                    // Samples the window 10 pixels in from the work area's top-left corner. The
                    // empty catch makes any interop failure fall through to IntPtr.Zero.
                    return WindowFromPoint(new POINT { X = workArea.Left + 10, Y = workArea.Top + 10 });
                }
            }
            catch
            {
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The field order matches the native Left, Top, Right, Bottom layout. ToRectangle turns
        /// edges into position and size; for example, (10,20,110,70) gives X 10, Y 20, width 100
        /// and height 50.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public Rectangle ToRectangle() => Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }

        /// <summary>
        /// Sequential layout keeps the field order the native call expects; rcWork and dwFlags are
        /// filled in but not read here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MONITORINFO
        {
            public uint cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        private struct POINT
        {
            public int X;
            public int Y;
        }
    }
}
