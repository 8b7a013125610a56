/*
 * Base view models for MvvmCross screens. They provide the lookup of resource strings, an optional
 * add-new command, and a bindable LoadTask that wraps the overridable Load step. The constructor
 * calls InitializeCommands, so subclasses build their commands during construction.
 * BaseViewModelResult adds a close completion source for screens that return a result. If the view
 * is destroyed while a caller is still waiting on that source, ViewDestroy cancels it.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Sandbox;
using RalraVan.Gestion.Core.Resources;

namespace RalraVan.Gestion.Core.ViewModels
{
    public abstract class BaseViewModel : MvxViewModel
    {
        #region Constructor

        public BaseViewModel()
        {
            // Virtual call from the base constructor: overrides run before the derived constructor
            // body, so fields assigned there are still unset; capture them only in lambdas that
            // run later.
            InitializeCommands();
        }

        #endregion

        #region Members

        protected virtual void InitializeCommands() { }

        #endregion

        #region Backing Fields

        private MvxNotifyTask _loadTask;
        private bool _hasAddNew;
        private UnsafeSandboxedCommand _addNewCommand;

        public bool HasAddNew
        {
            get => _hasAddNew;
            set
            {
                // Skips SetProperty when the value has not changed, so no change notification is
                // sent.
                if (_hasAddNew == value) { return; }
                SetProperty(ref _hasAddNew, value);
            }
        }

        public UnsafeSandboxedCommand AddNewCommand
        {
            get => _addNewCommand;
            set
            {
                if (Equals(_addNewCommand, value)) { return; }
                SetProperty(ref _addNewCommand, value);
            }
        }

        #endregion

        #region Resource String

        /// <summary>
        /// Looks up a resource string by key; ResourceManager.GetString yields null for a key with
        /// no entry.
        /// </summary>
        public string this[string index] => Strings.ResourceManager.GetString(index);

        #endregion

        #region LoadTask Attribute

        public MvxNotifyTask LoadTask
        {
            get => _loadTask;
            private set
            {
                if (Equals(_loadTask, value)) { return; }
                _loadTask = value;
                RaisePropertyChanged(() => LoadTask);
            }
        }

        #endregion

        #region Navigation Methods

        public override Task Initialize()
        {
            // Wraps Load with SandboxedNotifyTask.Create and exposes the result as LoadTask for
            // views to bind.
            LoadTask = SandboxedNotifyTask.Create(Load);

            return base.Initialize();
        }

        protected virtual Task Load() => Task.CompletedTask;

        #endregion
    }

    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>
    /// Combines a parameter through Prepare with the result plumbing inherited from
    /// BaseViewModelResult.
    /// </summary>
    public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IMvxViewModel<TParameter, TResult> 
    {
        public abstract void Prepare(TParameter parameter);
    }

    public abstract class BaseViewModelResult<TResult> : BaseViewModel, IMvxViewModelResult<TResult>
    {
        private System.Threading.Tasks.TaskCompletionSource<object> _closeCompletionSource;

        public System.Threading.Tasks.TaskCompletionSource<object> CloseCompletionSource
        {
            get => _closeCompletionSource;
            set
            {
                if (object.Equals(CloseCompletionSource, value)) { return; }
                _closeCompletionSource = value;
                RaisePropertyChanged(() => CloseCompletionSource);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                // Example: a caller is still waiting on an unfinished source when the view
                // finishes, so the source is cancelled to release that caller; a null source makes
                // the comparison null rather than false, so nothing happens.
                if (CloseCompletionSource?.Task.IsCompleted == false && !CloseCompletionSource.Task.IsFaulted) { CloseCompletionSource.TrySetCanceled(); }
            }

            base.ViewDestroy(viewFinishing);
        }
    }
}
