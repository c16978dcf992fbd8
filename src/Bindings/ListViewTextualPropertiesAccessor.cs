/*
 * Turns each row object of a WPF ListView into the text shown in its visible grid columns.
 * Bindings come from each visible column's DisplayMemberBinding or, failing that, from the loaded
 * content of its cell template. That list is cached, and so is a per-type ObjectPropertiesAccessor
 * built from it; each value the accessor yields passes through TextualPropertyConverter. A nested
 * observer follows the ListView's View, its GridView's columns and each header's hit-test
 * visibility and width. Any change there clears both caches, so the next call rebuilds them from
 * the current columns.
 */
using CSM.Common.Bindings;
using CSM.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CSM.Controls.Bindings
{
    public class ListViewTextualPropertiesAccessor : IDisposable
    {

        #region Fields

        /// <summary>
        /// Accessors keyed by the row object's runtime type, so a derived type gets its own entry;
        /// an entry is made only when at least one binding exists.
        /// </summary>
        private readonly Dictionary<Type, ObjectPropertiesAccessor> _typePropertiesAccessors = new Dictionary<Type, ObjectPropertiesAccessor>();
        private readonly ListView _listView;
        private readonly ListViewColumnObserver _columnObserver;
        private readonly TextualPropertyConverter _converter;
        private bool _disposed;
        /// <summary>
        /// Null means not yet gathered; an empty list means gathered with no bindings found, and
        /// since ?? tests only for null, the empty list stays cached until a reset.
        /// </summary>
        private List<Binding> _bindings;

        #endregion

        #region Protected Function

        public ListViewTextualPropertiesAccessor(ListView listView)
        {
            _listView = listView;
            _columnObserver = new ListViewColumnObserver(_listView);
            // Subscribed after the observer is built, so the events it raises while adding the
            // initial columns reach no handler here; nothing is lost, because _bindings is still
            // null then.
            _columnObserver.ColumnsChanged += OnColumnsChanged;
            _converter = new TextualPropertyConverter(_listView);
        }

        #endregion 

        #region Public Function
        public void Dispose()
        {
            // A second call returns here, so the observer and converter are disposed once.
            if (_disposed)
            {
                return;
            }

            _columnObserver.Dispose();
            _converter.Dispose();

            _disposed = true;
        }

        /// <summary>
        /// This is an iterator, so nothing runs, including obj.GetType(), until the result is
        /// enumerated; a null obj only throws at that point, and with no bindings the sequence is
        /// empty.
        /// </summary>
        public IEnumerable<string> GetProperties(object obj)
        {
            var propertiesAccessor = GetPropertiesAccessor(obj.GetType());
            if (propertiesAccessor == null)
            {
                yield break;
            }

            foreach (object property in propertiesAccessor.GetProperties(obj))
            {
                yield return _converter.Convert(property);
            }

        }


        #endregion

        #region Protected Function

        private List<Binding> FindBindings()
        {
            var bindings = new List<Binding>();

            // Only a GridView has columns to read; any other view yields an empty list.
            var gridView = _listView.View as GridView;
            if (gridView != null)
            {
                foreach (GridViewColumn column in gridView.Columns)
                {
                    // Hidden columns (see ColumnObserver.IsVisible) add no bindings, so their
                    // values never appear in the output.
                    if (!ListViewColumnObserver.IsColumnVisible(column))
                    {
                        continue;
                    }

                    // A display-member binding is what the cell shows, and such a column has no
                    // template to read.
                    if (column.DisplayMemberBinding is Binding displayMemberBinding)
                    {
                        bindings.Add(displayMemberBinding);
                        continue;
                    }

                    DataTemplate dataTemplate = column.CellTemplate;
                    // LoadContent builds a fresh instance of the template's tree, tied to no row,
                    // which is only searched for text bindings.
                    DependencyObject visualTree = dataTemplate.LoadContent();
                    bindings.AddRange(VisualTreeTextualBindings.GetBindings(visualTree));
                }
            }

            return bindings;
        }

        private List<Binding> GetBindings()
        {
            // FindBindings runs on the first call after construction or a reset; later calls reuse
            // the list.
            return _bindings ?? (_bindings = FindBindings());
        }

        private ObjectPropertiesAccessor GetPropertiesAccessor(Type type)
        {
            var objectPropertiesAccessor = _typePropertiesAccessors.TryGetOrNull(type);
            if (objectPropertiesAccessor != null)
            {
                return objectPropertiesAccessor;
            }

            List<Binding> bindings = GetBindings();
            // With no bindings, null is returned without caching an accessor, so GetProperties
            // yields nothing for this type.
            if (bindings.Count == 0)
            {
                return null;
            }

            return _typePropertiesAccessors[type] = new ObjectPropertiesAccessor(type, bindings);
        }

        private void ResetBindings()
        {
            // Both must be cleared: the accessors were built from the old binding list and would
            // otherwise keep reading removed or hidden columns.
            _bindings = null;
            _typePropertiesAccessors.Clear();
        }

        private void OnColumnsChanged(object sender, EventArgs e)
        {
            ResetBindings();
        }

        #endregion

        #region ListViewColumnObserver Class

        /// <summary>
        /// Keeps one ColumnObserver per column of the current GridView and raises ColumnsChanged
        /// when that set changes or when one column's visibility flips.
        /// </summary>
        private class ListViewColumnObserver : IDisposable
        {

            #region Fields

            private readonly Dictionary<GridViewColumn, ColumnObserver> _columnObservers = new Dictionary<GridViewColumn, ColumnObserver>();
            private readonly ListView _listView;
            private bool _disposed;
            private GridView _gridView;

            #endregion

            #region Public Function

            public ListViewColumnObserver(ListView listView)
            {
                _listView = listView;
                // Watches ListView.View so that swapping the view retargets the observer; Dispose
                // removes this handler through the same descriptor.
                DependencyPropertyDescriptor.FromProperty(ListView.ViewProperty, typeof(ListView)).AddValueChanged(_listView, OnListViewViewChanged);

                SetGridView(_listView.View as GridView);
            }

            public static bool IsColumnVisible(GridViewColumn column)
            {
                return ColumnObserver.IsVisible(column);
            }

            #endregion

            #region Public Event
            public event EventHandler ColumnsChanged;

            #endregion

            #region Protected Function

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                SetGridView(null);
                DependencyPropertyDescriptor.FromProperty(ListView.ViewProperty, typeof(ListView)).RemoveValueChanged(_listView, OnListViewViewChanged);

                _disposed = true;
            }
            private void OnColumnsChanged()
            {
                ColumnsChanged?.Invoke(this, EventArgs.Empty);
            }


            private void OnColumnVisibilityChanged(object sender, EventArgs e)
            {
                OnColumnsChanged();
            }

            private void AddColumn(GridViewColumn column)
            {
                // A column may be tracked only once; a repeated add throws.
                if (_columnObservers.ContainsKey(column))
                {
                    throw new InvalidOperationException();
                }

                var columnObserver = new ColumnObserver(column);
                columnObserver.VisibilityChanged += OnColumnVisibilityChanged;

                _columnObservers[column] = columnObserver;
                OnColumnsChanged();
            }

            private void RemoveColumn(GridViewColumn column)
            {
                // Removing an untracked column throws, so the dictionary must mirror the
                // GridView's columns exactly.
                ColumnObserver columnObserver = _columnObservers.TryGetAndRemove(column);
                if (columnObserver == null)
                {
                    throw new InvalidOperationException();
                }

                columnObserver.VisibilityChanged -= OnColumnVisibilityChanged;
                columnObserver.Dispose();

                OnColumnsChanged();
            }

            private void AddAllColumns()
            {
                if (_gridView == null)
                {
                    return;
                }

                foreach (GridViewColumn column in _gridView.Columns)
                {
                    AddColumn(column);
                }
            }

            private void RemoveAllColumns()
            {
                // Removes the first key on each pass instead of looping over Keys, because
                // removing during enumeration of the dictionary would throw.
                while (_columnObservers.Count > 0)
                {
                    RemoveColumn(_columnObservers.Keys.First());
                }
            }

            private void OnGridViewColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    // A Reset event carries no item lists, so the whole set is rebuilt from the
                    // current Columns.
                    case NotifyCollectionChangedAction.Reset:
                        RemoveAllColumns();
                        AddAllColumns();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        foreach (GridViewColumn column in e.NewItems)
                        {
                            AddColumn(column);
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (GridViewColumn column in e.OldItems)
                        {
                            RemoveColumn(column);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        foreach (GridViewColumn column in e.OldItems)
                        {
                            RemoveColumn(column);
                        }
                        foreach (GridViewColumn column in e.NewItems)
                        {
                            AddColumn(column);
                        }
                        break;
                    // A move keeps the same columns, so no observer is added or removed and no
                    // event is raised.
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        break;
                }
            }

            private void SetGridView(GridView gridView)
            {
                // The same instance, including null to null, is a no-op, so setting View to the
                // same GridView rebuilds nothing.
                if (_gridView == gridView)
                {
                    return;
                }

                if (_gridView != null)
                {
                    _gridView.Columns.CollectionChanged -= OnGridViewColumnsCollectionChanged;
                    RemoveAllColumns();
                }

                _gridView = gridView;
                if (_gridView != null)
                {
                    _gridView.Columns.CollectionChanged += OnGridViewColumnsCollectionChanged;
                    AddAllColumns();
                }
            }

            private void OnListViewViewChanged(object sender, EventArgs e)
            {
                SetGridView(_listView.View as GridView);
            }

            #endregion

            #region ColumnObserver Class

            /// <summary>
            /// Tracks one column header's visibility and raises VisibilityChanged only when the
            /// computed value flips.
            /// </summary>
            private class ColumnObserver : IDisposable
            {

                #region Fields

                private GridViewColumnHeader _header;
                private bool _isVisible;

                #endregion


                #region Public Function

                public ColumnObserver(GridViewColumn column)
                {
                    // A header that is not a GridViewColumnHeader, such as a plain string, leaves
                    // _header null; nothing is subscribed and Dispose does nothing.
                    _header = column.Header as GridViewColumnHeader;
                    if (_header == null)
                    {
                        return;
                    }

                    _isVisible = IsVisible(_header);
                    _header.IsHitTestVisibleChanged += OnIsHitTestVisibleChanged;
                    DependencyPropertyDescriptor.FromProperty(FrameworkElement.WidthProperty, typeof(FrameworkElement)).AddValueChanged(_header, OnWidthChanged);
                }

                #endregion

                #region Public Event
                public event EventHandler VisibilityChanged;

                #endregion

                #region Protected Function

                public static bool IsVisible(GridViewColumn column)
                {
                    var header = column.Header as GridViewColumnHeader;
                    if (header == null)
                    {
                        // Перестраховка на случай, если StringFormat будет забит на уровне Binding'а,
                        // тогда в Header будет некий string, в который мы не сможем заглянуть и определить видимость:
                        return true;
                    }

                    return IsVisible(header);
                }

                public void Dispose()
                {
                    if (_header == null)
                    {
                        return;
                    }

                    _header.IsHitTestVisibleChanged -= OnIsHitTestVisibleChanged;
                    DependencyPropertyDescriptor.FromProperty(FrameworkElement.WidthProperty, typeof(FrameworkElement)).RemoveValueChanged(_header, OnWidthChanged);
                    // Clearing _header makes a repeated Dispose return early.
                    _header = null;
                }

                private static bool IsVisible(GridViewColumnHeader header)
                {
                    // A column is hidden only when both tests fail. With IsHitTestVisible false,
                    // Width 0 is hidden and Width 50 is visible. An unset Width is NaN, and NaN >
                    // 0 is false, so hit-testing alone decides.
                    return header.IsHitTestVisible || header.Width > 0;
                }

                private void OnVisibilityChanged()
                {
                    VisibilityChanged?.Invoke(this, EventArgs.Empty);
                }

                private void UpdateVisibility()
                {
                    bool isVisible = IsVisible(_header);
                    // With no change there is no event; a width going from 100 to 80 stays visible
                    // and raises nothing.
                    if (_isVisible == isVisible)
                    {
                        return;
                    }

                    _isVisible = isVisible;
                    OnVisibilityChanged();
                }


                private void OnIsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
                {
                    UpdateVisibility();
                }

                private void OnWidthChanged(object sender, EventArgs e)
                {
                    UpdateVisibility();
                }

                #endregion

            }

            #endregion

        }

        #endregion

    }

}
