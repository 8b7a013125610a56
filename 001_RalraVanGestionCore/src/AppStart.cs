/*
 * Chooses the first screen when the app launches. It starts an API version request without waiting
 * for it, then opens the main screen for a remembered login and the login screen otherwise.
 */
using System.Threading.Tasks;
using RalraVan.Gestion.Core.ViewModels;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Exceptions;

namespace RalraVan.Gestion.Core
{
    public class AppStart : MvxAppStart
    {
        private readonly IAppSettings appSettings;
        private readonly IAuthenticationService authenticationService;

        public AppStart(IMvxApplication app, IMvxNavigationService navigationService,
        IAppSettings appSettings, IAuthenticationService authenticationService) : base(app, navigationService)
        {
            this.appSettings = appSettings;
            this.authenticationService = authenticationService;
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            // Offline, the local provider throws at the call; the ping's result is ignored, so the start goes on.
            try
            {
                // Not awaited, so navigation never waits on the request; only a synchronous throw
                // reaches the catch below.
                authenticationService.GetApiVersionAsync().ConfigureAwait(false);
            }
            catch (NoInternetException)
            {
            }
            // Both flags must hold: a user who is logged in with KeepLoggedIn false still lands on
            // the login screen.
            if (appSettings.IsLoggedIn && appSettings.KeepLoggedIn)
            {
                return NavigationService.Navigate<MainViewModel>();
            }

            return NavigationService.Navigate<LoginViewModel>();
        }
    }
}
