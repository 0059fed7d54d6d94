using System;
using System.Windows.Input;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Windows.Commands
{
    /// <summary>
    /// Command of the registration and about windows: runs its action; whether it can run is fixed when it is built.
    /// </summary>
    public class RegistrationWindowCommandHandler : ICommand
    {
        private readonly Action _action;
        private readonly bool _canExecute;

        public RegistrationWindowCommandHandler(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            _action();
        }
    }
}
