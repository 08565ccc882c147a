/*
 * Command that runs a supplied action with whatever parameter it gets and then raises
 * CommandExecuted, so view models can bind buttons straight to lambdas.
 */
using System;
using System.Windows.Input;

namespace Identity.Product.UI.Impl
{
    internal class DelegateCommand : ICommand
    {
        private readonly Action<object> _delegate;

        public DelegateCommand(Action<object> action)
        {
            _delegate = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Both accessors discard the handler, so no subscriber is kept and this event never fires;
        /// together with CanExecute always returning true, a bound control stays enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public event EventHandler CommandExecuted;

        public void Execute(object parameter)
        {
            // A null action is skipped, but CommandExecuted is still raised afterwards.
            _delegate?.Invoke(parameter);
            CommandExecuted?.Invoke(this, EventArgs.Empty);
        }
    }
}
