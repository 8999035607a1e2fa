using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Common.MVVM.Helper
{
    /// <summary>
    /// Looks up elements in the visual tree.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Returns the first descendant of parent whose Name is childName (depth first), or null.
        /// </summary>
        public static FrameworkElement FindChild(this DependencyObject parent, string childName)
        {
            if (parent == null || string.IsNullOrEmpty(childName))
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement element && element.Name == childName)
                    return element;

                FrameworkElement found = FindChild(child, childName);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Returns the nearest ancestor of child that is a T, or null. Content elements (a Run in a
        /// TextBlock, say) are climbed through the logical tree.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }

            return parent as T;
        }

        /// <summary>
        /// Returns the nearest ancestor of child that is a TControl whose DataContext is a
        /// TDataContext, or null.
        /// </summary>
        public static FrameworkElement FindParent<TControl, TDataContext>(this DependencyObject child)
            where TControl : FrameworkElement
        {
            var parent = GetParent(child);
            while (parent != null && !(parent is TControl control && control.DataContext is TDataContext))
            {
                parent = GetParent(parent);
            }

            return parent as FrameworkElement;
        }

        /// <summary>
        /// Returns the first descendant of parent (depth first) that is a TControl whose DataContext
        /// is a TDataContext, or null.
        /// </summary>
        public static FrameworkElement FindChild<TControl, TDataContext>(this DependencyObject parent)
            where TControl : FrameworkElement
        {
            return parent == null ? null : FindChild<TControl, TDataContext>(parent, (_, _) => true);
        }

        /// <summary>
        /// Returns the first descendant of parent that is a T (depth first), or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;

                T foundBelow = FindChild<T>(child);
                if (foundBelow != null)
                    return foundBelow;
            }

            return null;
        }

        /// <summary>
        /// Waits until an element of the program's windows is a TControl whose DataContext is a
        /// TDataContext that the predicate accepts, and gives it; null when none appears within
        /// the timeout (in milliseconds). The windows are searched on the UI thread, again every
        /// tenth of a second.
        /// </summary>
        public static async Task<TControl> FindChildAsync<TControl, TDataContext>(Func<TDataContext, TControl, bool> predicate, int timeout)
            where TControl : FrameworkElement
        {
            var application = Application.Current;
            if (application == null)
                return null;

            var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (true)
            {
                var found = await application.Dispatcher.InvokeAsync(() =>
                {
                    foreach (Window window in application.Windows)
                    {
                        var control = FindChild(window, predicate);
                        if (control != null)
                            return control;
                    }

                    return null;
                });

                if (found != null || DateTime.UtcNow >= deadline)
                    return found;

                await Task.Delay(100).ConfigureAwait(false);
            }
        }

        private static TControl FindChild<TControl, TDataContext>(DependencyObject parent, Func<TDataContext, TControl, bool> predicate)
            where TControl : FrameworkElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is TControl control && control.DataContext is TDataContext dataContext && predicate(dataContext, control))
                    return control;

                TControl foundBelow = FindChild(child, predicate);
                if (foundBelow != null)
                    return foundBelow;
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
                return null;

            return child is Visual || child is Visual3D ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
        }
    }
}
