// Stand-in for System.Windows.Interactivity (Blend SDK): the collection of behaviors of one element.
// Adding a behavior attaches it to the owner, removing it detaches it. Being a FreezableCollection
// held in a property of the element, it hands the element's DataContext on to bindings on its behaviors.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _attached = new List<Behavior>();
        private DependencyObject _associatedObject;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject
        {
            get { return _associatedObject; }
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            _associatedObject = dependencyObject;
            Synchronize();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Synchronize();
        }

        private void Synchronize()
        {
            foreach (var behavior in _attached.ToArray())
            {
                if (!Contains(behavior))
                {
                    _attached.Remove(behavior);
                    behavior.Detach();
                }
            }

            if (_associatedObject == null)
                return;

            foreach (var behavior in this)
            {
                if (!_attached.Contains(behavior))
                {
                    _attached.Add(behavior);
                    behavior.Attach(_associatedObject);
                }
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    /// <summary>
    /// Owner of the attached Behaviors collection (in XAML: &lt;i:Interaction.Behaviors&gt;).
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so that the XAML reader adds to the
        // collection through GetBehaviors, which creates it on first use.
        private static readonly DependencyPropertyKey BehaviorsPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("AttachedBehaviors", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty BehaviorsProperty = BehaviorsPropertyKey.DependencyProperty;

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsPropertyKey, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }
    }
}
