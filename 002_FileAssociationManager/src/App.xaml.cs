/*
 * With no command-line arguments the application shuts down at once. Otherwise it opens a WCF
 * named-pipe host for RpcService so another process can send it commands, then shows the file
 * association window. On exit the host is closed, or aborted if it is faulted or if closing
 * throws.
 */
using System;
using System.ServiceModel;
using System.Windows;

using FileAssociationManager.Services;
using FileAssociationManager.Views;

using Common.Utils;

using RpcCommon.Interfaces;

namespace FileAssociationManager;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    private ServiceHost? _serviceHost = null;

    protected override void OnStartup(StartupEventArgs e)
    {
        // Without arguments no window is shown and no pipe host is opened, so the program ends.
        if (e.Args.Length == 0)
        {
            Shutdown();
            return;
        }
        // Set before the window exists, so closing the main window ends the process.
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        // 创建一个启动 WcfRpcService 的宿主
        if (_serviceHost == null)
        {
            _serviceHost = new ServiceHost(typeof(RpcService));
            _serviceHost.AddServiceEndpoint(typeof(IRpcService), new NetNamedPipeBinding(), "net.pipe://localhost/RpcService");
            _serviceHost.Open();
        }
        Current.MainWindow = new FileAssociationView();
        Current.MainWindow.Show();
		base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        try
        {
            // Calling Close on a faulted host would throw, so that state goes straight to Abort.
            if (_serviceHost?.State != CommunicationState.Faulted)
                _serviceHost?.Close();
            else
                _serviceHost.Abort();
        }
        catch (Exception)
        {
            _serviceHost?.Abort();
        }
		base.OnExit(e);
    }
}
