/*
 * Attached properties that remove GridView columns marked not visible from a ListView. Setting
 * IsAttached to true on a ListView binds a private View property to the list's own View, filters
 * the columns once at once, and filters again each time the list gets a new view. Changing
 * IsVisible later has no callback here, and removed columns are not put back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CSM.Controls
{
    public class GridViewColumnVisibilityManager
    {
        /// <summary>
        /// Defaults to true, so only columns explicitly set to false are removed.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached(
                "IsVisible", typeof(bool), typeof(GridViewColumnVisibilityManager),
                new PropertyMetadata(true));

        /// <summary>
        /// Only a change to true does any work; a change back to false returns early and leaves the
        /// binding in place.
        /// </summary>
        public static readonly DependencyProperty IsAttachedProperty =
            DependencyProperty.RegisterAttached(
                "IsAttached", typeof(bool), typeof(GridViewColumnVisibilityManager),
                new PropertyMetadata(false, OnIsAttachedPropertyChanged));

        /// <summary>
        /// Set only through the binding made in OnIsAttachedPropertyChanged; its change callback
        /// runs the column filtering again.
        /// </summary>
        private static readonly DependencyProperty ViewProperty =
            DependencyProperty.RegisterAttached(
                "View", typeof(ViewBase), typeof(GridViewColumnVisibilityManager),
                new PropertyMetadata(null, OnListViewViewChanged));

        public static void SetIsVisible(DependencyObject element, bool value)
        {
            element.SetValue(IsVisibleProperty, value);
        }

        public static bool GetIsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsVisibleProperty);
        }

        public static void SetIsAttached(DependencyObject element, bool value)
        {
            element.SetValue(IsAttachedProperty, value);
        }

        public static bool GetIsAttached(DependencyObject element)
        {
            return (bool)element.GetValue(IsAttachedProperty);
        }

        private static void OnIsAttachedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;

            ListView listView = d as ListView;
            if (listView == null)
                throw new InvalidOperationException(
                    "GridViewColumnVisibilityManager must be attached to ListView");

            // Hook View property changed to listen to GridView instance changes. The binding
            // lives on the list, so unlike a property descriptor's handler it does not keep the
            // list alive.
            BindingOperations.SetBinding(listView, ViewProperty, new Binding("View") { Source = listView });

            HideListViewColumns(listView);
        }

        private static void HideListViewColumns(ListView listView)
        {
            if (listView == null) throw new ArgumentNullException("listView");

            GridView gridView = listView.View as GridView;
            if (gridView == null) return;

            // ToList takes a snapshot first, because removing from Columns while enumerating the
            // live collection would break the enumeration.
            foreach (GridViewColumn column in gridView.Columns.Where(column => !GetIsVisible(column)).ToList())
                gridView.Columns.Remove(column);
        }

        /// <summary>
        /// The cast holds because this property is only ever bound on ListView instances.
        /// </summary>
        private static void OnListViewViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HideListViewColumns((ListView)d);
        }
    }
}
