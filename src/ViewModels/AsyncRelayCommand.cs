using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Input;

namespace GarsaTec.ViewModels
{
    /// <summary>
    /// This class is being used to Execute Task Asynchronously
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        #region Data Members
        /// <summary>
        /// The action runs on a BackgroundWorker thread. completed or error runs in
        /// RunWorkerCompleted, on the thread that called Execute when that thread has a
        /// synchronization context. After Cancel neither runs.
        /// </summary>
        private Predicate<object> _canExecute;
        private BackgroundWorker _worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        #endregion

        #region Constructor

        public AsyncRelayCommand(Action<object> action, Predicate<object> canExecute = null, Action<object> completed = null, Action<Exception> error = null)
        {
            _worker.DoWork += (s, e) =>
            {
                CommandManager.InvalidateRequerySuggested();
                // e.Result is never set here, so completed always receives null.
                action(e.Argument);
                // A Cancel made while the action ran marks the run cancelled.
                e.Cancel = _worker.CancellationPending;
            };

            _worker.RunWorkerCompleted += (s, e) =>
            {
                // Unless cancelled, exactly one of completed and error runs. An exception thrown by
                // action arrives as e.Error.
                if (completed != null && e.Error == null && !e.Cancelled)
                    completed(e.Result);

                if (error != null && e.Error != null)
                    error(e.Error);

                // Requery once IsBusy is false, so bound controls re-enable.
                CommandManager.InvalidateRequerySuggested();

                // Without an error callback the exception is thrown again here, not swallowed.
                if (error == null && e.Error != null)
                    ExceptionDispatchInfo.Capture(e.Error).Throw();
            };

            _canExecute = canExecute;
        }
        #endregion Constructor

        /// <summary>
        /// Handler method to cancelling the operation
        /// </summary>
        public void Cancel()
        {
            if (_worker.IsBusy)
            {
                _worker.CancelAsync();
            }
        }

        #region ICommand Implementations
        public bool CanExecute(object parameter)
        {
            // The command reports disabled while the worker is busy. Execute does not check this,
            // and RunWorkerAsync throws InvalidOperationException if called while busy.
            if (_canExecute != null)
                return !_worker.IsBusy && _canExecute(parameter);
            return !_worker.IsBusy;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested, which WPF holds by weak reference.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _worker.RunWorkerAsync(parameter);
        }

        #endregion ICommand Implementations
    }
}
