// Part of the MvvmCross replacement written for this tree: the navigation service, the presentation hints,
// the Forms presentation attributes and the Forms page presenter that honours them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Navigation.EventArguments
{
    public interface IMvxNavigateEventArgs
    {
    }
}

namespace MvvmCross.Presenters.Hints
{
    public abstract class MvxPresentationHint
    {
    }

    public class MvxPopToRootPresentationHint : MvxPresentationHint
    {
        public MvxPopToRootPresentationHint(bool animate = true) => Animated = animate;
        public bool Animated { get; }
    }

    public class MvxPopPresentationHint : MvxPresentationHint
    {
        public MvxPopPresentationHint(Type viewModelToPopTo, bool animate = true)
        {
            ViewModelToPopTo = viewModelToPopTo;
            Animated = animate;
        }

        public Type ViewModelToPopTo { get; }
        public bool Animated { get; }
    }

    public class MvxRemovePresentationHint : MvxPresentationHint
    {
        public MvxRemovePresentationHint(Type viewModelToRemove) => ViewModelToRemove = viewModelToRemove;
        public Type ViewModelToRemove { get; }
    }
}

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Declares no BeforeNavigate, AfterNavigate, BeforeClose or AfterClose events and no
    /// navigation that returns a result, all of which MvvmCross's IMvxNavigationService offers.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate(Type viewModelType);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }

    /// <summary>Loads the view model (construct, Prepare, Initialize started), has the presenter show its page, then awaits Initialize.</summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        readonly IMvxViewModelLoader loader;
        readonly Forms.Presenters.MvxFormsPagePresenter presenter;
        long order;

        public MvxNavigationService(IMvxViewModelLoader loader, Forms.Presenters.MvxFormsPagePresenter presenter)
        {
            this.loader = loader;
            this.presenter = presenter;
        }

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel => Navigate(typeof(TViewModel));

        public Task<bool> Navigate(Type viewModelType)
            => Show(() => loader.LoadViewModel(new MvxViewModelRequest(viewModelType), null, null));

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
            => Show(() => loader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), param, null, null));

        async Task<bool> Show(Func<IMvxViewModel> load)
        {
            var requested = Interlocked.Increment(ref order);
            var viewModel = load();
            // As in MvvmCross, the page is shown while Initialize runs, so Initialize can close it.
            var shown = await presenter.Show(viewModel, requested);
            await viewModel.InitializeTask.TaskCompleted;
            return shown;
        }

        public Task<bool> Close(IMvxViewModel viewModel) => presenter.Close(viewModel);

        public Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
            => presenter.ChangePresentation(hint);
    }
}

namespace MvvmCross.Forms.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class MvxPagePresentationAttribute : Attribute
    {
        public bool WrapInNavigationPage { get; set; } = true;
        public bool NoHistory { get; set; }
    }

    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
    {
    }

    public enum MasterDetailPosition { Root, Master, Detail }

    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail) => Position = position;
        public MasterDetailPosition Position { get; set; }
    }

    public enum TabbedPosition { Root, Tab }

    public class MvxTabbedPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxTabbedPagePresentationAttribute(TabbedPosition position = TabbedPosition.Tab) => Position = position;
        public TabbedPosition Position { get; set; }
    }
}

namespace MvvmCross.Forms.Presenters
{
    /// <summary>
    /// Shows the page XView for XViewModel (found in the views' assembly) as its attribute says, on the main thread:
    /// a master-detail Root (or a NoHistory page) becomes Application.MainPage, wrapped in a NavigationPage unless
    /// WrapInNavigationPage is false; Master and Detail go into the shown master-detail page; a Tab goes into the
    /// shown tabbed page, in the order it was asked for; any other page (a tabbed Root too) is pushed on the
    /// innermost shown NavigationPage. A page leaving the screen for good has its view model's ViewDestroy called.
    /// </summary>
    public class MvxFormsPagePresenter
    {
        static readonly BindableProperty OrderProperty = BindableProperty.CreateAttached("MvxOrder", typeof(long), typeof(MvxFormsPagePresenter), 0L);
        readonly Assembly viewAssembly;
        MasterDetailPage pendingRoot;
        TaskCompletionSource<bool> pendingShown;

        public MvxFormsPagePresenter(Assembly viewAssembly) => this.viewAssembly = viewAssembly;

        static Application App => Application.Current;

        static IMvxViewModel ViewModelOf(Page page) => (page as IMvxPage)?.ViewModel;

        Type ViewTypeFor(Type viewModelType)
        {
            // Looks for the page only by simple type name, and only in the one assembly given to
            // the constructor, taking the first match, so AbcViewModel gives AbcView. MvvmCross
            // also honours MvxViewFor attributes and searches every registered view assembly.
            var name = viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length);
            return viewAssembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract)
                ?? throw new InvalidOperationException("MvxFormsPagePresenter: no page " + name + " for " + viewModelType.FullName);
        }

        /// <summary>The pages on screen from MainPage down: a NavigationPage's current page, a master-detail's Detail, a tabbed page's current tab.</summary>
        static IEnumerable<Page> ShownChain()
        {
            for (var page = App?.MainPage; page != null;)
            {
                yield return page;
                page = page is NavigationPage navigation ? navigation.CurrentPage
                    : page is MasterDetailPage masterDetail ? masterDetail.Detail
                    : (page as TabbedPage)?.CurrentPage;
            }
        }

        /// <summary>Every page held by MainPage, with the container holding it.</summary>
        static IEnumerable<(Page page, Page parent)> All(Page page, Page parent = null)
        {
            if (page == null)
                yield break;
            yield return (page, parent);
            var children = page is NavigationPage navigation ? navigation.Navigation.NavigationStack
                : page is MasterDetailPage masterDetail ? new[] { masterDetail.Master, masterDetail.Detail }
                : page is TabbedPage tabbed ? tabbed.Children : (IEnumerable<Page>)Array.Empty<Page>();
            foreach (var child in children.ToList())
                foreach (var item in All(child, page))
                    yield return item;
        }

        static void Destroy(Page page)
        {
            foreach (var (each, _) in All(page).Reverse().ToList())
                ViewModelOf(each)?.ViewDestroy(true);
        }

        static Page Wrap(Page page, bool wrap)
        {
            if (!wrap)
                return page;
            var navigation = new NavigationPage(page) { Title = page.Title, IconImageSource = page.IconImageSource };
            navigation.Popped += (s, e) => Destroy(e.Page);
            navigation.PoppedToRoot += (s, e) => { foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages) Destroy(popped); };
            return navigation;
        }

        static void SetRoot(Page page)
        {
            var old = App.MainPage;
            App.MainPage = page;
            Destroy(old);
        }

        public Task<bool> Show(IMvxViewModel viewModel, long order) => MvxMainThread.Post(async () =>
        {
            var page = (Page)Activator.CreateInstance(ViewTypeFor(viewModel.GetType()));
            page.SetValue(OrderProperty, order);
            ((IMvxPage)page).ViewModel = viewModel;
            page.Appearing += (s, e) => viewModel.ViewAppearing();
            page.Disappearing += (s, e) => viewModel.ViewDisappearing();
            viewModel.ViewCreated();
            // A page without an attribute is always treated as a content page here, whatever its
            // type. MvvmCross instead picks a Root master-detail or tabbed attribute when the page
            // is a master-detail or tabbed page.
            var attribute = page.GetType().GetCustomAttribute<MvxPagePresentationAttribute>(true) ?? new MvxContentPagePresentationAttribute();
            var masterDetail = pendingRoot ?? ShownChain().OfType<MasterDetailPage>().LastOrDefault();
            switch (attribute)
            {
                case MvxMasterDetailPagePresentationAttribute md when md.Position == MasterDetailPosition.Root:
                    // Forms takes a master-detail page into a container only once its Master and Detail are set.
                    pendingRoot = (MasterDetailPage)page;
                    pendingShown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    return await pendingShown.Task;
                case MvxMasterDetailPagePresentationAttribute md when masterDetail == null:
                    return false;
                case MvxMasterDetailPagePresentationAttribute md:
                    var old = md.Position == MasterDetailPosition.Master ? masterDetail.Master : masterDetail.Detail;
                    if (md.Position == MasterDetailPosition.Master)
                        masterDetail.Master = Wrap(page, attribute.WrapInNavigationPage);
                    else
                        masterDetail.Detail = Wrap(page, attribute.WrapInNavigationPage);
                    Destroy(old);
                    if (masterDetail == pendingRoot && masterDetail.Master != null && masterDetail.Detail != null)
                    {
                        pendingRoot = null;
                        SetRoot(Wrap(masterDetail, masterDetail.GetType().GetCustomAttribute<MvxPagePresentationAttribute>(true).WrapInNavigationPage));
                        pendingShown.SetResult(true);
                    }
                    return true;
                case MvxTabbedPagePresentationAttribute tab when tab.Position == TabbedPosition.Tab:
                    var tabbed = ShownChain().OfType<TabbedPage>().LastOrDefault();
                    if (tabbed == null)
                        return false;
                    var index = tabbed.Children.Count(child => (long)child.GetValue(OrderProperty) < order);
                    var wrapped = Wrap(page, attribute.WrapInNavigationPage);
                    wrapped.SetValue(OrderProperty, order);
                    tabbed.Children.Insert(index, wrapped);
                    if (index == 0)
                        tabbed.CurrentPage = wrapped;
                    return true;
            }
            var top = ShownChain().OfType<NavigationPage>().LastOrDefault();
            if (attribute.NoHistory || top == null)
                SetRoot(Wrap(page, attribute.WrapInNavigationPage));
            else
                await top.PushAsync(page);
            return true;
        });

        public Task<bool> Close(IMvxViewModel viewModel) => MvxMainThread.Post(() => Remove(item => ViewModelOf(item) == viewModel));

        /// <summary>Takes each matching page off its NavigationPage (popping it when on top) or its tabbed page.</summary>
        async Task<bool> Remove(Func<Page, bool> match)
        {
            var found = false;
            foreach (var (page, parent) in All(App?.MainPage).Where(item => match(item.page)).ToList())
            {
                if (parent is NavigationPage navigation && navigation.Navigation.NavigationStack.Count > 1)
                {
                    if (navigation.CurrentPage == page)
                        await navigation.PopAsync();
                    else
                    {
                        navigation.Navigation.RemovePage(page);
                        Destroy(page);
                    }
                }
                else if (parent is TabbedPage tabbed)
                {
                    tabbed.Children.Remove(page);
                    Destroy(page);
                }
                else
                    continue;
                found = true;
            }
            return found;
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => MvxMainThread.Post(async () =>
        {
            var top = ShownChain().OfType<NavigationPage>().LastOrDefault();
            switch (hint)
            {
                case MvxRemovePresentationHint remove:
                    return await Remove(page => ViewModelOf(page)?.GetType() == remove.ViewModelToRemove);
                case MvxPopToRootPresentationHint popToRoot when top != null:
                    await top.PopToRootAsync(popToRoot.Animated);
                    return true;
                case MvxPopPresentationHint pop when top != null:
                    while (top.Navigation.NavigationStack.Count > 1 && ViewModelOf(top.CurrentPage)?.GetType() != pop.ViewModelToPopTo)
                        await top.PopAsync(pop.Animated);
                    return true;
            }
            // Any other hint, and a pop hint when no NavigationPage is shown, gives false. This
            // presenter cannot register handlers for further hint types, which MvvmCross
            // presenters allow.
            return false;
        });
    }
}
