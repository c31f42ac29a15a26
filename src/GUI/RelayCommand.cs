using System;
using System.Windows.Input;

namespace TachiFox.GUI
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        /// <summary>
        /// Without a predicate the command is always enabled.
        /// </summary>
        public RelayCommand(Action<object> execute)
            : this(execute, null) { }

        /// <summary>
        /// Creates a new command
        /// </summary>
        /// <param name="execute">The action to execute when executing the command</param>
        /// <param name="canExecute">A function that indicates if the command can be executed</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Only the execute delegate is required; canExecute may be null.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }


        ///<summary>
        ///Defines the method that determines whether the command can execute in its current state.
        ///</summary>
        ///
        ///<returns>
        ///true if this command can be executed; otherwise, false.
        ///</returns>
        ///
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always execute.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        ///<summary>
        ///Occurs when changes occur that affect whether or not the command should execute.
        ///</summary>
        public event EventHandler CanExecuteChanged {
            // The event is forwarded to CommandManager.RequerySuggested, so bound controls
            // re-query CanExecute whenever WPF suggests a requery, such as on focus or input
            // changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }


        ///<summary>
        ///Defines the method to be called when the command is invoked.
        ///</summary>
        ///
        ///<param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            // Exceptions thrown by the delegate reach the caller unchanged.
            _execute(parameter);
        }

    }
}
