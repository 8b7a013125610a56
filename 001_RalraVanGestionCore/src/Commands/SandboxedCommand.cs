/*
 * Wraps MvvmCross commands so that each execution starts an async task through SandboxedNotifyTask
 * and exposes it as the bindable NotifyTask property, with the Fody attribute weaving change
 * notification. The plain and the generic class each hold an inner MvxCommand that every
 * CanExecute and Execute overload forwards to. Its action builds the task and hands over this
 * instance's OnException as the failure handler, which calls the optional constructor callback.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PropertyChanged;
using RalraVan.Gestion.Core.Sandbox;

namespace RalraVan.Gestion.Core.Commands
{
    /// <summary>
    /// Sandboxed <see cref="IMvxCommand"/>.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class SandboxedCommand : MvxCommandBase, IMvxCommand
    {
        /// <summary>
        /// Built once in the constructor; public CanExecute and Execute calls reach the task only
        /// through it.
        /// </summary>
        private readonly MvxCommand mvxCommand;
        private readonly Action<Exception> onException;

        public SandboxedCommand(
            Func<Task> task,
            Func<bool> canExecute = null,
            Action<Exception> onException = null)
        {
            this.onException = onException;
            // Each run replaces NotifyTask, and the woven property change lets bindings follow
            // only the newest task. canExecute is passed through unchanged. Failures go through
            // the virtual OnException, so a subclass can change how they are handled.
            mvxCommand = new MvxCommand(() =>
                NotifyTask = SandboxedNotifyTask.Create(task, OnException), canExecute);
        }

        /// <summary>
        /// Null until the first Execute; after that it holds the task of the latest run, even while
        /// an earlier one is still running.
        /// </summary>
        public MvxNotifyTask NotifyTask { get; private set; }

        public bool CanExecute()
        {
            return mvxCommand.CanExecute();
        }

        public bool CanExecute(object parameter)
        {
            return mvxCommand.CanExecute(parameter);
        }

        public void Execute()
        {
            mvxCommand.Execute();
        }

        public void Execute(object parameter)
        {
            mvxCommand.Execute(parameter);
        }

        /// <summary>
        /// With no callback given, the exception is passed here and then dropped.
        /// </summary>
        protected virtual void OnException(Exception ex) =>
            onException?.Invoke(ex);
    }

    /// <summary>
    /// Sandboxed <see cref="IMvxCommand{T}"/>.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class SandboxedCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly MvxCommand<T> mvxCommand;
        private readonly Action<Exception> onException;

        public SandboxedCommand(
            Func<T, Task> task,
            Func<T, bool> canExecute = null,
            Action<Exception> onException = null)
        {
            this.onException = onException;
            // Wraps task(t) in a parameterless lambda so the argument given to Execute is captured
            // for that run.
            mvxCommand = new MvxCommand<T>(t =>
                NotifyTask = SandboxedNotifyTask.Create(() => task(t), OnException), canExecute);
        }

        /// <summary>
        /// Same lifecycle as the non-generic NotifyTask: null before the first run, then replaced
        /// on every run.
        /// </summary>
        public MvxNotifyTask NotifyTask { get; private set; }

        public bool CanExecute()
        {
            return mvxCommand.CanExecute();
        }

        public bool CanExecute(object parameter)
        {
            return mvxCommand.CanExecute(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return mvxCommand.CanExecute(parameter);
        }

        public void Execute()
        {
            mvxCommand.Execute();
        }

        public void Execute(object parameter)
        {
            mvxCommand.Execute(parameter);
        }

        public void Execute(T parameter)
        {
            mvxCommand.Execute(parameter);
        }

        protected virtual void OnException(Exception ex) =>
            onException?.Invoke(ex);
    }
}
