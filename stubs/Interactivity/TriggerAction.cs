// Stand-in for the Blend SDK's System.Windows.Interactivity assembly (no registry serves it):
// TriggerAction, the thing a trigger calls, and TargetedTriggerAction<T>, which GUIBehaviors'
// CommandAction derives from.

using System;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An action a trigger runs. It is an Animatable (a Freezable) so that, held in a trigger's
    /// Actions, bindings on it resolve against the DataContext of the element it is attached to.
    /// </summary>
    public abstract class TriggerAction : Animatable
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            nameof(IsEnabled), typeof(bool), typeof(TriggerAction), new PropertyMetadata(true));

        /// <summary>A disabled action is skipped when its trigger fires.</summary>
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>The element whose trigger holds this action, or null while not attached.</summary>
        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>Runs the action; parameter is what the trigger passes (EventTrigger: the event args).</summary>
        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
                Invoke(parameter);
        }

        internal void Attach(DependencyObject associatedObject)
        {
            if (ReferenceEquals(associatedObject, AssociatedObject))
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException(GetType().Name + " is already attached to another object.");
            AssociatedObject = associatedObject;
            OnAttached();
        }

        internal void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>An action that works on a target of type T: the element it is attached to.</summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction where T : class
    {
        /// <summary>The attached element as T, or null when it is none (or not attached).</summary>
        protected T Target
        {
            get { return AssociatedObject as T; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (Target != null)
                OnTargetChanged(null, Target);
        }

        protected override void OnDetaching()
        {
            if (Target != null)
                OnTargetChanged(Target, null);
            base.OnDetaching();
        }

        protected virtual void OnTargetChanged(T oldTarget, T newTarget)
        {
        }
    }
}
