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
				// A change to null means a comparer was set before, so the handler exists to
				// remove.
				ListViewCustomSort.ItemsSourceProperty.RemoveValueChanged(d, new EventHandler(ListViewCustomSort.OnListViewItemsSourceChanged));
				ListViewCustomSort.SetListViewComparer(d, null);
				return;
			}
			// Hook ItemsSource only on the first non-null comparer, so swapping comparers never
			// adds a second handler.
			if (e.OldValue == null)
			{
				ListViewCustomSort.ItemsSourceProperty.AddValueChanged(d, new EventHandler(ListViewCustomSort.OnListViewItemsSourceChanged));
			}
			ListViewCustomSort.SetListViewComparer(d, (IComparer)e.NewValue);
		}

		/// <summary>
		/// A new ItemsSource brings a different default view, so the comparer must be reapplied.
		/// </summary>
		private static void OnListViewItemsSourceChanged(object sender, EventArgs e)
		{
			DependencyObject dependencyObject = (DependencyObject)sender;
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
		private static readonly DependencyPropertyDescriptor ItemsSourceProperty = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ListView));
	}
}
