/*
 * Drives a simulated progress bar alongside a real asynchronous operation, and force-ends other
 * processes with a given name. SimulationProgressAsync starts a local loop that raises progress
 * toward 95 while the supplied operation runs. It stops that loop once the operation finishes and
 * only then reports 100. A shared pause event lets the caller hold the simulated progress without
 * affecting the operation.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Common.Structures;

namespace Common.Utils
{
    /// <summary>
    /// 进程
    /// </summary>
    public class ProcessUtil
    {
        public static async Task SimulationProgressAsync(
            Func<int, Task> reportProgress,
            Func<CancellationToken, Task> process,
            CancellationTokenSource cts,
            AsyncManualResetEvent pauseEvent = null)
        {
            // A default event that starts set means the progress loop never waits unless the
            // caller passes its own event.
            pauseEvent ??= new AsyncManualResetEvent(true);

            // With nothing to run, completion is reported at once and cts is not touched;
            // otherwise cts must not be null.
            if (process == null)
            {
                if (reportProgress != null)
                    await reportProgress(100).ConfigureAwait(false);
                return;
            }

            // A cancellation exception whose token was cancelled ends the method quietly, with no
            // 100 report. Other exceptions from process propagate once the loop has been stopped.
            try
            {
                // The progress loop has its own token, so it stops when process ends, and ends
                // before 100 is reported, without cancelling the caller's cts.
                using var progressCts = CancellationTokenSource.CreateLinkedTokenSource(cts.Token);
                var progressTask = SimulationProgress(reportProgress, pauseEvent, progressCts);
                // The operation gets the caller's token, while the loop uses the linked one.
                // Cancelling cts stops both, but cancelling progressCts stops only the loop.
                var processTask = process(cts.Token);
                try
                {
                    await processTask.ConfigureAwait(false);
                }
                finally
                {
                    // Runs even when the operation throws, so the progress loop is stopped and
                    // awaited before any exception leaves.
                    progressCts.Cancel();
                    await progressTask.ConfigureAwait(false);
                }

                // 100 is reported only after the loop task has ended, so no loop report can arrive
                // after it.
                if (reportProgress != null)
                    await reportProgress(100).ConfigureAwait(false);
            }
            catch (OperationCanceledException ex) when (ex.CancellationToken.IsCancellationRequested)
            {
            }


            // These parameters shadow the outer names, so cts here is the linked progress source.
            async Task SimulationProgress(
                Func<int, Task> reportProgress,
                AsyncManualResetEvent pauseEvent,
                CancellationTokenSource cts
            )
            {
                var progress = 0;
                // Cancellation is the normal way this loop ends. It is swallowed so the task
                // completes normally and the finally above can await it without throwing.
                try
                {
                    while (progress < 95)
                    {
                        cts.Token.ThrowIfCancellationRequested();
                        // While pauseEvent is reset the loop waits here, and cancellation still
                        // ends the wait.
                        await pauseEvent.WaitAsync(cts.Token).ConfigureAwait(false);
                        // Progress steps by 2 every 300 ms: 2, 4, …, 94, then 96 is clamped to 95.
                        // That is 48 reports over about 14 s, after which reports stop while the
                        // operation may still run.
                        progress = Math.Min(progress + 2, 95);
                        if (reportProgress != null) await reportProgress(progress).ConfigureAwait(false);

                        await Task.Delay(300, cts.Token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// 强制关闭具体进程名称的所有进程(若无，则跳过)
        /// </summary>
        /// <param name="processName"></param>
        public static void SafeKillProgressByName(string processName)
        {
            // Process objects are disposed: the current one at method end, and each match at the
            // end of its iteration.
            using var current = Process.GetCurrentProcess();
            var processId = current.Id;
            foreach (var p in Process.GetProcessesByName(processName))
            {
                using var process = p;
                // The current process is skipped by id, so a caller whose own process has this
                // name is not terminated.
                if (processId == p.Id)
                {
                    continue;
                }

                // Only Win32Exception, InvalidOperationException and NotSupportedException are
                // logged and skipped; any other exception stops the loop and propagates.
                try
                {
                    // A process that exited between enumeration and this check is skipped.
                    if (p.HasExited)
                    {
                        continue;
                    }

                    p.Kill(); // 关闭进程
                    // Waits at most 1000 ms and ignores the result, so the method moves on even if
                    // the process has not exited yet.
                    p.WaitForExit(1000); // 等待进程退出
                }
                catch (Exception ex) when (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException || ex is NotSupportedException)
                {
                    // 记录失败原因
                    Console.WriteLine($"终止进程 {p.Id} 失败: {ex.Message}");
                }
            }
        }
    }
}
