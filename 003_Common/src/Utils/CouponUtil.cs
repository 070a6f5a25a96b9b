/*
 * Runs two timer-driven countdowns that report the remaining time through IProgress. One counts a
 * fixed span down by a fixed step; the other counts toward a wall-clock end time. Both raise the
 * report interval to at least 25 ms and end quietly on cancellation instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Utils
{
    public class CouponUtil
    {
        /// <summary>
        /// 开始倒计时
        /// </summary>
        /// <param name="initial"></param>
        /// <param name="progress">回调倒计时进度</param>
        /// <param name="cancellationToken"></param>
        /// <param name="interval">回调频率（毫秒）：至少25豪秒。</param>
        /// <param name="isRepeat">是否不停的重新计时</param>
        public static async Task CountdownAsync(
            TimeSpan initial,
            IProgress<TimeSpan> progress,
            CancellationToken cancellationToken = default,
            int interval = 1000,        //回调频率
            bool isRepeat = false)      //是否从头开始计时
        {
            interval = interval < 25 ? 25 : interval;

            var remaining = initial;
            progress?.Report(remaining); // 初始进度
            // Example with initial 2.5 s and interval 1000 ms: it reports 2.5 s, 1.5 s and 0.5 s,
            // then 0, because the step to -0.5 s is clamped, and the loop ends. An initial value
            // of zero or less is reported once and the method returns.
            while (remaining > TimeSpan.Zero)
            {
                try
                {
                    await Task.Delay(interval, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop with no final report and without an exception
                    // reaching the caller.
                    break;
                }

                remaining -= TimeSpan.FromMilliseconds(interval);
                // With isRepeat, the countdown resets to initial instead of stopping, so it only
                // ends through cancellation; the reset value is reported in place of zero.
                if (remaining < TimeSpan.Zero || remaining == TimeSpan.Zero) remaining = isRepeat ? initial : TimeSpan.Zero;
                progress?.Report(remaining);
            }
        }

        /// <summary>
        /// 倒计时到指定时间点（本地或 UTC）
        /// </summary>
        public static async Task CountdownToEndTimeAsync(
            DateTime endTime,
            IProgress<TimeSpan> progress,
            CancellationToken cancellationToken = default,
            int interval = 1000,        //回调频率
            Action completed = null)    //结束回调
        {
            interval = interval < 25 ? 25 : interval;

            // Only Local values are converted; Utc and Unspecified values are both treated as UTC.
            var endTimeUtc = endTime.Kind == DateTimeKind.Local ? endTime.ToUniversalTime() : endTime;
            var tick = TimeSpan.FromMilliseconds(interval);
            while (true)
            {
                var now = DateTime.UtcNow;
                // The remaining time is recomputed from the clock on each pass, so delays that run
                // long do not add up as drift.
                var remaining = endTimeUtc - now;
                if (remaining <= TimeSpan.Zero)
                {
                    progress?.Report(TimeSpan.Zero);
                    // Task.Yield makes the rest of the method continue asynchronously before
                    // completed runs. completed is not called when the loop ends through
                    // cancellation.
                    await Task.Yield(); //释放当前执行位置
                    completed?.Invoke();
                    break;
                }

                progress?.Report(remaining);

                // Example: with 300.4 ms left and a 1000 ms tick, the wait is 301 ms, so the next
                // pass sees zero or less and finishes.
                try
                {
                    //最后一次不足 tick 时，等剩余时间一次完成
                    // 向上取整到毫秒：Task.Delay 截断不足 1 毫秒的部分
                    await Task.Delay(remaining < tick ? TimeSpan.FromMilliseconds(Math.Ceiling(remaining.TotalMilliseconds)) : tick, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }
    }
}
