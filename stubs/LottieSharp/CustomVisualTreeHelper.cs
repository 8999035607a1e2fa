// Stand-in for LottieSharp's visual tree helper: the descendants of an element of a type, in the
// order the visual tree holds them, depth first.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace LottieSharp.WPF
{
    public static class CustomVisualTreeHelper
    {
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T descendant in FindChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
