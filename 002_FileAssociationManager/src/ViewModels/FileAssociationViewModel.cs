/*
 * Drives the association prompt: loading the window starts a ten-second countdown that updates
 * Second, and if it ends uncancelled while RepairStaus is set, the setting is enabled and the
 * window closes. Sure applies the setting at once, and every close path cancels the countdown.
 */
using System;
using System.Threading;
using System.Windows;

using CommunityToolkit.Mvvm.Input;

using Common.Models;
using Common.Utils;

using Common.Stores;

using Prism.Mvvm;

namespace FileAssociationManager.ViewModels;

public partial class FileAssociationViewModel : BindableBase
{
    private bool _repairStaus = true;
    public bool RepairStaus 
    {
        get => _repairStaus;
        set => SetProperty(ref _repairStaus, value); 
    }

    CancellationTokenSource _cancellationTokenSource = null!;

    /// <summary>
    /// windows窗口关闭后会触发该命令
    /// </summary>
    [RelayCommand]
    private void Unloaded()
    {
        _cancellationTokenSource?.Cancel();
    }

    /// <summary>
    /// windows窗口加载后会触发该命令
    /// </summary>
    [RelayCommand]
    private void Loaded()
    {
        RepairStaus = true;
        _cancellationTokenSource = new CancellationTokenSource();
        var time = TimeSpan.FromSeconds(10);
        CouponUtil.CountdownAsync(time, new Progress<TimeSpan>(s => Second = s.Seconds), _cancellationTokenSource.Token)
            .ContinueWith(_ =>
            {
                // The continuation runs whether the countdown finished or was cancelled, so this
                // check stops a window already closed by Close, Sure or unload from enabling the
                // association afterwards.
                if(_cancellationTokenSource.IsCancellationRequested) return;
                if(RepairStaus)
                {
                    EnableAssociation();
                    // The continuation may run off the UI thread, so the window is closed through
                    // the dispatcher.
                    Application.Current.Dispatcher.Invoke(Close);
                }
            });
    }

    int _second;
    public int Second 
    {
        get => _second;
        set => SetProperty(ref _second, value);
    }

    [RelayCommand]
    private void Close()
    {
        _cancellationTokenSource?.Cancel();
        Application.Current.MainWindow?.Close();
    }

    [RelayCommand]
    private void Sure()
    {
        if(RepairStaus)
            EnableAssociation();
        Close();
    }

    [RelayCommand]
    private void NotShowRecently()
    {
        LocalStore.Instance.Set<DateTime>("DisplayTime", DateTime.Now, TimeSpan.FromDays(3));
        Close();
    }

    private void EnableAssociation()
    {
        // Fetches or creates the Setting entry as an AppSettingInfo and passes a callback that
        // sets IsAssociated to true.
        LocalStore.Instance.GetOrCreate("Setting", () => new AppSettingInfo(), (p) => p.IsAssociated = true);
    }
}
