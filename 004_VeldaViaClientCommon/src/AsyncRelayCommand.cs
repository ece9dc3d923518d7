/*
 * Parameterless counterpart of the generic wrapper. The main action runs as a started task. An
 * optional second action runs after it finishes, on the synchronization context of the thread that
 * called Execute.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
    public class AsyncRelayCommand : ICommand
    {
        private readonly RelayCommand _other;
        private readonly Action _syncAction;

        public AsyncRelayCommand(Action act) : this(act, null) { }

        public AsyncRelayCommand(Action act, Action syncAction) 
        {
            _other = new RelayCommand(act) ;
            _syncAction = syncAction;
        }

        public bool CanExecute(object parameter)
        {
            return _other.CanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {

            if (_syncAction == null)
                Task.Factory.StartNew(() => _other.Execute(parameter));
            else
                Task.Factory.StartNew(() => _other.Execute(parameter))
                    .ContinueWith(tsk => _syncAction(), TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
