using System;
using System.Windows;
using System.Windows.Media;

namespace CSM.Common
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// The first visual descendant of type T that matches the predicate, depth first, or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, Func<T, bool> predicate) where T : DependencyObject
        {
            if (parent == null)
                return null;

            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match && predicate(match))
                    return match;

                var found = FindChild(child, predicate);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
