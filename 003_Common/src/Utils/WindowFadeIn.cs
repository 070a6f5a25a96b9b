/*
 * Defines attached properties that make a Window slide in from the right into the bottom-right
 * corner of the work area when it loads. Setting FadeIn to true hooks the window's Loaded event.
 * The handler then positions the window and animates a TranslateTransform over Duration
 * milliseconds.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Common.Utils
{
    public static class WindowFadeIn
    {
        /// <summary>
        /// Only a change to true on a Window has an effect; setting it back to false does not
        /// unhook the handler.
        /// </summary>
        public static readonly DependencyProperty FadeInProperty =
            DependencyProperty.RegisterAttached("FadeIn", typeof(bool), typeof(WindowFadeIn),
                new PropertyMetadata(false, OnStatusChanged));

        /// <summary>
        /// Duration defaults to 1000 ms and is read when the window loads, so later changes do not
        /// affect an animation already started.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.RegisterAttached("Duration", typeof(double), typeof(WindowFadeIn),
                new PropertyMetadata(1000d));

        private const int Gap = 10; //弹窗距离右下角的距离

        private static void OnStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && d is Window window)
            {
                // Removing before adding keeps a single Loaded handler if FadeIn is set to true
                // more than once.
                window.Loaded -= WindowOnLoaded;
                window.Loaded += WindowOnLoaded;
                // When the window closes, this handler drops the Loaded subscription.
                window.Closed += (sender, eventArgs) => { window.Loaded -= WindowOnLoaded; };
            }
        }

        public static void SetDuration(DependencyObject element, double value)
        {
            element.SetValue(DurationProperty, value);
        }

        public static double GetDuration(DependencyObject element)
        {
            return (double)element.GetValue(DurationProperty);
        }

        private static void WindowOnLoaded(object sender, RoutedEventArgs e)
        {
            var window = sender as Window;
            if (window == null) return;

            // An existing TranslateTransform is reused; any other RenderTransform is replaced.
            var transform = window.RenderTransform as TranslateTransform;
            if (transform == null)
            {
                transform = new TranslateTransform();
                window.RenderTransform = transform;
            }

            var width = window.ActualWidth;
            var height = window.ActualHeight;
            // Before layout the size can still be zero, so the handler is queued again at Render
            // priority and retried until the window has a size.
            if (width <= 0 || height <= 0)
            {
                window.Dispatcher.BeginInvoke(new Action(() => { WindowOnLoaded(sender, e); }),
                    System.Windows.Threading.DispatcherPriority.Render);
            }
            else
            {
                var workingArea = SystemParameters.WorkArea;

                // Example: with work area right 1920 and bottom 1040 and a 300×200 window, Left =
                // 1920 - 300 - 10 = 1610 and Top = 1040 - 200 - 10 = 830.
                var x = workingArea.Right - width - Gap;

                var startY = workingArea.Bottom - height - Gap;

                window.Left = x;
                window.Top = startY;

                // Starting the offset at width + Gap, here 310, puts the content at 1610 + 310 =
                // 1920, the work area's right edge. It then animates to 0 with ease-out.
                transform.X = width + Gap;
                transform.Y = 0;

                var slideIn = new DoubleAnimation
                {
                    From = transform.X,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(GetDuration(window)),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
                };
                transform.BeginAnimation(TranslateTransform.XProperty, slideIn);
            }
        }

        public static void SetFadeIn(DependencyObject element, bool value)
        {
            element.SetValue(FadeInProperty, value);
        }

        public static bool GetFadeIn(DependencyObject element)
        {
            return (bool)element.GetValue(FadeInProperty);
        }
    }
}
