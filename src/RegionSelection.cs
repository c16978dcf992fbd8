using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CSM.Common;
using CSM.Common.Extensions;
using Clt;
using Ralsavel.Diagnostics;

namespace CSM.Controls
{
    /// <summary>
    /// Represents a control that allows the user to select 
    /// an union of one or more rectangular regions.
    /// </summary>
    public partial class RegionSelection : UserControl
    {
        /// <summary>
        /// Shows the committed selection, filled with SelectionBrush at 0.3 opacity.
        /// </summary>
        private readonly Path _selectedPath;
        /// <summary>
        /// Shows only the rectangle being dragged: a 1-pixel outline with a transparent fill.
        /// </summary>
        private readonly Path _selectionPath;

        private bool _pressed;
        private Point _anchor;
        private Geometry _selectedGeometry;
        /// <summary>
        /// Region is disposable. Unloading keeps it only as rectangles in _selectedRegionRects,
        /// until the next load or a new SelectedRects.
        /// </summary>
        private Region _selectedRegion;
        private Rect[] _selectedRegionRects;
        /// <summary>
        /// Set while this control writes SelectedRects, so the change callback does not rebuild the
        /// selection from its own output.
        /// </summary>
        private bool _updatingSelectedRects;

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(
                "Mode",
                typeof(RegionSelectionMode),
                typeof(RegionSelection),
                new FrameworkPropertyMetadata(RegionSelectionMode.Union));

        /// <summary>
        /// Identitifies the <see cref="SelectedRects"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedRectsProperty =
            DependencyProperty.Register(
                "SelectedRects",
                typeof(Rect[]),
                typeof(RegionSelection),
                new FrameworkPropertyMetadata(
                    new Rect[0],
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedRectsChanged));

        /// <summary>
        /// Identifies the <see cref="Command"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(RegionSelection),
                new FrameworkPropertyMetadata(default(ICommand)));

        /// <summary>
        /// Identifies the <see cref="Modifiers"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModifiersProperty =
            DependencyProperty.Register(
                "Modifiers",
                typeof(ModifierKeys),
                typeof(RegionSelection),
                new UIPropertyMetadata(ModifierKeys.None));

        /// <summary>
        /// Identifies the <see cref="SelectionBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionBrushProperty =
            DependencyProperty.Register(
                "SelectionBrush",
                typeof(Brush),
                typeof(RegionSelection),
                new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Red), OnSelectionBrushChanged));

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RegionSelection"/> class.
        /// </summary>
        public RegionSelection()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            _selectedPath = new Path();
            // SelectedRegionCanvas comes first in the grid, so the drag outline draws above the
            // committed area.
            SelectedRegionCanvas.Children.Add(_selectedPath);
            _selectionPath = new Path
            {
                Fill = Brushes.Transparent,
                StrokeThickness = 1d
            };
            SelectionCanvas.Children.Add(_selectionPath);
            // Applies the default brush, since the change callback does not run for a default
            // value.
            OnSelectionBrushChanged();
        }

        /// <summary>
        /// Gets or sets the mode by which regions are combined.
        /// </summary>
        public RegionSelectionMode Mode
        {
            get { return (RegionSelectionMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Gets the selected rectangles.
        /// </summary>
        public Rect[] SelectedRects
        {
            get { return (Rect[])GetValue(SelectedRectsProperty); }
            set { SetValue(SelectedRectsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to be executed 
        /// after a single-rectangle selection.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that is used to display
        /// selection and selected areas.
        /// </summary>
        public Brush SelectionBrush
        {
            get { return (Brush)GetValue(SelectionBrushProperty); }
            set { SetValue(SelectionBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the modifiers that can be used 
        /// on this control.
        /// </summary>
        public ModifierKeys Modifiers
        {
            get { return (ModifierKeys)GetValue(ModifiersProperty); }
            set { SetValue(ModifiersProperty, value); }
        }

        /// <summary>
        /// Provides class handling for the <see cref="E:System.Windows.UIElement.MouseDown"/> routed event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a single click starts a drag. Double clicks are ignored.
            if (e.ClickCount != 1)
            {
                return;
            }

            // The held modifiers must match exactly. With the default None, holding any modifier
            // blocks selection.
            if (Keyboard.Modifiers != Modifiers)
            {
                return;
            }

            // Capture keeps MouseMove and MouseUp arriving after the pointer leaves.
            // GetSelectionRect clamps those points to the control.
            Mouse.Capture(this);
            _pressed = true;
            _anchor = e.GetPosition(this);
        }

        /// <summary>
        /// Provides class handling for the <see cref="E:System.Windows.UIElement.MouseMove"/> routed event that occurs when the mouse pointer moves while over an element.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_pressed)
            {
                return;
            }

            _selectionPath.Data = new RectangleGeometry(GetSelectionRect(e));
        }

        /// <summary>
        /// Provides class handling for the <see cref="E:System.Windows.UIElement.MouseUp"/> routed event that occurs when a mouse button is released while over an element.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data.</param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_pressed)
            {
                return;
            }

            Mouse.Capture(null);
            _pressed = false;
            _selectionPath.Data = null;

            Rect rect = GetSelectionRect(e);
            // Stored rectangles are fractions of the control size. For example, (50,25,100,50) in
            // a 200x100 control becomes (0.25,0.25,0.5,0.5).
            rect.Scale(1d / ActualWidth, 1d / ActualHeight);
            UnionRect(rect);

            // Marked handled only when a drag ends here.
            e.Handled = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_selectedRegionRects == null)
            {
                return;
            }

            // Rebuilds the region from the rectangles saved at unload. The geometry shown was kept
            // throughout.
            _selectedRegion = new Region();
            _selectedRegion.SetRectangles(_selectedRegionRects);
            _selectedRegionRects = null;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_selectedRegion == null)
            {
                return;
            }

            // Snapshots the rectangles before disposing the region, so reloading restores the same
            // selection.
            _selectedRegionRects = _selectedRegion.GetRectangles();
            _selectedRegion.SafeDispose();
            _selectedRegion = null;
        }

        /// <summary>
        /// Clamps the pointer to the bounds and orders the corners so the size is never negative.
        /// For example, anchor (80,60) and pointer (20,-10) become (20,0) with size 60x60.
        /// </summary>
        private Rect GetSelectionRect(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            position.X = Math.Min(Math.Max(0d, position.X), ActualWidth);
            position.Y = Math.Min(Math.Max(0d, position.Y), ActualHeight);
            Point leftTop = new Point(Math.Min(_anchor.X, position.X), Math.Min(_anchor.Y, position.Y));
            Size size = new Size(
                Math.Max(_anchor.X, position.X) - Math.Min(_anchor.X, position.X),
                Math.Max(_anchor.Y, position.Y) - Math.Min(_anchor.Y, position.Y));
            return new Rect(leftTop, size);
        }

        private void Reset()
        {
            _selectedGeometry = null;
            _selectedPath.Data = null;
            _selectedRegion.SafeDispose();
            _selectedRegion = null;
            // Rectangles saved at unload are stale once the selection is replaced.
            _selectedRegionRects = null;
        }

        private void UnionRect(Rect rect, bool update = true)
        {
            if (Mode == RegionSelectionMode.SingleCommand)
            {
                ICommand command = Command;
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(rect);
                }
                return;
            }

            RectangleGeometry geometry = new RectangleGeometry(rect);

            bool isSingleMode = Mode == RegionSelectionMode.Single;
            // This cast relies on the combining members of RegionSelectionMode sharing numeric
            // values with GeometryCombineMode. Single is treated as Union.
            GeometryCombineMode combine = (GeometryCombineMode)(isSingleMode ? RegionSelectionMode.Union : Mode);
            // A selection can only start from Union. In other modes, a drag on an empty selection
            // is dropped, so it stays empty. In Single mode every drag replaces the selection.
            if (_selectedGeometry == null || isSingleMode)
            {
                if (combine != GeometryCombineMode.Union)
                {
                    return;
                }

                _selectedGeometry = geometry;
                Trace.Assert(isSingleMode || _selectedRegion == null);
                _selectedRegion.SafeDispose();
                _selectedRegion = new Region();
            }
            else
            {
                // Each drag nests the previous geometry one level deeper.
                _selectedGeometry = new CombinedGeometry(combine, _selectedGeometry, geometry);
            }

            // The region mirrors the geometry and is the source of SelectedRects.
            _selectedRegion.Union(combine, rect);
            _selectedPath.Data = _selectedGeometry;

            // Replays from SelectedRects pass false, so they do not write the property back.
            if (update)
            {
                UpdateSelectedRects();
            }
        }

        private void UpdateSelectedRects()
        {
            _updatingSelectedRects = true;
            // SetCurrentValue keeps an existing binding, so a two-way binding receives the new
            // rectangles.
            SetCurrentValue(SelectedRectsProperty,
                _selectedRegion != null
                    ? _selectedRegion.GetRectangles()
                    : new Rect[0]);
            _updatingSelectedRects = false;
        }

        private static void OnSelectedRectsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RegionSelection)d).OnSelectedRectsChanged((Rect[])e.NewValue);
        }

        private void OnSelectedRectsChanged(Rect[] rects)
        {
            if (_updatingSelectedRects)
            {
                return;
            }

            // Any outside assignment, including null or an empty array, first clears the current
            // selection.
            Reset();

            if (rects == null)
            {
                return;
            }

            // The replay uses the current Mode. Only Union or Single builds a selection, Single
            // keeps just the last rectangle, and SingleCommand sends each rectangle to Command
            // instead.
            foreach (Rect rect in rects)
            {
                UnionRect(rect, false);
            }
        }

        private static void OnSelectionBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RegionSelection)d).OnSelectionBrushChanged();
        }

        private void OnSelectionBrushChanged()
        {
            _selectedPath.Fill = SelectionBrush;
            // Keeps the committed area translucent over the view. The drag outline uses the same
            // brush at full opacity.
            _selectedPath.Opacity = 0.3;
            _selectionPath.Stroke = SelectionBrush;
        }
    }
}
