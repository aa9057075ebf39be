/*
 * Wraps delegates as WPF commands: Execute calls the action passed in, CanExecute asks the
 * optional predicate, and NamedCommand adds a fixed name to show with the command.
 */
using System;
using System.Windows.Input;

namespace Shared.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers hook CommandManager.RequerySuggested, so WPF re-queries CanExecute on its
            // own input events; this class never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    public class NamedCommand : RelayCommand
    {
        public NamedCommand(string name, Action<object> execute, Func<object, bool> canExecute = null)
            : base(execute, canExecute)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
