/*
 * AsyncCommand<T> counts runs in progress in _running. When reentrance is blocked, CanExecute is
 * true only while that count is zero. CanExecuteChanged is raised as each run starts and as it
 * ends, so bound controls can disable and then re-enable. The parameterless AsyncCommand wraps its
 * delegate and ignores the object parameter.
 */
using System;
using System.Threading.Tasks;
using CaldaVex.Base;

namespace CaldaVex.Commands
{
    /// <summary>
    /// Command over an async delegate; without reentrance a run that starts while another is
    /// going is dropped. A failure from ICommand.Execute goes to ExceptionCore.
    /// </summary>
    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly bool _allowReentrance;
        private int _running;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(Func<T, Task> execute, bool allowReentrance)
        {
            _execute = execute;
            _allowReentrance = allowReentrance;
        }

        public bool CanExecute(T parameter) => _allowReentrance || _running == 0;

        public async Task ExecuteAsync(T parameter)
        {
            // A blocked command returns without running. For example, a second tap while the first
            // run is pending sees _running at 1 and is dropped.
            if (!CanExecute(parameter))
                return;

            System.Threading.Interlocked.Increment(ref _running);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute(parameter);
            }
            finally
            {
                // The count is lowered in finally, so a run that throws does not leave the command
                // disabled.
                System.Threading.Interlocked.Decrement(ref _running);
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A parameter that is not a T, including null, is passed on as default(T).
        /// </summary>
        bool System.Windows.Input.ICommand.CanExecute(object parameter) => CanExecute(parameter is T value ? value : default(T));

        async void System.Windows.Input.ICommand.Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter is T value ? value : default(T));
            }
            catch (Exception ex)
            {
                // The async void method has no caller to observe its failures, so they are
                // reported here with navigation to the error page.
                ExceptionCore.SubmitUnhandledException?.Invoke(ex, true);
            }
        }
    }

    public class AsyncCommand : AsyncCommand<object>, IAsyncCommand
    {
        public AsyncCommand(Func<Task> execute, bool allowReentrance) : base(_ => execute(), allowReentrance)
        {
        }

        public bool CanExecute() => CanExecute(null);

        public Task ExecuteAsync() => ExecuteAsync(null);
    }
}
