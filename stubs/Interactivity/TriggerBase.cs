// Stand-in for the Blend SDK's System.Windows.Interactivity assembly (no registry serves it):
// TriggerBase and EventTrigger, which run their Actions when something happens on an element.

using System;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>A trigger: when it fires, it runs every action in Actions.</summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        protected TriggerBase()
        {
            // Held in a dependency property, the collection (and its actions) get this trigger as
            // inheritance context, which leads their bindings to the element's DataContext.
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsProperty); }
        }

        /// <summary>The element the trigger is attached to, or null.</summary>
        protected DependencyObject AssociatedObject { get; private set; }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions.ToArray())
                action.CallInvoke(parameter);
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal void Attach(DependencyObject associatedObject)
        {
            if (ReferenceEquals(associatedObject, AssociatedObject))
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException(GetType().Name + " is already attached to another object.");
            AssociatedObject = associatedObject;
            Actions.Attach(associatedObject);
            OnAttached();
        }

        internal void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            Actions.Detach();
            AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>Fires on the attached element's event named EventName (default "Loaded").</summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            nameof(EventName), typeof(string), typeof(EventTrigger),
            new PropertyMetadata("Loaded", (d, e) => ((EventTrigger)d).Rehook()));

        private static readonly MethodInfo OnEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        private EventInfo _event;
        private Delegate _handler;
        private object _source;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Hook();
        }

        protected override void OnDetaching()
        {
            Unhook();
            base.OnDetaching();
        }

        private void Rehook()
        {
            Unhook();
            Hook();
        }

        private void Hook()
        {
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName))
                return;
            EventInfo info = AssociatedObject.GetType().GetEvent(EventName);
            if (info == null)
                throw new ArgumentException(AssociatedObject.GetType().Name + " has no public event '" + EventName + "'.");
            // Any handler type of the (sender, EventArgs-derived) form binds to OnEvent.
            _handler = Delegate.CreateDelegate(info.EventHandlerType, this, OnEventMethod);
            info.AddEventHandler(AssociatedObject, _handler);
            _event = info;
            _source = AssociatedObject;
        }

        private void Unhook()
        {
            if (_event == null)
                return;
            _event.RemoveEventHandler(_source, _handler);
            _event = null;
            _handler = null;
            _source = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }
}
