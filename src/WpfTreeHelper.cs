/*
 * A depth-first, pre-order search of the WPF visual tree that returns the first descendant of type
 * T, or null.
 */
namespace ralletia
{
    using System.Windows;
    using System.Windows.Media;

    internal class WpfTreeHelper
    {
        /// <summary>
        /// 在可视树中查找第一个指定类型的子元素
        /// </summary>
        /// <typeparam name="T">指定类型</typeparam>
        /// <param name="node">起始节点</param>
        /// <returns>指定类型，或 null</returns>
        public static T FindChild<T>(DependencyObject node) where T : DependencyObject
        {
            // A null start node gives null instead of an exception.
            if (node == null)
            {
                return null;
            }
            T result = null;
            int count = VisualTreeHelper.GetChildrenCount(node);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(node, i);
                // The start node itself is never tested. A match deep inside an earlier child wins
                // over a direct child further on: with children [Border containing a TextBox,
                // TextBox], the TextBox inside the Border is returned.
                if (child is T)
                {
                    result = (T)child;
                    break;
                }
                else
                {
                    result = FindChild<T>(child);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }
    }
}
