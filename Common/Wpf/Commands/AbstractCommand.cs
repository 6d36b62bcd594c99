using System;
using System.Windows;
using System.Windows.Input;

namespace Common.Commands {

    /// <summary>
    /// A command for a menu item, button or key binding of the given element (the element itself
    /// is not needed here). WPF asks again whether it can execute whenever it suggests a requery.
    /// </summary>
    public abstract class AbstractCommand : ICommand {

        protected AbstractCommand(UIElement element) {
        }

        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) {
            return CanExecuteHook();
        }

        public void Execute(object parameter) {
            ExecuteHook();
        }

        /// <summary>
        /// Always true unless overridden.
        /// </summary>
        protected virtual bool CanExecuteHook() {
            return true;
        }

        protected abstract void ExecuteHook();

    }

}
