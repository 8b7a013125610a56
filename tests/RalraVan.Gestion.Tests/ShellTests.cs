/*
 * Checks the app shell: the drawer menu and home tiles, sync from the menu, the hidden settings
 * behind the login header, closing the session, the settings page and the contact actions. The
 * helpers work on the main page, a NavigationPage whose current page is a MainView with a drawer
 * (IsPresented) and a Detail navigation stack. OpenMenu opens the drawer and taps a label inside
 * MenuView, and BackToHome pops Detail to its root. The catalogue helpers compare what the app's
 * repositories hold with session.Store, the data the app syncs against, and they lock Store for
 * every read and change.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using PhoneStandIn;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.UI.Components;
using RalraVan.Gestion.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// Starts at the element itself and walks up the Parent chain. It returns true as soon as
        /// one is a T, and false once a null parent ends the chain. This tells apart the same text
        /// in the drawer and in a home tile.
        /// </summary>
        static bool In<T>(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is T)
                    return true;
            return false;
        }

        /// <summary>
        /// Casts without checks, so it holds only while the main page is a NavigationPage showing a
        /// MainView, that is, after login.
        /// </summary>
        static MainView MainPage() => (MainView)((NavigationPage)Application.Current.MainPage).CurrentPage;

        /// <summary>Opens the drawer (the hamburger) and taps the entry.</summary>
        internal static async Task OpenMenu(string label)
        {
            // The drawer is shown first so that its labels can be found and tapped.
            await Phone.OnMainThread(() => MainPage().IsPresented = true);
            // Limiting the search to labels inside MenuView keeps it off the home tile with the
            // same text.
            await Phone.Tap(await Phone.Find<Label>(l => l.Text == label && In<MenuView>(l)));
            await Phone.WaitSettled();
        }

        static async Task BackToHome()
        {
            // Pops the drawer page's Detail stack, not the outer navigation page, so the MainView
            // stays.
            await Phone.OnMainThread(() => ((NavigationPage)MainPage().Detail).PopToRootAsync());
            // Done once every shown page is the home page or the menu.
            await Phone.WaitUntil(() => Phone.ShownPages().All(p => p is HomeView || p is MenuView));
        }

        /// <summary>Three taps on the login header, as the hidden settings are opened.</summary>
        static async Task OpenHiddenSettings()
        {
            // The header is the StackLayout placed directly in an AbsoluteLayout of the login
            // page.
            var header = await Phone.Find<StackLayout>(s => s.Parent is AbsoluteLayout && In<LoginView>(s));
            // Exactly three taps, each awaited before the next.
            for (int i = 0; i < 3; i++)
                await Phone.Tap(header);
            await AppSession.Shown<HiddenSettingsView>();
        }

        static async Task<string[]> CatalogueNames()
        {
            // Reads the app's own repositories, that is, what the device stored after syncing.
            var products = await Mvx.IoCProvider.Resolve<IProductRepository>().GetAllProducts();
            var workItems = await Mvx.IoCProvider.Resolve<IWorkItemRepository>().GetAllWorkItems();
            // Product and work item names merged into one sorted list, so source order does not
            // matter when comparing with StoreCatalogue.
            return products.Select(p => p.ProductName).Concat(workItems.Select(w => w.ItemName)).OrderBy(n => n).ToArray();
        }

        static string[] StoreCatalogue(AppSession session)
        {
            // Only products with CompanyId 1 are counted, and the app's list must hold exactly
            // those plus every work item.
            lock (session.Store)
                return session.Store.Products.Where(p => p.CompanyId == 1).Select(p => p.ProductName)
                    .Concat(session.Store.WorkItems.Select(w => w.ItemName)).OrderBy(n => n).ToArray();
        }

        static void ChangeCatalogue(AppSession session)
        {
            lock (session.Store)
            {
                // Renames the first product and drops the third work item, so a sync that copied
                // nothing fails the comparison; Store needs at least three work items.
                session.Store.Products[0].ProductName = "Aceite 2T 500 ml";
                session.Store.WorkItems.RemoveAt(2);
            }
        }

        [Fact]
        public async Task EachMenuEntryAndHomeTileOpensItsPage()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await Phone.OnMainThread(() => MainPage().IsPresented = true);
            // Menu labels are those inside both a CollectionView and the MenuView, so other labels
            // of the drawer are left out.
            var menu = await Phone.OnMainThread(() => Phone.Elements().OfType<Label>().Where(l => In<CollectionView>(l) && In<MenuView>(l)).Select(l => l.Text).ToList());
            Assert.Equal(new[] { "Nuevo ticket", "Mis tickets", "Mis pendientes", "Nuevo pedido", "Mis pedidos", "Cuenta corriente", "Comprobantes pendientes",
                "Productos", "Configuración", "Sincronizar", "Acerca de", "Cerrar sesión" }, menu);
            var tiles = await Phone.OnMainThread(() => Phone.Elements().OfType<HomeItemComponent>().Select(t => t.Title).ToList());
            Assert.Equal(new[] { "Nuevo ticket", "Mis tickets", "Nuevo pedido", "Mis pedidos", "Cuenta corriente", "Comprobantes pendientes",
                "Productos", "Configuración", "Mis pendientes" }, tiles);
            // For each entry, the page its menu item opens and the page its tile opens; null means
            // there is no tile to tap.
            var pages = new (string Label, Type Menu, Type Tile)[]
            {
                ("Nuevo ticket", typeof(TicketRequestView), typeof(TicketRequestView)),
                ("Mis tickets", typeof(MyTicketsView), typeof(MyTicketsView)),
                ("Mis pendientes", typeof(MyPendingsView), typeof(MyPendingsView)),
                // The menu opens the order tabs with no order (trolley and summary); the tile opens a new order.
                ("Nuevo pedido", typeof(OrdersShoppingTrolleyView), typeof(OrdersProductsView)),
                ("Mis pedidos", typeof(OrdersListView), typeof(OrdersListView)),
                ("Cuenta corriente", typeof(CurrentAccountView), typeof(CurrentAccountView)),
                ("Comprobantes pendientes", typeof(OpenVouchersView), typeof(OpenVouchersView)),
                ("Productos", typeof(ProductsView), typeof(ProductsView)),
                ("Configuración", typeof(ConfigView), typeof(ConfigView)),
                ("Acerca de", typeof(AboutUsView), null),
            };
            foreach (var (label, menuPage, tilePage) in pages)
            {
                await OpenMenu(label);
                // Waits for a shown page of exactly that type; GetType equality excludes
                // subclasses.
                await Phone.WaitUntil(() => Phone.ShownPages().Any(p => p.GetType() == menuPage), 10);
                // Choosing an entry also closes the drawer.
                Assert.False(await Phone.OnMainThread(() => MainPage().IsPresented));
                await BackToHome();
                // An entry with no tile is only tried from the menu.
                if (tilePage == null)
                    continue;
                await Phone.Tap(await Phone.Find<Label>(l => l.Text == label && In<HomeItemComponent>(l)));
                await Phone.WaitUntil(() => Phone.ShownPages().Any(p => p.GetType() == tilePage), 10);
                await BackToHome();
            }
            // The entry chosen last opens again.
            await OpenMenu("Acerca de");
            await AppSession.Shown<AboutUsView>();
        }

        [Fact]
        public async Task MenuSyncReplacesTheCatalogueAndSaysSuccessful()
        {
            await using var session = await AppSession.StartAsync(login: true);
            // Changes both the catalogue and the ticket categories in Store before the sync.
            // Dialogs recorded so far are cleared, so the sync's message is the only one.
            ChangeCatalogue(session);
            lock (session.Store)
                session.Store.NoveltyCategories.RemoveAt(0);
            UserDialogs.Instance.Clear();
            await OpenMenu("Sincronizar");
            await AppSession.Shown<HomeView>();
            // Equal rather than Contains: the sync leaves exactly this one message.
            Assert.Equal("RalraVan Gestión: Sincronización exitosa", AppSession.Dialogs);
            Assert.Equal(StoreCatalogue(session), await CatalogueNames());
            var categories = await Mvx.IoCProvider.Resolve<ISupportNoveltyCategoryRepository>().GetAllSupportNoveltyCategories();
            // The category removed from Store is gone on the device too, leaving these three.
            Assert.Equal(new[] { "Capacitación", "Facturación", "Hardware" }, categories.Select(c => c.NoveltyCategoryName).OrderBy(n => n));
        }

        /// <summary>Collects the app's own log of its HTTP requests (HttpLoggingHandler writes through Debug).</summary>
        sealed class RequestLog : TraceListener
        {
            /// <summary>
            /// Each WriteLine call adds one entry, and Write is ignored, so only whole lines are
            /// kept. The concurrent queue lets lines arrive from other threads while the test reads
            /// it.
            /// </summary>
            public readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) => Lines.Enqueue(message);
        }

        [Fact]
        public async Task HiddenSettingsKeepTheZippedSwitchesAndTheSyncUsesThem()
        {
            var log = new RequestLog();
            // Added before the app starts, so the first run's requests are logged too; it is
            // removed in finally so it does not stay for other tests.
            Trace.Listeners.Add(log);
            try
            {
                await using var session = await AppSession.StartAsync();
                await OpenHiddenSettings();
                // A tap toggles each box, and after the restart both read as ticked.
                foreach (var box in await Phone.OnMainThread(() => Phone.Elements().OfType<CheckBox>().ToList()))
                    await Phone.Tap(box);
                // Popping the outer navigation closes the hidden settings and returns to login.
                await Phone.OnMainThread(() => Application.Current.MainPage.Navigation.PopAsync());
                await AppSession.Shown<LoginView>();
                // The restart shows the switches were stored, not only held in memory.
                await session.Restart();
                await OpenHiddenSettings();
                // The screen text puts each label on one line and its box as "[x]" on the next.
                Assert.Contains("Bajar productos comprimidos\n[x]\nBajar rubros comprimidos\n[x]\n", await Phone.OnMainThread(() => Phone.Screen()));
                await Phone.OnMainThread(() => Application.Current.MainPage.Navigation.PopAsync());
                // The catalogue changes only now, so matching values below can only come from the
                // sync this login runs.
                ChangeCatalogue(session);
                await session.Login("cliente", "clave123");
                await AppSession.Shown<HomeView>();
                // Keeps each logged GET from its last slash; for example "HTTP request: GET
                // …/api/productobinary" gives "/productobinary".
                var requests = log.Lines.Where(l => l.StartsWith("HTTP request: GET")).Select(l => l.Substring(l.LastIndexOf('/'))).ToList();
                Assert.Contains("/productobinary", requests);
                Assert.Contains("/rubrobinary", requests);
                // Once zipped products are on, the plain product endpoint is not requested at all.
                Assert.DoesNotContain("/producto", requests);
                Assert.Equal(StoreCatalogue(session), await CatalogueNames());
            }
            finally
            {
                Trace.Listeners.Remove(log);
            }
        }

        [Fact]
        public async Task CloseSessionAsksThenClearsTheSessionAndGoesBackToLogin()
        {
            await using var session = await AppSession.StartAsync(login: true);
            var storage = Mvx.IoCProvider.Resolve<ISecureStorageRepository>();
            // The first confirmation is answered no: the question shows, while the page and the
            // token stay.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await OpenMenu("Cerrar sesión");
            Assert.Contains("RalraVan Gestión: ¿Realmente desea cerrar la sesión?", AppSession.Dialogs);
            Assert.DoesNotContain(Phone.ShownPages(), p => p is LoginView);
            Assert.NotEmpty(await storage.GetUserToken());
            // With no answer queued, the second close goes ahead.
            await OpenMenu("Cerrar sesión");
            await AppSession.Shown<LoginView>();
            // Token and user code are set to empty strings.
            Assert.Equal("", await storage.GetUserToken());
            Assert.Equal("", await storage.GetUserCode());
            // With no token left, a restart still opens on login.
            await session.Restart();
            await AppSession.Shown<LoginView>();
        }

        [Fact]
        public async Task ConfigSavesTheDaysAndShowsAndCopiesTheDeviceId()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await OpenMenu("Configuración");
            var page = await AppSession.Shown<ConfigView>();
            // The days entry is found by its placeholder "25" and set to 30.
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "25"), "30");
            // The page has exactly one toolbar item, and Single throws otherwise; activating it
            // saves.
            await Phone.OnMainThread(() => ((IMenuItemController)page.ToolbarItems.Single()).Activate());
            await Phone.WaitSettled();
            Assert.Equal("RalraVan Gestión: Configuración guardada correctamente", AppSession.Dialogs);
            // The copy control is the only image with a gesture recognizer.
            await Phone.Tap(await Phone.Find<Image>(i => i.GestureRecognizers.Any()));
            await Phone.WaitSettled();
            // The copied device id is sixteen lowercase hex digits.
            Assert.Matches("^[0-9a-f]{16}$", DeviceStandIn.ClipboardText);
            // EndsWith, because the save message recorded earlier is still in Dialogs.
            Assert.EndsWith("Id del dispositivo copiado al portapapeles", AppSession.Dialogs);
            await BackToHome();
            await Phone.Tap(await Phone.Find<Label>(l => l.Text == "Configuración" && In<HomeItemComponent>(l)));
            await AppSession.Shown<ConfigView>();
            string screen = await Phone.OnMainThread(() => Phone.Screen());
            // Reopened from its tile, the page shows the saved 30 in the entry whose placeholder
            // is 25.
            Assert.Contains("[Entry 25] 30\n", screen);
            Assert.Contains("Id del dispositivo:\n" + DeviceStandIn.ClipboardText + "\n", screen);
            Assert.Contains("Versión de la aplicación:\n" + DeviceStandIn.AppVersion + "\n", screen);
        }

        [Fact]
        public async Task AboutActionsReachThePhone()
        {
            await using var session = await AppSession.StartAsync(login: true);
            // These recorders are static and shared, so they are emptied before the taps.
            DeviceStandIn.DialedNumbers.Clear();
            DeviceStandIn.Emails.Clear();
            DeviceStandIn.OpenedUrls.Clear();
            Xamarin.Forms.OpenWhatsApp.Chat.Opened.Clear();
            await OpenMenu("Acerca de");
            await AppSession.Shown<AboutUsView>();
            // The phone, e-mail and web texts are tapped in turn.
            foreach (var text in new[] { "(0555) 010-0003", "soporte@empresa.example", "www.empresa.example" })
                await Phone.Tap(await Phone.FindText(text));
            // Every WhatsApp logo is tapped, and each opens a chat with its own number.
            foreach (var whatsApp in await Phone.OnMainThread(() => Phone.Elements().OfType<Image>().Where(i => ((FileImageSource)i.Source).File == "whatsapp_logo").ToList()))
                await Phone.Tap(whatsApp);
            await Phone.WaitSettled();
            // Only the digits are dialed, without the leading zero: "(0555) 010-0003" becomes
            // "5550100003".
            Assert.Equal(new[] { "5550100003" }, DeviceStandIn.DialedNumbers);
            Assert.Equal(new[] { "soporte@empresa.example" }, DeviceStandIn.Emails.Single().To);
            // The web text is opened with https added and a trailing slash.
            Assert.Equal(new[] { "https://www.empresa.example/" }, DeviceStandIn.OpenedUrls);
            Assert.Equal(new[] { "545550100002", "545550100003" }, Xamarin.Forms.OpenWhatsApp.Chat.Opened);
            // None of these actions shows a dialog.
            Assert.Empty(AppSession.Dialogs);
        }
    }
}
