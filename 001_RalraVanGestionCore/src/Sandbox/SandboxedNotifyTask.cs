/*
 * Wraps a task factory in an MvxNotifyTask whose work runs through the shared sandbox, so the
 * sandbox's error handling acts before any exception reaches onException.
 */
using System;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.ViewModels;

namespace RalraVan.Gestion.Core.Sandbox
{
    public static class SandboxedNotifyTask
    {
        /// <summary>
        /// Lazy defers the IoC lookup to the first Create call, so the container must have
        /// IServiceSandbox registered by then, not at type load.
        /// </summary>
        private static readonly Lazy<IServiceSandbox> serviceSandbox = new Lazy<IServiceSandbox>(() => Mvx.IoCProvider.Resolve<IServiceSandbox> ());

        public static MvxNotifyTask Create (Func<Task> task, Action<Exception> onException = null) => MvxNotifyTask.Create (
            task: () => serviceSandbox.Value.Run (task),
            onException: onException
        );
    }
}
