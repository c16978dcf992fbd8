/*
 * Shows one CheckBox per weekday in the template's PART_Grid and keeps those boxes in two-way sync
 * with the SelectedDays list. Ticking or unticking a box adds or removes that day in the list.
 * Replacing the list, or editing it when it raises CollectionChanged, re-reads every box from the
 * list. Nothing is recorded or refreshed while SelectedDays is null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using CSM.Common;
using CSM.Common.Extensions;

namespace CSM.Controls
{
    public class DaysOfWeekControl : Control
    {
        /// <summary>
        /// Maps each day to its CheckBox; it is rebuilt on every template application and read by
        /// UpdateControls.
        /// </summary>
        private readonly Dictionary<System.DayOfWeek, CheckBox> _dayControls = new Dictionary<System.DayOfWeek, CheckBox>();

        public static readonly DependencyProperty SelectedDaysProperty =
            DependencyProperty.Register("SelectedDays", typeof (IList<System.DayOfWeek>), typeof (DaysOfWeekControl),
                new FrameworkPropertyMetadata(default(IList<System.DayOfWeek>), OnSelectedDaysChanged));

        static DaysOfWeekControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DaysOfWeekControl),
                new FrameworkPropertyMetadata(typeof (DaysOfWeekControl)));
        }

        public IList<System.DayOfWeek> SelectedDays
        {
            get { return (IList<System.DayOfWeek>) GetValue(SelectedDaysProperty); }
            set { SetValue(SelectedDaysProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers on the previous template's boxes are detached before the map is cleared, so
            // those boxes stop writing to SelectedDays.
            foreach (CheckBox check in _dayControls.Values)
            {
                check.Checked -= OnDayControlChecked;
                check.Unchecked -= OnDayControlUnchecked;
            }

            _dayControls.Clear();

            Grid grid = Template.GetByName<Grid>("PART_Grid", this);

            int column = 0;
            foreach (System.DayOfWeek dayOfWeek in DateTimeUtils.GetWeek())
            {
                // One column per day, and each box goes into the column matching its position in
                // the week sequence.
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var dayCheck = new CheckBox
                    {
                        Tag = dayOfWeek,
                        Content = dayOfWeek.GetAbbreviatedDayName()
                    };

                dayCheck.Checked += OnDayControlChecked;
                dayCheck.Unchecked += OnDayControlUnchecked;

                Grid.SetColumn(dayCheck, column++);
                grid.Children.Add(dayCheck);

                _dayControls[dayOfWeek] = dayCheck;
            }

            // SelectedDays may have been set before the template existed, while the map was still
            // empty, so the boxes are synced here.
            UpdateControls();
        }

        private static void OnSelectedDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DaysOfWeekControl) d).OnSelectedDaysChanged(e);
        }

        private void OnSelectedDaysChanged(DependencyPropertyChangedEventArgs e)
        {
            // Moves the CollectionChanged subscription from the old list to the new one. A list
            // that does not implement INotifyCollectionChanged is not watched, so edits to it show
            // only once SelectedDays is reassigned or the template is reapplied.
            if (e.OldValue is INotifyCollectionChanged oldDays)
            {
                oldDays.CollectionChanged -= OnSelectedDaysCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newDays)
            {
                newDays.CollectionChanged += OnSelectedDaysCollectionChanged;
            }

            UpdateControls();
        }

        private void OnSelectedDaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateControls();
        }

        private void OnDayControlChecked(object sender, RoutedEventArgs e)
        {
            IList<System.DayOfWeek> selectedDays = SelectedDays;
            if (selectedDays == null)
            {
                return;
            }

            var day = (System.DayOfWeek) ((CheckBox) sender).Tag;

            // UpdateControls setting IsChecked also raises Checked, so this test keeps a day from
            // being added twice.
            if (selectedDays.Contains(day))
            {
                return;
            }

            selectedDays.Add(day);
        }

        private void OnDayControlUnchecked(object sender, RoutedEventArgs e)
        {
            IList<System.DayOfWeek> selectedDays = SelectedDays;
            if (selectedDays == null)
            {
                return;
            }

            var day = (System.DayOfWeek) ((CheckBox) sender).Tag;
            // Remove on a day that is not in the list does nothing, so unchecks raised by
            // UpdateControls are harmless.
            selectedDays.Remove(day);
        }

        private void UpdateControls()
        {
            IList<System.DayOfWeek> selectedDays = SelectedDays;
            if (selectedDays == null)
            {
                return;
            }

            foreach (KeyValuePair<System.DayOfWeek, CheckBox> kvp in _dayControls)
            {
                kvp.Value.IsChecked = selectedDays.Contains(kvp.Key);
            }
        }
    }
}
