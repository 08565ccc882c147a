using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WPFCommonViewModel.ViewModel;

namespace WPFCommonViewModel.Command
{
    /// <summary>
    /// A command that runs an action, enabled while its predicate (if any) holds.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>Re-queried whenever WPF's CommandManager suggests it.</summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute();
    }

    /// <summary>
    /// A command whose action takes the command parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>Re-queried whenever WPF's CommandManager suggests it.</summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke((T)parameter) ?? true;

        public void Execute(object parameter) => _execute((T)parameter);
    }

    /// <summary>
    /// The state of an asynchronous command's latest run.
    /// </summary>
    public class AsyncExecution : ViewModelBase
    {
        private bool _isRunning;

        public bool IsRunning
        {
            get => _isRunning;
            internal set => SetProperty(ref _isRunning, value);
        }
    }

    public interface IAsyncCommand : ICommand
    {
        /// <summary>Never null: before the first run it reports an idle execution.</summary>
        AsyncExecution Execution { get; }
    }

    /// <summary>
    /// A command that runs an asynchronous action; it cannot run again while a run is going on.
    /// </summary>
    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<object, Task> _execute;

        public AsyncCommand(Func<object, Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public AsyncExecution Execution { get; } = new AsyncExecution();

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => !Execution.IsRunning;

        public async void Execute(object parameter)
        {
            Execution.IsRunning = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute(parameter);
            }
            finally
            {
                Execution.IsRunning = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
