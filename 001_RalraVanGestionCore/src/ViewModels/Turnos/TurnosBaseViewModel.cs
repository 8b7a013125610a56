/*
 * Supplies Turnos view models with their shared dependencies, filter and multi-select flags, the
 * app version text and a back command that closes the current view model. The generic subclass
 * adds IMvxViewModel<T>, so navigation can hand a typed parameter to Prepare, which each concrete
 * screen must implement. Each flag setter returns early on an unchanged value, so notifications
 * are raised only on real changes.
 */
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Services;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    public abstract class TurnosBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// These are protected so that subclasses can use the same navigation, dialog and Turnos
        /// services the constructor stores.
        /// </summary>
        protected readonly IMvxNavigationService navigationService;
        protected readonly IUserDialogs userDialogs;
        protected readonly ITurnosService turnosService;

        private bool _hasFilter;

        public bool HasFilter
        {
            get => _hasFilter;
            set
            {
                if (_hasFilter == value)
                    return;
                _hasFilter = value;
                RaisePropertyChanged(() => HasFilter);
            }
        }

        private bool _filterExtended;

        public bool FilterExtended
        {
            get => _filterExtended;
            set
            {
                if (_filterExtended == value)
                    return;
                _filterExtended = value;
                RaisePropertyChanged(() => FilterExtended);
            }
        }

        public string VersionNumber => AppInfo.VersionString;

        /// <summary>
        /// Returns null unless a subclass overrides it.
        /// </summary>
        public virtual string Title => null;

        private bool _makeMultiSelect;

        public bool MakeMultiSelect
        {
            get => _makeMultiSelect;
            set
            {
                if (_makeMultiSelect == value)
                    return;
                _makeMultiSelect = value;
                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        /// <summary>
        /// A new command is built on each read, and the property is virtual so that a subclass can
        /// supply a different back behaviour.
        /// </summary>
        public virtual OneTapButtonCommand GoBackCommand => new OneTapButtonCommand(() => navigationService.Close(this));

        public TurnosBaseViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ITurnosService turnosService)
        {
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.turnosService = turnosService;
        }
    }

    public abstract class TurnosBaseViewModel<T> : TurnosBaseViewModel, IMvxViewModel<T>
    {
        /// <summary>
        /// Each subclass must implement this. Unlike the security screens, the base defines no
        /// handling for a null parameter.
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
