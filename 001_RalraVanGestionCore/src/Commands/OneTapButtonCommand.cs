/*
 * Wraps an async delegate in a command that ignores further taps while a run is in progress.
 * Execute clears the flag, awaits the delegate through the service sandbox resolved from the IoC
 * container, then sets the flag again. CanExecute only reports that flag.
 */
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using RalraVan.Gestion.Core.Sandbox;

namespace RalraVan.Gestion.Core.Commands
{
    public class OneTapButtonCommand : MvxCommandBase, IMvxCommand, ICommand
    {
        private readonly Func<Task> _task;
        private bool _canExecute;
        
        /// <summary>
        /// Resolved on the first execution and then shared by every instance of this class.
        /// </summary>
        private static readonly Lazy<IServiceSandbox> serviceSandbox = new Lazy<IServiceSandbox>(() => Mvx.IoCProvider.Resolve<IServiceSandbox>());

        public OneTapButtonCommand(Func<Task> task)
        {
            _task = task;
            _canExecute = true;
        }
        public bool CanExecute()
        {
            return _canExecute;
        }
        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        /// <summary>
        /// This is async void, so the caller gets control back at the first await; a second tap
        /// that arrives before the sandbox run finishes sees the flag false and does nothing.
        /// </summary>
        public async void Execute()
        {
            if (!_canExecute)
                return;

            _canExecute = false;

            await serviceSandbox.Value.Run(_task, true);

            _canExecute = true;
        }

        public void Execute(object parameter)
        {
            Execute();
        }
    }

    public class OneTapButtonCommand<T> : MvxCommandBase, IMvxCommand<T>, ICommand
    {
        private readonly Func<T, Task> _task;
        private bool _canExecute;
        
        /// <summary>
        /// Because this is a static field in a generic class, each closed type such as
        /// OneTapButtonCommand&lt;int&gt; holds its own lazy instance.
        /// </summary>
        private static readonly Lazy<IServiceSandbox> serviceSandbox = new Lazy<IServiceSandbox>(() => Mvx.IoCProvider.Resolve<IServiceSandbox>());

        public OneTapButtonCommand(Func<T, Task> task)
        {
            _task = task;
            _canExecute = true;
        }
        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public bool CanExecute(T parameter)
        {
            return _canExecute;
        }

        public async void Execute(T parameter)
        {
            if (!_canExecute)
                return;

            _canExecute = false;

            await serviceSandbox.Value.Run(() => _task(parameter), true);

            _canExecute = true;
        }
    }
}
