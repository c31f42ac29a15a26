using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace TachiFox.GUIBehaviors
{
    /// <summary>
    /// Provides a means for binding actions (Triggers and Behaviors) to Commands in situations where the ICommandSource
    /// object property does not permit the direct attachment of an ICommand.  One such example would be when you have a
    /// reference to an ItemCollection, instead of an element in a visual tree, and you need to connect a Command to it.
    /// <para>Typically, the same Command properties exposed by the <see cref="ICommandSource"/> interface are mirrored
    /// onto the CommandAction. That's why you have a
    /// <see cref="CommandAction.Command">Command</see> property, a 
    /// <see cref="CommandAction.CommandParameter">CommandParameter</see> property, a
    /// <see cref="CommandAction.CommandTarget">CommandTarget</see> property, and a
    /// <see cref="CommandAction.SyncOwnerIsEnabled">SyncOwnerIsEnabled</see> property.</para>
    /// <para>If SyncOwnerIsEnabled is set, the CommandAction sets the IsEnabled property of the object to which it
    /// is applied to whether the command can be executed.</para>
    /// </summary>
    public class CommandAction : TargetedTriggerAction<FrameworkElement>, ICommandSource
    {
        #region CommandTarget

        [Category("Command Properties")]
        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)GetValue(CommandTargetProperty);
            }
            set
            {
                SetValue(CommandTargetProperty, value);
            }
        }

        /// <summary>
        /// No change callback is registered here, so changing CommandTarget does not re-evaluate
        /// CanExecute until the command raises CanExecuteChanged.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(CommandAction));

        #endregion

        #region Command

        [Category("Command Properties")]
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandAction),
            new PropertyMetadata(null, new PropertyChangedCallback(OnCommandChanged)));

        /// <summary>
        /// The static property callback hands off to the instance, so the old command is unhooked
        /// and the new one hooked.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (CommandAction)d;
            behavior.OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
                UnhookCommand(oldCommand);
            if (newCommand != null)
                HookCommand(newCommand);
        }

        private void UnhookCommand(ICommand command)
        {
            command.CanExecuteChanged -= CanExecuteChangedHandler;
            // By this point the property already holds the new value, so UpdateCanExecute
            // evaluates the new command. If the new command is null, IsEnabled keeps its last
            // value.
            UpdateCanExecute();
        }

        private void HookCommand(ICommand command)
        {
            // The handler is kept in a field so that UnhookCommand can remove the same delegate
            // that was added here.
            CanExecuteChangedHandler = new EventHandler(OnCanExecuteChanged);
            command.CanExecuteChanged += CanExecuteChangedHandler;
            UpdateCanExecute();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            UpdateCanExecute();
        }

        private void UpdateCanExecute()
        {
            if (Command != null)
            {
                // A RoutedCommand is evaluated against CommandTarget. With a null target, WPF
                // routes from the element that has keyboard focus.
                var routedCommand = Command as RoutedCommand;
                if (routedCommand != null)
                    IsEnabled = routedCommand.CanExecute(CommandParameter, CommandTarget);
                else
                    IsEnabled = Command.CanExecute(CommandParameter);

                // The owner's IsEnabled is only pushed when SyncOwnerIsEnabled is set and a Target
                // is resolved.
                if (Target != null && SyncOwnerIsEnabled)
                    Target.IsEnabled = IsEnabled;
            }
        }

        #endregion

        #region CommandParameter

        [Category("Command Properties")]
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// As with CommandTarget, changing the parameter does not re-run CanExecute on its own.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandAction));

        #endregion

        #region SyncOwnerIsEnabled

        [Category("Command Properties")]
        public bool SyncOwnerIsEnabled
        {
            get
            {
                return (bool)GetValue(SyncOwnerIsEnabledProperty);
            }
            set
            {
                SetValue(SyncOwnerIsEnabledProperty, value);
            }
        }

        /// <summary>
        /// Defaults to false, so the owner's IsEnabled is left alone unless this is set.
        /// </summary>
        public static readonly DependencyProperty SyncOwnerIsEnabledProperty = DependencyProperty.Register("SyncOwnerIsEnabled", typeof(bool), typeof(CommandAction));

        #endregion

        private EventHandler CanExecuteChangedHandler;

        /// <summary>
        /// CanExecute is not queried again here. Only the IsEnabled value from the last
        /// UpdateCanExecute reflects it.
        /// </summary>
        protected override void Invoke(object o)
        {
            if (Command != null)
            {
                var routedCommand = Command as RoutedCommand;
                if (routedCommand != null)
                    routedCommand.Execute(CommandParameter, CommandTarget);
                else
                    Command.Execute(CommandParameter);
            }
        }
    }
}
