// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, which the package registry here does
// not serve. It holds only what the product's files use: Behavior, Behavior<T>, the
// BehaviorCollection attached through Interaction.Behaviors, and the XAML namespace
// http://schemas.microsoft.com/xaml/behaviors.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/xaml/behaviors", "i")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A piece of behaviour attached to an element. A Freezable, so that bindings on a behavior's
    /// dependency properties get the element's DataContext.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        private readonly Type _associatedType;

        protected Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
            {
                return;
            }
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("A behavior can be attached to one object only.");
            }
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"{GetType().Name} attaches to {_associatedType.Name} only.");
            }
            WritePreamble();
            AssociatedObject = dependencyObject;
            WritePostscript();
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            AssociatedObject = null;
            WritePostscript();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// The behaviors of one element; each is attached when added and detached when removed.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject _associatedObject;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            _associatedObject = dependencyObject;
            foreach (var behavior in this)
            {
                behavior.Attach(dependencyObject);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject == null)
            {
                return;
            }
            foreach (Behavior behavior in e.OldItems ?? new Behavior[0])
            {
                behavior.Detach();
            }
            foreach (Behavior behavior in e.NewItems ?? new Behavior[0])
            {
                behavior.Attach(_associatedObject);
            }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The element's behaviors, created on first use; XAML adds to it through
        /// Interaction.Behaviors.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (!(obj.GetValue(BehaviorsProperty) is BehaviorCollection behaviors))
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }
    }
}
