// Stands in for Prism's DelegateCommand<T> (Prism is not served here): a command that runs the given action with its parameter.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> executeMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null parameter gives default(T), so a value-type command can be bound without one.
            _execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
