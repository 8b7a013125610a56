// Part of the MvvmCross replacement written for this tree: property notification, view models and their
// lifecycle, MvxNotifyTask, interactions, the application and app start, and the view-model loader.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using Xamarin.Forms;

namespace MvvmCross.Base
{
    /// <summary>Runs work on the Xamarin.Forms main thread: inline when already there (or with no platform set), else posted.</summary>
    internal static class MvxMainThread
    {
        internal static bool IsMainThread
        {
            get
            {
                try { return !Device.IsInvokeRequired; }
                catch (InvalidOperationException) { return true; }
            }
        }

        internal static Task Run(Action action)
        {
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }
            return Post(() => { action(); return Task.FromResult(true); });
        }

        /// <summary>Always posted, so work started from the main thread runs after what that thread is doing now.</summary>
        internal static Task<T> Post<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }
    }
}

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised on the main thread; the task completes once the handlers have run.</summary>
        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => MvxMainThread.Run(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty)));

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>Exceptions of the action are written out, not thrown: the tree only calls it masking them.</summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
            => MvxMainThread.Run(() => { try { action(); } catch (Exception ex) { Console.Error.WriteLine("MvxNotifyPropertyChanged: " + ex); } });
    }

    public interface IMvxViewModel
    {
        MvxNotifyTask InitializeTask { get; set; }
        void Prepare();
        Task Initialize();
        void ViewCreated();
        void ViewAppearing();
        void ViewDisappearing();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public MvxNotifyTask InitializeTask { get; set; }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
    }

    /// <summary>Watches a task; its failure goes to onException and is kept in Exception, never thrown to the watcher.</summary>
    public class MvxNotifyTask
    {
        /// <summary>
        /// Unlike MvvmCross's MvxNotifyTask, this class raises no PropertyChanged when the task
        /// ends, so bindings to IsNotCompleted, IsFaulted or Exception are not told of the change.
        /// </summary>
        protected MvxNotifyTask(Task task, Action<Exception> onException)
        {
            Task = task;
            TaskCompleted = Watch(task, onException);
        }

        public Task Task { get; }
        public Task TaskCompleted { get; }
        public bool IsNotCompleted => !Task.IsCompleted;
        public bool IsFaulted => Task.IsFaulted;
        public AggregateException Exception => Task.Exception;

        static async Task Watch(Task task, Action<Exception> onException)
        {
            try { await task; }
            catch (Exception ex) { onException?.Invoke(ex); }
        }

        public static MvxNotifyTask Create(Func<Task> task, Action<Exception> onException = null)
        {
            Task started;
            try { started = task(); }
            catch (Exception ex) { started = Task.FromException(ex); }
            return new MvxNotifyTask(started, onException);
        }

        // Nothing in the tree reads a result, so defaultResult is not kept.
        public static MvxNotifyTask<TResult> Create<TResult>(Task<TResult> task, TResult defaultResult = default)
            => new MvxNotifyTask<TResult>(task);
    }

    public class MvxNotifyTask<TResult> : MvxNotifyTask
    {
        internal MvxNotifyTask(Task<TResult> task) : base(task, null)
        {
        }
    }

    public interface IMvxInteraction
    {
        event EventHandler Requested;
    }

    public class MvxInteraction : IMvxInteraction
    {
        public event EventHandler Requested;

        public void Raise() => Requested?.Invoke(this, EventArgs.Empty);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>The concrete classes of the application's assembly that have a public constructor.</summary>
        protected System.Collections.Generic.IEnumerable<Type> CreatableTypes()
            => System.Linq.Enumerable.Where(GetType().Assembly.GetTypes(),
                t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
            => Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected readonly IMvxApplication Application;
        protected readonly IMvxNavigationService NavigationService;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        /// <summary>
        /// Goes straight to NavigateToFirstViewModel with the hint unchanged. MvvmCross first runs
        /// the application's startup step and tracks whether the start has already happened.
        /// </summary>
        public Task StartAsync(object hint = null) => NavigateToFirstViewModel(hint);

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public interface IMvxBundle
    {
    }

    public class MvxViewModelRequest
    {
        /// <summary>No bundle is ever made in this tree, so the bundles are taken and not kept.</summary>
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
            => ViewModelType = viewModelType;

        public Type ViewModelType { get; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle, IMvxBundle presentationBundle)
            : base(typeof(TViewModel), parameterBundle, presentationBundle)
        {
        }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
    }

    /// <summary>Builds the view model through the container, prepares it and starts Initialize as its InitializeTask.</summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// savedState and navigationArgs are not used. In MvvmCross a savedState given here has its
        /// state reloaded into the new view model.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            viewModel.Prepare();
            return Start(viewModel);
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            var viewModel = (IMvxViewModel<TParameter>)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            viewModel.Prepare();
            viewModel.Prepare(param);
            return Start(viewModel);
        }

        static IMvxViewModel Start(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize,
                ex => Console.Error.WriteLine("MvxViewModelLoader: " + viewModel.GetType().Name + ".Initialize failed: " + ex));
            return viewModel;
        }
    }
}
