// Stand-in for System.Windows.Interactivity (not served here): only the members this suite calls.
// The course views (WELDEDEX.TeacherSpace.Course) bind view-model commands to window events with
// <i:Interaction.Triggers><i:EventTrigger EventName="Loaded"><i:InvokeCommandAction Command="{Binding X}"/>…
// Triggers and actions are Freezables held as property values, so their bindings see the element's DataContext.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public class TriggerCollection : FreezableCollection<EventTrigger>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    /// <summary>
    /// Runs its actions each time the named event of the object it is attached to is raised.
    /// </summary>
    [ContentProperty("Actions")]
    public class EventTrigger : Freezable
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(FreezableCollection<TriggerAction>), typeof(EventTrigger));

        public EventTrigger()
        {
            SetValue(ActionsProperty, new FreezableCollection<TriggerAction>());
        }

        public string EventName { get; set; }

        public FreezableCollection<TriggerAction> Actions
        {
            get { return (FreezableCollection<TriggerAction>)GetValue(ActionsProperty); }
        }

        internal void Attach(DependencyObject obj)
        {
            var info = obj.GetType().GetEvent(EventName);
            if (info == null)
            {
                throw new ArgumentException($"{obj.GetType().Name} has no event {EventName}.");
            }
            var onEvent = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            info.AddEventHandler(obj, Delegate.CreateDelegate(info.EventHandlerType, this, onEvent));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.Invoke(e);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }
    }

    public abstract class TriggerAction : Freezable
    {
        internal abstract void Invoke(object parameter);
    }

    /// <summary>
    /// Executes Command with CommandParameter, or with the event's arguments when no CommandParameter is set.
    /// </summary>
    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        internal override void Invoke(object eventArgs)
        {
            var parameter = ReadLocalValue(CommandParameterProperty) == DependencyProperty.UnsetValue ? eventArgs : CommandParameter;
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new InvokeCommandAction();
        }
    }

    public static partial class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        /// <summary>
        /// The object's triggers, made on first use; each trigger added is attached to the object.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                ((INotifyCollectionChanged)triggers).CollectionChanged += (s, e) =>
                {
                    foreach (EventTrigger trigger in e.NewItems ?? new EventTrigger[0])
                    {
                        trigger.Attach(obj);
                    }
                };
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
