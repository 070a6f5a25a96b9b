/*
 * Lets a WPF window hide into a Windows Forms tray icon and come back. The constructor loads the
 * tray menu from a XAML resource and wires menu, icon, window and application events.
 * MinimizeToTray shows the icon and hides the window. Restore, a left click or the first menu item
 * bring the window back. Dispose drops every subscription and runs when the window closes or the
 * application exits.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using Windows.Win32;

namespace Common.Utils;

public sealed class WindowTrayController : IDisposable
{
    private readonly Window _window;

    private readonly NotifyIcon _notifyIcon;

    private readonly System.Windows.Controls.ContextMenu _menu;

    private readonly Icon _icon;

    /// <summary>
    /// Holds the window state captured at the last visible minimize; until then it is Normal, the
    /// enum default.
    /// </summary>
    private WindowState _restoreState;

    private bool _disposed;

    public WindowTrayController(Window window)
    {
        this._window = window;

        // 优先用应用程序本身的图标；兜底再用系统图标的克隆（避免意外释放）
        this._icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly()!.Location)
                     ?? (Icon)SystemIcons.Application.Clone();

        // The menu comes from the CommonControls assembly; its first item must be the restore
        // entry and its second the exit entry, since both are reached by index here and in
        // Dispose.
        ResourceDictionary res = new()
        {
            Source = new("pack://application:,,,/CommonControls;component/TrayMenu.xaml")
        };

        this._menu = (System.Windows.Controls.ContextMenu)res["TrayContextMenu"];
        ((System.Windows.Controls.MenuItem)_menu.Items[0]).Click += this.OnRestoreClick;
        ((System.Windows.Controls.MenuItem)_menu.Items[1]).Click += this.OnExitClick;
        _menu.Opened += this.OnMenuOpened;

        // The tooltip takes only the first 63 characters of the title, so a 70-character title
        // loses its last 7.
        this._notifyIcon = new()
        {
            Icon = this._icon,
            Text = (window.Title.Length > 63) ? window.Title.Substring(0, 63) : window.Title,
        };
        this._notifyIcon.MouseClick += this.OnMouseClick;

        this._window.Closed += this.OnWindowClosed;
        this._window.IsVisibleChanged += this.OnWindowVisibilityChanged;
        System.Windows.Application.Current.Exit += this.OnApplicationExit;
    }

    private void OnRestoreClick(object sender, RoutedEventArgs args) => this.Restore();

    private void OnExitClick(object sender, RoutedEventArgs args) => this.Exit();

    private void OnMenuOpened(object sender, RoutedEventArgs args)
    {
        if (PresentationSource.FromVisual(this._menu) is
            System.Windows.Interop.HwndSource win)
        {
            Win32Api.SetForegroundWindow(new(win.Handle));
        }
    }

    public void MinimizeToTray()
    {
        this._window.Dispatcher.VerifyAccess();

        // The state is saved only while the window is visible, so a second call while already
        // hidden keeps the earlier state.
        if (this._window.IsVisible)
        {
            this._restoreState = this._window.WindowState;
        }

        this._notifyIcon.Visible = true;
        this._window.Hide();
    }

    public void Restore()
    {
        this._window.Dispatcher.Invoke(() =>
        {
            if (this._disposed)
            {
                return;
            }

            this._window.Show();
            // A window that was minimized before going to the tray comes back Normal rather than
            // minimized; Maximized is kept.
            this._window.WindowState = this._restoreState == WindowState.Minimized
                                           ? WindowState.Normal
                                           : this._restoreState;
            this._window.Activate();
            this._notifyIcon.Visible = false;
        });
    }

    private void Exit()
    {
        this._window.Dispatcher.Invoke(() => { System.Windows.Application.Current.Shutdown(); });
    }

    private void OnMouseClick(object sender, System.Windows.Forms.MouseEventArgs args)
    {
        if (args.Button == System.Windows.Forms.MouseButtons.Left)
        {
            this.Restore();
        }
        else if (args.Button == System.Windows.Forms.MouseButtons.Right)
        {
            this._window.Dispatcher.Invoke(() =>
            {
                // Headers are read again from application resources each time the menu opens;
                // FindResource throws if a key is missing.
                if (this._disposed) return;
                ((System.Windows.Controls.MenuItem)_menu.Items[0]).SetCurrentValue(System.Windows.Controls.HeaderedItemsControl.HeaderProperty, System.Windows.Application.Current.FindResource("Tray.OpenMainWindow"));
                ((System.Windows.Controls.MenuItem)_menu.Items[1]).SetCurrentValue(System.Windows.Controls.HeaderedItemsControl.HeaderProperty, System.Windows.Application.Current.FindResource("Tray.Exit"));
                this._menu.IsOpen = true;
            });
        }
    }

    private void OnWindowVisibilityChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
        if (this._window.IsVisible)
        {
            // Any path that makes the window visible, not only Restore, hides the tray icon.
            this._notifyIcon.Visible = false;
        }
    }

    private void OnWindowClosed(object sender, EventArgs args) => this.Dispose();

    private void OnApplicationExit(object sender, ExitEventArgs args) => this.Dispose();

    public void Dispose()
    {
        if (this._disposed)
        {
            return;
        }

        // _disposed is set first, so a later call from Closed, Exit or user code returns at once.
        this._disposed = true;

        this._window.Closed -= this.OnWindowClosed;
        this._window.IsVisibleChanged -= this.OnWindowVisibilityChanged;
        System.Windows.Application.Current.Exit -= this.OnApplicationExit;

        this._notifyIcon.MouseClick -= this.OnMouseClick;
        this._notifyIcon.Visible = false;
        this._notifyIcon.Dispose();

        this._menu.IsOpen = false;
        this._menu.Opened -= this.OnMenuOpened;
        ((System.Windows.Controls.MenuItem)this._menu.Items[0]).Click -= this.OnRestoreClick;
        ((System.Windows.Controls.MenuItem)this._menu.Items[1]).Click -= this.OnExitClick;

        this._icon.Dispose();
    }
}
