/*
 * Typed shortcuts over IMvxViewModelLoader. Each builds an MvxViewModelRequest for TViewModel from
 * the optional bundles and passes null for the last two arguments. The result is cast with as, so
 * a loader result of another type comes back as null.
 */
using MvvmCross.ViewModels;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class ViewModelLoaderExtensions
    {
        public static TViewModel LoadViewModel<TViewModel>
        (this IMvxViewModelLoader viewModelLoader, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        where TViewModel : MvxViewModel
        {
            return viewModelLoader.LoadViewModel(
                new MvxViewModelRequest<TViewModel>(parameterBundle, presentationBundle), null, null) as TViewModel;
        }

        public static TViewModel LoadViewModel<TViewModel, TParameterForThisViewModel>
        (this IMvxViewModelLoader viewModelLoader,
            TParameterForThisViewModel parameter,
            IMvxBundle parameterBundle = null,
            IMvxBundle presentationBundle = null)
        where TViewModel : MvxViewModel
        {
            // This overload also hands the typed parameter to the loader.
            return viewModelLoader.LoadViewModel(
                new MvxViewModelRequest<TViewModel>(parameterBundle, presentationBundle), parameter, null, null) as TViewModel;
        }
    }
}
