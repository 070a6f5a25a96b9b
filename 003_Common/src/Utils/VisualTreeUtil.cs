/*
 * Searches WPF visual trees for elements of a given type, either beneath one element or across
 * every window of the current application.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Common.Utils
{
    /// <summary>
    /// 视觉树工具
    /// </summary>
    public class VisualTreeUtil
    {
        /// <summary>
        /// 判断当前应用的窗口中是否(包含)指定类型的子元素
        /// </summary>
        /// <typeparam name="T">子元素类型(包含继承)</typeparam>
        /// <returns>是否包含</returns>
        public static bool AnyOfType<T>() where T : DependencyObject
        {
            // Reads Application.Current.Windows, so it must run on the application's UI thread; it
            // stops at the first window that contains a match.
            return Application.Current.Windows.Cast<Window>()
                .Any(window => FindDescendant<T>(window) != null);
        }

        /// <summary>
        /// 查找给定可视化元素中第一个指定类型的子元素
        /// </summary>
        public static T FindDescendant<T>(DependencyObject parent) where T : DependencyObject
        {
            if (null == parent) return null;
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // The search is depth-first: each child is tested before its own subtree, and the
                // first match in that order is returned. parent itself is never tested, and a null
                // parent gives null.
                if (child is T t) return t;

                var result = FindDescendant<T>(child);
                if (null != result) return result;
            }

            return null;
        }
    }
}
