// Stand-in for System.Windows.Interactivity (not served here): only the members this suite calls.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A piece of behaviour attached to one DependencyObject at a time through
    /// Interaction.GetBehaviors(obj).Add(behavior).
    /// </summary>
    public abstract class Behavior
    {
        internal abstract void Attach(DependencyObject obj);

        internal abstract void Detach();
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal override void Attach(DependencyObject obj)
        {
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("A behavior can be attached to only one object.");
            }
            AssociatedObject = (T)obj;
            OnAttached();
        }

        internal override void Detach()
        {
            if (AssociatedObject != null)
            {
                OnDetaching();
                AssociatedObject = null;
            }
        }
    }

    /// <summary>
    /// The behaviors of one object: adding attaches a behavior to it, removing detaches it.
    /// </summary>
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            item.Attach(owner);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Behavior item)
        {
            item.Attach(owner);
            this[index].Detach();
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Detach();
            }
            base.ClearItems();
        }
    }

    public static partial class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The object's behavior collection, made on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
