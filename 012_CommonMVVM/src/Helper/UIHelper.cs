using System.Windows;
using System.Windows.Media;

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
        public static DependencyObject FindChild(this DependencyObject parent, string childName)
        {
            if (parent == null || string.IsNullOrEmpty(childName))
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement element && element.Name == childName)
                    return child;

                DependencyObject found = FindChild(child, childName);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Returns the first descendant of parent of type T (depth first), or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;

                T foundInChild = FindChild<T>(child);
                if (foundInChild != null)
                    return foundInChild;
            }

            return null;
        }

        /// <summary>
        /// Returns the nearest ancestor of child of type T in the visual tree, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);

            return parent as T;
        }
    }
}
