/*
 * Wraps an MVVM Light RelayCommand<T> as an ICommand. CanExecute is answered by the wrapped
 * command. Execute starts the wrapped action as a task and returns at once, without waiting for
 * it.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
    class AsyncRelayCommand<T> : ICommand
    {
        private readonly RelayCommand<T> _other;

        public AsyncRelayCommand(Action<T> act)
        {
            _other = new RelayCommand<T>(act);
        }

        public bool CanExecute(object parameter)
        {
            return _other.CanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            Action action = new Action(() => _other.Execute(parameter));
            // The action can run off the calling thread, so the action itself must marshal any UI
            // work it does.
            Task.Factory.StartNew(action);
        }
    }
}
