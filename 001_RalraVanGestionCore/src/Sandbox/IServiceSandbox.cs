/*
 * Runs an async delegate, marked as foreground by default.
 */
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Sandbox
{
    public interface IServiceSandbox
    {
        Task Run(Func<Task> task, bool isRunningInForeground = true);
    }
}
