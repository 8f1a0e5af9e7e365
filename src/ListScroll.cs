/*
 * Attached property IsEnabled: once it is set true on an ItemsControl, the control's ScrollViewer
 * scrolls to the end after each change to its items.
 */
namespace ralletia
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;

    internal class ListScroll
    {
        /// <summary>
        /// Defaults to false; each change runs OnIsEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ListScroll), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(ListScroll.OnIsEnabledChanged)));

        public static bool GetIsEnabled(ItemsControl d)
        {
            return (bool) d.GetValue(IsEnabledProperty);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool newValue = (bool) d.GetValue(IsEnabledProperty);
            ItemsControl lvBaseLog = d as ItemsControl;
            // Other element types are ignored.
            if (lvBaseLog != null)
            {
                // Only a change to true hooks anything, and setting false removes nothing.
                if (newValue)
                {
                    // Each Loaded event replaces the CollectionChanged handler of the load before,
                    // so a control that loads more than once keeps one.
                    NotifyCollectionChangedEventHandler scroll = null;
                    lvBaseLog.Loaded += delegate (object ss, RoutedEventArgs ee)
                    {
                        // The ScrollViewer is looked up on load; if none is found, that load hooks
                        // no scrolling.
                        ScrollViewer child = WpfTreeHelper.FindChild<ScrollViewer>(lvBaseLog);
                        if (child != null)
                        {
                            ((INotifyCollectionChanged)lvBaseLog.Items).CollectionChanged -= scroll;
                            scroll = delegate (object sss, NotifyCollectionChangedEventArgs eee)
                            {
                                // Runs for every kind of change, removals and clears included.
                                child.ScrollToEnd();
                            };
                            ((INotifyCollectionChanged)lvBaseLog.Items).CollectionChanged += scroll;
                        }
                    };
                }
            }
        }

        public static void SetIsEnabled(ItemsControl d, bool value)
        {
            d.SetValue(IsEnabledProperty, value);
        }
    }
}
