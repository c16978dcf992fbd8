using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace CSM.Common
{
    /// <summary>
    /// A behavior that a style can switch on for an element with the attached IsAttached property:
    /// true adds a new TBehavior to the element's behaviors, false removes it.
    /// </summary>
    public abstract class AttachableBehavior<TElement, TBehavior> : Behavior<TElement>
        where TElement : DependencyObject
        where TBehavior : AttachableBehavior<TElement, TBehavior>, new()
    {
        public static readonly DependencyProperty IsAttachedProperty =
            DependencyProperty.RegisterAttached("IsAttached", typeof(bool), typeof(AttachableBehavior<TElement, TBehavior>),
                new FrameworkPropertyMetadata(false, AttachableBehaviorHelper<TElement, TBehavior>.OnIsAttachedChanged));

        public static bool GetIsAttached(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAttachedProperty);
        }

        public static void SetIsAttached(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAttachedProperty, value);
        }
    }

    public static class AttachableBehaviorHelper<TElement, TBehavior>
        where TElement : DependencyObject
        where TBehavior : Behavior<TElement>, new()
    {
        /// <summary>
        /// True attaches a new TBehavior unless the element has one; false detaches and removes it.
        /// </summary>
        public static void OnIsAttachedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviors = Interaction.GetBehaviors(d);
            var existing = behaviors.OfType<TBehavior>().FirstOrDefault();

            if ((bool)e.NewValue)
            {
                if (existing == null)
                    behaviors.Add(new TBehavior());
            }
            else if (existing != null)
            {
                behaviors.Remove(existing);
            }
        }
    }
}
