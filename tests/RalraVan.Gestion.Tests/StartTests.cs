using System.Threading.Tasks;
using PhoneStandIn;
using RalraVan.Gestion.UI.Views;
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
            Assert.Contains("[Picker Empresa] Gardabex Software (Gardabex Software | Náutica Austral SA)", screen);
            Assert.Contains("[Button INGRESAR]", screen);
        }

        [Fact]
        public async Task KeptLoginOpensMainOnRestart()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await AppSession.Shown<HomeView>();
            await session.Restart();
            await AppSession.Shown<HomeView>();
        }
    }
}
