// Part of the MvvmCross replacement written for this tree: the Forms page bases, the Forms application and
// setup that start the app, and the fluent binding sets the pages use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
    /// <summary>What the presenter needs of any Mvx page: its view model, untyped.</summary>
    internal interface IMvxPage
    {
        IMvxViewModel ViewModel { get; set; }
    }

    // The presenter sets the view model and calls its ViewAppearing/ViewDisappearing from the page's Appearing/Disappearing.
    public class MvxContentPage<TViewModel> : ContentPage, IMvxPage, IMvxBindingContextOwner where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel => BindingContext as TViewModel;

        IMvxViewModel IMvxPage.ViewModel { get => ViewModel; set { BindingContext = value; OnViewModelSet(); } }

        protected virtual void OnViewModelSet() { }
    }

    public class MvxMasterDetailPage<TViewModel> : MasterDetailPage, IMvxPage, IMvxBindingContextOwner where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel => BindingContext as TViewModel;

        IMvxViewModel IMvxPage.ViewModel { get => ViewModel; set { BindingContext = value; OnViewModelSet(); } }

        protected virtual void OnViewModelSet() { }
    }

    public class MvxTabbedPage<TViewModel> : TabbedPage, IMvxPage, IMvxBindingContextOwner where TViewModel : class, IMvxViewModel
    {
        public TViewModel ViewModel => BindingContext as TViewModel;

        IMvxViewModel IMvxPage.ViewModel { get => ViewModel; set { BindingContext = value; OnViewModelSet(); } }

        protected virtual void OnViewModelSet() { }
    }
}

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }

    public abstract class MvxFormsSetup<TApplication, TFormsApplication>
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : MvxFormsApplication, new()
    {
        IMvxIoCProvider ioc;

        /// <summary>A fresh container with the framework's services, the app's registrations, then the Forms application.</summary>
        public virtual void Initialize()
        {
            ioc = Mvx.IoCProvider = new MvxIoCContainer();
            var loader = new MvxViewModelLoader();
            var presenter = new MvxFormsPagePresenter(typeof(TFormsApplication).Assembly);
            ioc.RegisterSingleton<IMvxViewModelLoader>(loader);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(loader, presenter));
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxLogProvider>(new MvxLogProvider());
            InitializeFirstChance(ioc);
            var app = new TApplication();
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
            // The new application becomes Application.Current.
            MvxMainThread.Run(() => new TFormsApplication()).GetAwaiter().GetResult();
        }

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

        public virtual Task Start(object hint = null) => ioc.Resolve<IMvxAppStart>().StartAsync(hint);
    }
}

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>Marks the Mvx pages, whose BindingContext is the view model that binding sets read.</summary>
    public interface IMvxBindingContextOwner
    {
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this IMvxBindingContextOwner owner)
            where TOwningTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>((TOwningTarget)owner);
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        readonly TOwningTarget owner;
        readonly List<IMvxApplicable> bindings = new List<IMvxApplicable>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) => this.owner = owner;

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var binding = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            bindings.Add(binding);
            return binding;
        }

        public void Apply()
        {
            foreach (var binding in bindings)
                binding.Apply((owner as BindableObject)?.BindingContext);
        }
    }

    internal interface IMvxApplicable
    {
        void Apply(object source);
    }

    /// <summary>One-way binding of a target property to a source property: set now, and again on each change of the source.</summary>
    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxApplicable where TTarget : class
    {
        static readonly ConditionalWeakTable<object, Dictionary<string, Action>> applied = new ConditionalWeakTable<object, Dictionary<string, Action>>();
        readonly TTarget target;
        PropertyInfo targetProperty, sourceProperty;

        public MvxFluentBindingDescription(TTarget target) => this.target = target;

        /// <summary>
        /// Only the last member of the lambda is kept, and it is then read straight off the root
        /// source. A nested path such as vm =&gt; vm.A.B therefore does not follow A, unlike
        /// MvvmCross, which binds along the whole path.
        /// </summary>
        static PropertyInfo PropertyOf(LambdaExpression expression)
            => (PropertyInfo)((MemberExpression)(expression.Body is UnaryExpression unary ? unary.Operand : expression.Body)).Member;

        /// <summary>
        /// Every binding in this stub needs a For; one without it fails with a null reference when
        /// the set is applied. MvvmCross instead binds the target's default property when For is
        /// left out.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            targetProperty = PropertyOf(targetPropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            sourceProperty = PropertyOf(sourcePropertyPath);
            return this;
        }

        /// <summary>Replaces an earlier binding of the same target property, so applying again does not stack handlers.</summary>
        void IMvxApplicable.Apply(object source)
        {
            var targets = applied.GetOrCreateValue(target);
            if (targets.TryGetValue(targetProperty.Name, out var unbind))
                unbind();
            void Update() => targetProperty.SetValue(target, sourceProperty.GetValue(source));
            PropertyChangedEventHandler changed = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == sourceProperty.Name)
                    Update();
            };
            Update();
            if (source is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += changed;
                targets[targetProperty.Name] = () => notifying.PropertyChanged -= changed;
            }
        }
    }
}
