/*
 * Exposes two boolean settings, whether products and whether work items are fetched zipped, for a
 * screen to toggle. Prepare loads both flags from IAppSettings, and ViewDisappearing writes both
 * back. Changes are therefore stored only when the view goes away, with no separate save command
 * or confirmation.
 */
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Refit;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Settings;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class HiddenSettingsViewModel : BaseViewModel
    {
        private readonly IAppSettings appSettings;
        private readonly IUserDialogs userDialogs;
        private readonly IMvxNavigationService navigationService;

        private bool getProductsZipped;
        private bool getWorkItemsZipped;

        public HiddenSettingsViewModel(
            IAppSettings appSettings,
            IUserDialogs userDialogs,
            IMvxNavigationService navigationService)
        {
            this.appSettings = appSettings;
            this.userDialogs = userDialogs;
            this.navigationService = navigationService;
        }

        public override void Prepare()
        {
            base.Prepare();

            GetProductsZipped = appSettings.GetProductsZipped;
            GetWorkItemsZipped = appSettings.GetWorkItemsZipped;
        }

        /// <summary>
        /// Both flags are written back every time, even when unchanged, and before the base call,
        /// so the settings are stored before the base disappearance handling runs.
        /// </summary>
        public override void ViewDisappearing()
        {
            appSettings.GetProductsZipped = GetProductsZipped;
            appSettings.GetWorkItemsZipped = GetWorkItemsZipped;

            base.ViewDisappearing();
        }

        public bool GetProductsZipped
        {
            get => getProductsZipped;
            set
            {
                // Assigning the value the flag already holds returns early without raising
                // PropertyChanged.
                if (getProductsZipped == value)
                    return;

                getProductsZipped = value;
                RaisePropertyChanged();
            }
        }

        public bool GetWorkItemsZipped
        {
            get => getWorkItemsZipped;
            set
            {
                if (getWorkItemsZipped == value)
                    return;

                getWorkItemsZipped = value;
                RaisePropertyChanged();
            }
        }
    }
}
