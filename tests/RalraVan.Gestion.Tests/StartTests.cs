/*
 * Covers start and login against the session's server. The login page lists the server's
 * companies, and a login stores the token and user code, syncs and opens the home page. Empty
 * fields and a wrong password are refused with alerts. The keep-logged-in box decides which page a
 * restart opens, and a kept login starts and syncs offline from what the device holds.
 */
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using PhoneStandIn;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsLoginWithTheServersCompanies()
        {
            await using var session = await AppSession.StartAsync();
            await AppSession.Shown<LoginView>();
            string screen = await Phone.OnMainThread(() => Phone.Screen());
            // The picker line shows its title, the selected company and, in parentheses, all its
            // items separated by " | ".
            Assert.Contains("[Picker Empresa] Gardabex Software (Gardabex Software | Náutica Austral SA)", screen);
            Assert.Contains("[Button INGRESAR]", screen);
        }

        [Fact]
        public async Task LoginKeepsTheTokenAndClientSyncsAndOpensMain()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await AppSession.Shown<HomeView>();
            Assert.Contains("Marina del Plata SRL", await Phone.OnMainThread(() => Phone.Screen()));
            var storage = Mvx.IoCProvider.Resolve<ISecureStorageRepository>();
            // The stored token must be one for which the server's Store holds an open session.
            Assert.True(session.Store.Sessions.ContainsKey(await storage.GetUserToken()));
            Assert.Equal("10045", await storage.GetUserCode());
            // Six products are on the device right after login, so the login has already synced.
            Assert.Equal(6, (await Mvx.IoCProvider.Resolve<IProductRepository>().GetAllProducts()).Count);
        }

        [Fact]
        public async Task LoginRejectsAnEmptyFieldAndAWrongPassword()
        {
            await using var session = await AppSession.StartAsync();
            // An empty password shows the fill-in alert.
            await session.Login("cliente", "");
            Assert.Equal("RalraVan Gestión: Debe completar todos los campos", AppSession.Dialogs);
            UserDialogs.Instance.Clear();
            await session.Login("cliente", "mala");
            Assert.Equal("Error: Usuario o contraseña incorrectos.\nCódigo de error: 1", AppSession.Dialogs);
            // The loading indicator is hidden again after the failed login, and no session is
            // opened on the server.
            Assert.False(UserDialogs.Instance.IsLoading);
            Assert.Empty(session.Store.Sessions);
            await AppSession.Shown<LoginView>();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task KeepLoggedInDecidesThePageOnRestart(bool keep)
        {
            // A login kept before, then closed: the next login stores what its box says.
            await using var session = await AppSession.StartAsync(login: true);
            await ShellTests.OpenMenu("Cerrar sesión");
            await AppSession.Shown<LoginView>();
            // The box is ticked by default here, so one tap unticks it.
            if (!keep)
                await Phone.Tap(await Phone.Find<CheckBox>());
            await session.Login("cliente", "clave123");
            await AppSession.Shown<HomeView>();
            await session.Restart();
            if (keep)
                await AppSession.Shown<HomeView>();
            else
                await AppSession.Shown<LoginView>();
        }

        [Fact]
        public async Task OfflineStartWithAKeptLoginOpensMainAndSyncsFromTheDevice()
        {
            await using var session = await AppSession.StartAsync(login: true);
            // Inside Offline the restart opens the home page, and the sync still reports success
            // with the six products already on the device.
            await AppSession.Offline(async () =>
            {
                await session.Restart();
                await AppSession.Shown<HomeView>();
                await ShellTests.OpenMenu("Sincronizar");
                Assert.Equal("RalraVan Gestión: Sincronización exitosa", AppSession.Dialogs);
                Assert.Equal(6, (await Mvx.IoCProvider.Resolve<IProductRepository>().GetAllProducts()).Count);
            });
        }
    }
}
