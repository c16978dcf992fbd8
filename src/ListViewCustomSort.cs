using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ralsavel.Diagnostics;

namespace CSM.Controls
{
	public class ListViewCustomSort
	{
		public static IComparer GetComparer(DependencyObject obj)
		{
			return (IComparer)obj.GetValue(ListViewCustomSort.ComparerProperty);
		}

		public static void SetComparer(DependencyObject obj, IComparer comparer)
		{
			obj.SetValue(ListViewCustomSort.ComparerProperty, comparer);
		}

		private static void OnComparerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				Trace.Assert(e.OldValue != null, null);
				// A change to null means a comparer was set before, so the binding exists to
				// remove. Clearing it runs OnListViewItemsSourceChanged, which now reads no
				// comparer and removes the sort.
				BindingOperations.ClearBinding(d, ListViewCustomSort.ItemsSourceProperty);
				return;
			}
			// Hook ItemsSource only on the first non-null comparer, so swapping comparers never
			// adds a second binding. The binding's first value runs OnListViewItemsSourceChanged,
			// which applies the comparer, so it is not applied a second time here.
			if (e.OldValue == null)
			{
				BindingOperations.SetBinding(d, ListViewCustomSort.ItemsSourceProperty, new Binding("ItemsSource") { Source = d });
				return;
			}
			ListViewCustomSort.SetListViewComparer(d, (IComparer)e.NewValue);
		}

		/// <summary>
		/// A new ItemsSource brings a different default view, so the comparer must be reapplied.
		/// </summary>
		private static void OnListViewItemsSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			ListViewCustomSort.SetListViewComparer(dependencyObject, ListViewCustomSort.GetComparer(dependencyObject));
		}

		private static void SetListViewComparer(DependencyObject d, IComparer comparer)
		{
			ListView listView = (ListView)d;
			if (listView.ItemsSource == null)
			{
				// With no source yet, sorting waits for the ItemsSource change handler.
				return;
			}
			// Requires a source whose default view is a ListCollectionView; any other view makes
			// this cast throw.
			ListCollectionView listCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(listView.ItemsSource);
			listCollectionView.CustomSort = comparer;
		}

		public static readonly DependencyProperty ComparerProperty = DependencyProperty.RegisterAttached("Comparer", typeof(IComparer), typeof(ListViewCustomSort), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ListViewCustomSort.OnComparerChanged)));
		/// <summary>
		/// Bound to the list's own ItemsSource to follow its changes. Unlike a property descriptor's
		/// handler, the binding lives on the list, so no static reference keeps the list alive.
		/// </summary>
		private static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.RegisterAttached("ItemsSource", typeof(object), typeof(ListViewCustomSort), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ListViewCustomSort.OnListViewItemsSourceChanged)));
	}
}
