/*
 * Fire-and-forget helpers for tasks. The sandbox runners await a task inside an async void method
 * and catch its exception, then either report it through Logger or pass it to a callback.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Helpers.Logger;
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class TaskExtensions
    {
        public static void Forget(this Task task, bool configureAwait = true)
        {
            task.ConfigureAwait(configureAwait);
        }

        public static async void RunInSandbox(this Task task)
        {
            try
            {
                // Yield hands control back to the caller before the task is awaited, so the caller
                // continues at once even if the task has already finished.
                await Task.Yield();
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
               // Subclasses count too, so a cancelled task (TaskCanceledException) is not reported.
               if(!(ex is NoInternetException) && !(ex is OperationCanceledException))
                    Logger.Report(ex, "Exc. executing task", "Inside TaskExtensions");
            }
        }

        public static async void RunInSandbox(this Task task, Action<Exception> onException)
        {
            try
            {
                await Task.Yield();
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                onException(ex);
              }
        }
    }
}
