using System.Threading;
using System.Threading.Tasks;

namespace Common.Structures;

/// <summary>
/// 支持取消的异步手动重置事件（Manual Reset Event）
/// 适用于需要“等待开关”场景，如暂停下载、继续下载等
/// 提供异步等待（WaitAsync）、设置信号（Set）、重置（Reset）能力。
/// 支持取消令牌，避免阻塞。
/// </summary>
public class AsyncManualResetEvent
{
    private volatile TaskCompletionSource<bool> _tcs = new();

    public AsyncManualResetEvent(bool initialState = true)
    {
        // 初始化状态
        if (initialState)
            this._tcs.TrySetResult(true);
    }

    /// <summary>
    /// 可取消的异步等待信号
    /// </summary>
    public async Task WaitAsync(CancellationToken cancellationToken = default)
    {
        // Captured once, so a later Reset cannot swap the task this call awaits.
        var waiter = this._tcs;
        // The token cancels only this wait, not the shared task of the event and its other waiters.
        var cancelled = new TaskCompletionSource<bool>();
        using var registration = cancellationToken.Register(() => cancelled.TrySetCanceled(cancellationToken));
        await await Task.WhenAny(waiter.Task, cancelled.Task).ConfigureAwait(false);
    }

    /// <summary>
    /// 设置信号，允许所有等待继续执行
    /// </summary>
    public void Set()
    {
        // Calling Set when already set has no effect.
        this._tcs.TrySetResult(true);
    }

    /// <summary>
    /// 重置信号，使后续 WaitAsync 阻塞直到再次 Set
    /// </summary>
    public void Reset()
    {
        // A pending signal is left in place, so repeated Reset calls keep existing waiters on the
        // same task.
        if (this._tcs.Task.IsCompleted)
            this._tcs = new TaskCompletionSource<bool>();
    }

    /// <summary>
    /// 当前是否处于已设置状态
    /// </summary>
    public bool IsSet => this._tcs.Task.IsCompleted && !this._tcs.Task.IsCanceled;
}
