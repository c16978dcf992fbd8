/*
 * Filters the default collection view of an ItemsControl by a Text value. Set as the attached
 * Filter property, an instance hooks the control's Loaded, Unloaded and ItemsSource changes and
 * installs its Filter predicate on whichever view the current ItemsSource has. Text changes
 * refresh that view, and an empty Text lets every item through. Subclasses override Filter(string,
 * object) for matching and OnAttaching/OnDetaching for setup that needs Control, and the generic
 * subclass types the item. One instance serves one control at a time, since Attach refuses a
 * second.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using CSM.Common.Extensions;

namespace CSM.Controls.Behaviors {
	public class CollectionViewFilter : Freezable {
		public string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Passing the current control does nothing; otherwise the current one is detached before
		/// the new one is attached, and null just detaches.
		/// </summary>
		public void SetControl(ItemsControl itemsControl) {
			if (itemsControl == Control) {
				return;
			}

			if (Control != null) {
				Detach(Control);
			}

			if (itemsControl != null) {
				Attach(itemsControl);
			}
		}

		/// <summary>
		/// Throws if already attached. Control is set before OnAttaching runs so subclasses can use
		/// it, and the final call applies the filter at once rather than waiting for Loaded.
		/// </summary>
		public void Attach(ItemsControl itemsControl) {
			if (Control != null) {
				throw new InvalidOperationException();
			}

			Control = itemsControl;
			Control.Loaded += OnItemsControlLoaded;
			Control.Unloaded += OnItemsControlUnloaded;

			// We are listening for property changes because there is no CLR event indicates changes of ItemsSource.
			TypeDescriptor.GetProperties(Control.GetType())["ItemsSource"].AddValueChanged(
				Control, OnItemsControlItemsSourceChanged);

			OnAttaching();
			OnItemsControlLoaded();
		}

		/// <summary>
		/// OnDetaching runs while Control is still set; afterwards the predicate is removed from
		/// the view so it stops hiding items.
		/// </summary>
		public void Detach(ItemsControl itemsControl) {
			if (Control != itemsControl) {
				throw new InvalidOperationException();
			}

			OnDetaching();

			Control.Loaded -= OnItemsControlLoaded;
			Control.Unloaded -= OnItemsControlUnloaded;
			TypeDescriptor.GetProperties(Control.GetType())["ItemsSource"].RemoveValueChanged(
				Control, OnItemsControlItemsSourceChanged);
			Control = null;

			if (_collectionView == null) {
				return;
			}
			_collectionView.Filter = null;
			_collectionView = null;
		}

		public static readonly DependencyProperty FilterProperty =
			DependencyProperty.RegisterAttached("Filter", typeof(CollectionViewFilter), typeof(CollectionViewFilter),
				new UIPropertyMetadata(null, OnFilterChanged));

		public static CollectionViewFilter GetFilter(DependencyObject d) {
			return (CollectionViewFilter)d.GetValue(FilterProperty);
		}

		public static void SetFilter(DependencyObject d, CollectionViewFilter value) {
			d.SetValue(FilterProperty, value);
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(CollectionViewFilter),
				new UIPropertyMetadata(string.Empty, OnTextChanged));

		protected ItemsControl Control { get; private set; }

		/// <summary>
		/// Freezable requires this override to create fresh instances, for example when the filter
		/// is cloned.
		/// </summary>
		protected override Freezable CreateInstanceCore() {
			return new CollectionViewFilter();
		}

		protected virtual void OnTextChanged() {
			if (_collectionView == null) {
				return;
			}
			_collectionView.Refresh();
		}

		/// <summary>
		/// Default match: the item's ToString contains the text, ignoring case; it is only reached
		/// with non-empty text.
		/// </summary>
		protected virtual bool Filter(string text, object item) {
			return item.ToString().ContainsIgnoreCase(text);
		}

		protected virtual void OnAttaching() {
		}

		protected virtual void OnDetaching() {
		}

		/// <summary>
		/// Predicate installed on the view; null or empty Text passes every item without calling
		/// the overridable match.
		/// </summary>
		private bool Filter(object item) {
			var text = Text;
			if (string.IsNullOrEmpty(text)) {
				return true;
			}
			return Filter(text, item);
		}

		private void OnItemsControlLoaded() {
			OnItemsControlItemsSourceChanged();
		}

		/// <summary>
		/// Takes the ItemsSource hook again after Unloaded dropped it; removing first keeps it
		/// single when Attach already took it.
		/// </summary>
		private void OnItemsControlLoaded(object sender, RoutedEventArgs e) {
			Ralsavel.Diagnostics.Trace.Assert(Control == sender);
			var itemsSource = TypeDescriptor.GetProperties(Control.GetType())["ItemsSource"];
			itemsSource.RemoveValueChanged(Control, OnItemsControlItemsSourceChanged);
			itemsSource.AddValueChanged(Control, OnItemsControlItemsSourceChanged);
			OnItemsControlLoaded();
		}

		/// <summary>
		/// The property descriptor holds the control strongly while hooked, so an unloaded control,
		/// such as one in a closed window, is let go; Loaded hooks it again.
		/// </summary>
		private void OnItemsControlUnloaded(object sender, RoutedEventArgs e) {
			TypeDescriptor.GetProperties(Control.GetType())["ItemsSource"].RemoveValueChanged(
				Control, OnItemsControlItemsSourceChanged);
		}

		private void OnItemsControlItemsSourceChanged() {
			// GetDefaultView gives null for a null ItemsSource, so the old view loses the
			// predicate and no new one is set.
			var collectionView = (CollectionView)CollectionViewSource.GetDefaultView(Control.ItemsSource);

			if (_collectionView != collectionView) {
				if (_collectionView != null) {
					_collectionView.Filter = null;
				}
				_collectionView = collectionView;
			}

			if (_collectionView == null) {
				return;
			}

			_collectionView.Filter = Filter;
			// Refresh is queued on the dispatcher at DataBind priority instead of being run
			// inline.
			Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(_collectionView.Refresh));
		}

		private void OnItemsControlItemsSourceChanged(object sender, System.EventArgs e) {
			Ralsavel.Diagnostics.Trace.Assert(Control == sender);
			OnItemsControlItemsSourceChanged();
		}

		/// <summary>
		/// The old value is detached before the new one is attached, so replacing one filter with
		/// another on the same control does not trip the Attach guard.
		/// </summary>
		private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var control = (ItemsControl)d;

			// Detach from old value
			var old = (CollectionViewFilter)e.OldValue;
			old?.Detach(control);

			// Attach to new value
			var @new = (CollectionViewFilter)e.NewValue;
			@new?.Attach(control);
		}

		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var filter = (CollectionViewFilter)d;
			filter.OnTextChanged();
		}

		private CollectionView _collectionView;
	}

	public abstract class CollectionViewFilter<T> : CollectionViewFilter {
		protected abstract bool Filter(string text, T item);

		protected sealed override bool Filter(string text, object item) {
			return Filter(text, (T)item);
		}
	}
}
