using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Services;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    /// <summary>
    /// Variant for screens opened with a navigation parameter of type T.
    /// </summary>
    public abstract class TurnosBaseViewModel<T> : TurnosBaseViewModel, IMvxViewModel<T>
    {
        /// <summary>
        /// Each derived screen receives its parameter here before it is shown.
        /// </summary>
        public abstract void Prepare(T parameter);

        protected TurnosBaseViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ITurnosService turnosService) : base(navigationService, userDialogs, turnosService)
        {
        }
    }
}
