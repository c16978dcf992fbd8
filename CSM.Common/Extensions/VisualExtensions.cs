using System;
using System.Windows;
using System.Windows.Media;

namespace CSM.Common.Extensions
{
    public static class VisualExtensions
    {
        /// <summary>
        /// True when the window was opened with ShowDialog and is still showing as a dialog.
        /// WPF keeps this in a private field.
        /// </summary>
        public static bool IsModal(this Window window)
        {
            var field = typeof(Window).GetField("_showingAsDialog",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return field != null && (bool)field.GetValue(window);
        }

        /// <summary>
        /// The named template part; throws when the template lacks it or it is of another type.
        /// </summary>
        public static T GetByName<T>(this FrameworkTemplate template, string name, FrameworkElement templatedParent)
            where T : class
        {
            if (template == null)
                throw new InvalidOperationException($"{templatedParent.GetType().Name} has no template, so it has no {name}.");

            var part = template.FindName(name, templatedParent);
            var typed = part as T;
            if (typed == null)
            {
                throw new InvalidOperationException(part == null
                    ? $"The template of {templatedParent.GetType().Name} must provide {name}."
                    : $"{name} in the template of {templatedParent.GetType().Name} must be a {typeof(T).Name}.");
            }
            return typed;
        }

        /// <summary>
        /// The first visual descendant of type T with that name, depth first, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : DependencyObject
        {
            return VisualTreeHelperEx.FindChild<T>(parent, c => (c as FrameworkElement)?.Name == name);
        }

        public static double GetPixelsPerDip(this Visual visual)
        {
            return VisualTreeHelper.GetDpi(visual).PixelsPerDip;
        }

        /// <summary>
        /// The transform from device-independent units to device pixels of the visual's window;
        /// identity while it has none.
        /// </summary>
        public static Matrix GetTransformToDevice(this Visual visual)
        {
            var source = PresentationSource.FromVisual(visual);
            return source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }
    }
}
