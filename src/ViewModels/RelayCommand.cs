/*
 * Wraps an action as a WPF ICommand, with an optional predicate that decides whether the command
 * is enabled.
 */
using System;
using System.Windows.Input;

namespace Proper.SharedParameters.ViewModels
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF re-runs
        /// CanExecute after input and focus changes without any manual raise. A missing predicate
        /// means the command is always enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;
        public void Execute(object parameter) => _execute();
    }
}
