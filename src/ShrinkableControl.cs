using System;
using System.Windows;
using System.Windows.Controls;
using CSM.Common;
using CSM.Common.Extensions;

namespace CSM.Controls
{
    /// <summary>
    /// Represents a <see cref="ContentControl"/> whose <see cref="ContentControl.Content">Content</see>
    /// can contain an <see cref="ItemsControl"/> to monitor the items panel's actual width, and
    /// whose content can be different depending on the available space.
    /// </summary>
    [TemplatePart(Name = "PART_Grid", Type = typeof(Grid))]
    public class ShrinkableControl : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="ShrinkedContent"/> dependency property.
        /// </summary>
        public static DependencyProperty ShrinkedContentProperty =
            DependencyProperty.Register(
                "ShrinkedContent", typeof(object), typeof(ShrinkableControl), new FrameworkPropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="IsShrinked"/> dependency property.
        /// </summary>
        public static DependencyProperty IsShrinkedProperty =
            DependencyProperty.Register(
                "IsShrinked", typeof(bool), typeof(ShrinkableControl), new FrameworkPropertyMetadata(false));

        private Grid _grid;
        private ItemsControl _control;
        private Panel _itemsPanel;

        /// <summary>
        /// Initializes static members of the <see cref="ShrinkableControl"/> class.
        /// </summary>
        static ShrinkableControl()
        {
            FrameworkElement.DefaultStyleKeyProperty
                .OverrideMetadata(typeof(ShrinkableControl),
                new FrameworkPropertyMetadata(typeof(ShrinkableControl)));
        }

        /// <summary>
        /// Gets or sets the content that is used when the control is shrinked.
        /// </summary>
        public object ShrinkedContent
        {
            get { return GetValue(ShrinkedContentProperty); }
            set { SetValue(ShrinkedContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the content is shrinked down or not.
        /// </summary>
        public bool IsShrinked
        {
            get { return (bool)GetValue(IsShrinkedProperty); }
            set { SetValue(IsShrinkedProperty, value); }
        }

        /// <summary>
        /// Builds the layout for the Visual Tree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous template's grid, so it stops triggering updates.
            if (_grid != null)
            {
                _grid.Loaded -= OnGridLoaded;
                _grid.SizeChanged -= OnGridSizeChanged;
                _grid = null;
            }

            _grid = Template.GetByName<Grid>("PART_Grid", this);
            _grid.Loaded += OnGridLoaded;
            _grid.SizeChanged += OnGridSizeChanged;
        }

        /// <summary>
        /// Invoked when the value of the <see cref="P:System.Windows.Controls.ContentControl.Content"/>
        /// property changes.
        /// </summary>
        /// <param name="oldContent">Old value of the
        /// <see cref="P:System.Windows.Controls.ContentControl.Content"/> property.
        /// </param>
        /// <param name="newContent">New value of the
        /// <see cref="P:System.Windows.Controls.ContentControl.Content"/> property.
        /// </param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // Unhooks the old content before checking the new one.
            if (_control != null)
            {
                _control.SizeChanged -= OnControlSizeChanged;
                _control = null;
            }

            ItemsControl control = newContent as ItemsControl;
            // Null content also fails here, because any non-ItemsControl content throws.
            if (control == null)
            {
                throw new InvalidOperationException(
                    "ShrinkableControl content must be ItemsControl or derived");
            }

            _control = control;
            _control.SizeChanged += OnControlSizeChanged;

            // The cached panel belonged to the old content. It is looked up again on the next
            // update.
            ReleaseItemsPanel();
        }

        /// <summary>
        /// Loading or resizing the grid or the content recomputes IsShrinked.
        /// </summary>
        private void OnGridLoaded(object sender, RoutedEventArgs e)
        {
            UpdateIsShrinked();
        }

        private void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateIsShrinked();
        }

        private void OnControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateIsShrinked();
        }

        private void ReleaseItemsPanel()
        {
            if (_itemsPanel == null)
            {
                return;
            }

            _itemsPanel.Unloaded -= OnItemsPanelUnloaded;
            _itemsPanel = null;
        }

        private void OnItemsPanelUnloaded(object sender, RoutedEventArgs e)
        {
            // The panel is dropped once it leaves the tree, so a regenerated items host is found
            // again.
            ReleaseItemsPanel();
        }

        private void UpdateIsShrinked()
        {
            // There is nothing to measure until content has been set.
            if (_control == null)
            {
                return;
            }

            if (_itemsPanel == null)
            {
                // Throws if the ItemsControl has no items host panel when an update runs.
                _itemsPanel = VisualTreeHelperEx.FindChild<Panel>(_control, c => c.IsItemsHost);
                if (_itemsPanel == null)
                {
                    throw new InvalidOperationException(
                        "ShrinkableControl content must have panel");
                }

                _itemsPanel.Unloaded += OnItemsPanelUnloaded;
            }

            // DesiredSize is capped at the space offered, while ActualWidth keeps the width the
            // panel arranged to. For example, items needing 300 in 200 available give 300 > 200,
            // so the control is shrinked.
            var value = _itemsPanel.ActualWidth > _itemsPanel.DesiredSize.Width;
            // SetCurrentValue leaves bindings and style setters on IsShrinked in place.
            SetCurrentValue(IsShrinkedProperty, value);
        }
    }
}
