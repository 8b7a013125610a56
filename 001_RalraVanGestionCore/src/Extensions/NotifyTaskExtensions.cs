/*
 * Helpers for using MvxNotifyTask as a command guard: a missing or finished task allows execution,
 * and the cleaned factories return tasks that have already completed.
 */
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class NotifyTaskExtensions
    {
        public static bool CanExecuteTaskCompletion(this MvxNotifyTask taskCompletion)
            => taskCompletion == null|| !taskCompletion.IsNotCompleted ;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a null task returns true without calling
        /// canExecuteCustom; otherwise the task must be complete and the custom check must pass.
        /// </summary>
        public static bool CanExecuteTaskCompletion(this MvxNotifyTask taskCompletion, Func<bool> canExecuteCustom)
            => taskCompletion == null || !taskCompletion.IsNotCompleted && canExecuteCustom();

        public static MvxNotifyTask CreateCleanedNotifyTaskCompletion()
            => MvxNotifyTask.Create(() => Task.CompletedTask);

        public static MvxNotifyTask<T> CreateCleanedNotifyTaskCompletion<T>()
            => MvxNotifyTask.Create(Task.FromResult<T>(default), default);

        public static bool IsTaskFaulted(this MvxNotifyTask taskCompletion)
        {
            if (taskCompletion == null)
                return false;
            return taskCompletion.IsFaulted && taskCompletion.Exception != null;
        }
    }
}
