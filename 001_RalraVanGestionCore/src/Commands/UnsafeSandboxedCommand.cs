/*
 * Variants of SandboxedCommand that run the base exception handling and then rethrow the
 * exception, so it leaves OnException instead of stopping there.
 */
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Commands
{
    public class UnsafeSandboxedCommand : SandboxedCommand
    {
        public UnsafeSandboxedCommand(Func<Task> task, Func<bool> canExecute = null, Action<Exception> onBeforeRethrowingException = null) : base(task, canExecute, onBeforeRethrowingException)
        {
        }

        protected override void OnException(Exception ex)
        {
            base.OnException(ex);
            throw ex;
        }
    }

    public class UnsafeSandboxedCommand<T> : SandboxedCommand<T>
    {
        public UnsafeSandboxedCommand(Func<T, Task> task, Func<T, bool> canExecute = null, Action<Exception> onBeforeRethrowingException = null) 
            : base(task, canExecute, onBeforeRethrowingException)
        {
        }

        /// <summary>
        /// Works like the non-generic override: the base handling runs first, then the exception
        /// propagates out to whatever invoked OnException.
        /// </summary>
        protected override void OnException(Exception ex)
        {
            base.OnException(ex);
            throw ex;
        }
    }
}
