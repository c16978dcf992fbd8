// Stand-in for System.Windows.Interactivity (Blend SDK), which no registry here serves:
// the behavior base classes and the attached Interaction.Behaviors collection, written from the library's callers.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of reusable behaviour attached to a DependencyObject through Interaction.GetBehaviors.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        /// <summary>
        /// Public in this stub; in System.Windows.Interactivity this property is protected and
        /// exposed through the IAttachedObject interface.
        /// </summary>
        public DependencyObject AssociatedObject
        {
            get { return _associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
                return;
            if (_associatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another object.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {_associatedType.Name}.");

            WritePreamble();
            _associatedObject = dependencyObject;
            WritePostscript();
            // Unlike System.Windows.Interactivity, this stub raises no AssociatedObjectChanged
            // event before OnAttached.
            OnAttached();
        }

        public void Detach()
        {
            if (_associatedObject == null)
                return;

            OnDetaching();
            WritePreamble();
            _associatedObject = null;
            WritePostscript();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
