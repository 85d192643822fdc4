/*
 * Wraps a delegate as an ICommand that can always run. Execute hands the command parameter
 * straight to the delegate. CanExecuteChanged is tied to CommandManager.RequerySuggested, so WPF
 * decides when to requery.
 */
using System;
using System.Windows.Input;

namespace GarsaTec.ViewModels
{
    /// <summary>
    /// This class is being used to Execute Task on the calling thread
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Data Members
        private readonly Action<object> _action;
        #endregion

        #region Constructor

        public RelayCommand(Action<object> action)
        {
            _action = action;
        }
        #endregion Constructor

        #region ICommand Implementations
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _action(parameter);
        }

        #endregion ICommand Implementations
    }
}
