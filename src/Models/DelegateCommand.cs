/*
 * Adapts an action and an optional predicate to ICommand, casting each parameter to T before
 * calling them.
 */
using System;
using System.Windows.Input;

namespace ZalteTec.Models
{
    public class DelegateCommand<T> : ICommand
    {
        Func<T, bool> canExecute;
        Action<T> executeAction;
        bool canExecuteCache;

        public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public DelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {

        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable and never raises
            // CanExecuteChanged.
            if (canExecute== null)
            {
                return true;
            }

            // The last result is cached so CanExecuteChanged fires only when it changes; as the
            // cache starts false, the first true result raises it.
            bool temp = canExecute((T)parameter);

            if (canExecuteCache != temp)
            {
                canExecuteCache = temp;
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, new EventArgs());
                }
            }
           
            return canExecuteCache;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            T val = (T)parameter;
            executeAction(val);
        }
    }
}
