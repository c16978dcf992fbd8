/*
 * Lets any FrameworkElement turn mouse-wheel turns into zoom requests through an attached Command.
 * Setting the command hooks MouseWheel, and clearing it unhooks. Each wheel event is marked
 * handled and, if the command can execute, is passed a two-element double array holding the zoom
 * factor and the pointer position.
 */
using System.Windows;
using System.Windows.Input;

namespace CSM.Controls.TimelineControls
{
    public class TimelineZoomBehavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof (ICommand), typeof (TimelineZoomBehavior), new UIPropertyMetadata(null, CommandChanged));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand) obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement) d;

            if (e.OldValue != null)
            {
                element.MouseWheel -= OnMouseWheel;
            }

            if (e.NewValue != null)
            {
                element.MouseWheel += OnMouseWheel;
            }
        }

        private static void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            var element = (FrameworkElement) sender;
            var command = GetCommand(element);

            if (!command.CanExecute(null))
            {
                return;
            }

            var offset = e.GetPosition(element).X;
            var width = element.ActualWidth;
            // Wheel forward gives 0.75 and backward about 1.333. Pan is the pointer's fraction of
            // the width, so x = 150 on a 600-wide element gives 0.25.
            double factor = e.Delta > 0 ? BaseFactor : 1 / BaseFactor;
            double pan = offset / width;

            command.Execute(new[] {factor, pan});
        }

        private const double BaseFactor = 3d / 4;
    }
}
