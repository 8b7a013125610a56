using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using PhoneStandIn;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.ViewModels;
using RalraVan.Gestion.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    /// <summary>Products and orders (jobs J17-J27): the catalogue, a new order, its trolley and summary, My orders.</summary>
    public class OrdersTests
    {
        /// <summary>
        /// Reads the screen on the main thread, where the UI tree may be walked.
        /// </summary>
        static Task<string> Screen() => Phone.OnMainThread(() => Phone.Screen(false));

        /// <summary>
        /// Every tap waits for the phone to settle, so the next assertion sees the screen the tap
        /// led to.
        /// </summary>
        static async Task Tap(Element element)
        {
            await Phone.Tap(element);
            await Phone.WaitSettled();
        }

        static async Task Tap(string text) => await Tap(await Phone.FindText(text));

        /// <summary>
        /// Matches an Image or an ImageButton whose FileImageSource has the given file name.
        /// </summary>
        static async Task TapIcon(string file) => await Tap(await Phone.Find<View>(v => (v is Image || v is ImageButton)
            && ((v as Image)?.Source ?? (v as ImageButton)?.Source) is FileImageSource f && f.File == file));

        /// <summary>
        /// Finds a product row's label by its text and the item code of its
        /// OrderProductItemViewModel. The tests also await it alone, as a check that the row shows
        /// that text.
        /// </summary>
        static Task<Label> InRow(string code, string text) =>
            Phone.Find<Label>(l => l.Text == text && (l.BindingContext as OrderProductItemViewModel)?.ItemCode == code);

        static async Task Tab(string title)
        {
            await Phone.OnMainThread(() =>
            {
                // Assumes the first shown page is a child of a TabbedPage; the cast fails anywhere
                // else. First throws if no tab has the exact title.
                var tabs = (TabbedPage)Phone.ShownPages()[0].Parent;
                tabs.CurrentPage = tabs.Children.First(c => c.Title == title);
            });
            await Phone.WaitSettled();
        }

        static async Task TypeQuantity(string text)
        {
            // The quantity popup's entry is the one with placeholder "0"; confirming right after
            // typing is what applies it.
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "0"), text);
            await Tap("CONFIRMAR");
        }

        /// <summary>
        /// Runs a scalar query on the app's own SQLite connection, so it sees exactly what the app
        /// saved.
        /// </summary>
        static Task<T> Sql<T>(string sql) => Mvx.IoCProvider.Resolve<ISQLiteAdapter>().Connection.ExecuteScalarAsync<T>(sql);

        /// <summary>The trolley row in SQLite, read through the app's repository.</summary>
        static async Task<string> Trolley()
        {
            var trolley = await Mvx.IoCProvider.Resolve<IProductShopingItemsListRepository>().GetItemAsync();
            // Gives null when no trolley row exists and "" when the row has no products. Otherwise
            // the lines are sorted by code, for example "ACE-1040 x3, CAB-012 x1".
            return trolley == null ? null : string.Join(", ", trolley.Products.OrderBy(p => p.ProductId).Select(p => $"{p.ProductId} x{p.Amount}"));
        }

        static async Task<float> Amount(string code) =>
            (await Mvx.IoCProvider.Resolve<IProductShopingItemsListRepository>().GetItemAsync())?.Products.FirstOrDefault(p => p.ProductId == code)?.Amount ?? 0;

        /// <summary>Waits (the trolley is written off the main thread) until the condition holds.</summary>
        static async Task Eventually(Func<Task<bool>> condition)
        {
            // Polls every 50 ms for up to 20 s; on timeout the assertion message carries the
            // screen as it was.
            for (var end = DateTime.UtcNow.AddSeconds(20); !await condition(); await Task.Delay(50))
                Assert.True(DateTime.UtcNow < end, "Not reached in time; the screen shows:\n" + await Screen());
        }

        /// <summary>Taps "+" or "-" on a product row and waits until the trolley holds the new amount.</summary>
        static async Task Step(string code, string sign)
        {
            // The expected amount is taken before the tap and never goes below zero, so "-" on an
            // amount of 0 expects 0 again.
            float expected = Math.Max(0, await Amount(code) + (sign == "+" ? 1 : -1));
            await Tap(await InRow(code, sign));
            await Eventually(async () => await Amount(code) == expected);
        }

        static async Task NewOrder()
        {
            await Tap("Nuevo pedido");
            await OrderFlowLoaded();
        }

        /// <summary>Waits for the order flow's products tab and the flow's load.</summary>
        static async Task OrderFlowLoaded()
        {
            await AppSession.Shown<OrdersProductsView>();
            // Also waits for the tab container's view model to finish loading, because rows are
            // not complete before that.
            await Phone.WaitUntil(() => (Phone.ShownPages()[0].Parent.BindingContext as BaseViewModel)?.LoadTask?.Task.IsCompleted == true);
        }

        /// <summary>From home: a new order, one "+" per code, saved with the remarks; ends on My orders.</summary>
        static async Task SaveNewOrder(string remarks, params string[] codes)
        {
            await NewOrder();
            // One "+" per listed code, so a code given twice ends with amount 2.
            foreach (var code in codes)
                await Step(code, "+");
            await Tab("RESUMEN");
            await Phone.Type(await Phone.Find<Editor>(), remarks);
            await Tap("GUARDAR");
            await AppSession.Shown<OrdersListView>();
        }

        /// <summary>
        /// Matches only the remarks label of a My orders row, not the same text elsewhere, such as
        /// in the editor.
        /// </summary>
        static Task<Element> OrderRow(string remarks) =>
            Phone.Find<Element>(e => e is Label l && l.Text == remarks && e.BindingContext is OrdersListItemViewModel);

        [Fact]
        public async Task CatalogueFiltersByWordsStockAndWorkItemAndShowsTheDetail()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await Tap("Productos");
            await AppSession.Shown<ProductsView>();
            // Catalogue rows print as code, name, stock and price.
            Assert.Contains("* ACE-1040 | Aceite motor fuera de borda 1 L | Stock: 36 | $ 8450.5\n  * BEN-500", await Screen());

            await Phone.Type(await Phone.Find<Entry>(), "de ca");
            await Phone.WaitSettled();
            Assert.Equal(new[] { "CAB-012" }, await Codes());
            await Tap("CAB-012");
            Assert.Contains("$ 15300\nCAMBIABLE\nBONIFICABLE\n", await Screen());
            await TapIcon("ic_close");
            await Phone.Type(await Phone.Find<Entry>(), "");
            await Phone.WaitSettled();
            // Clearing the words brings back all six products.
            Assert.Equal(6, (await Codes()).Length);

            await TapIcon("ic_filter");
            var pickers = await Phone.OnMainThread(() => Phone.Elements().OfType<Picker>().ToList());
            await Phone.OnMainThread(() => pickers[0].SelectedIndex = 1);
            await Phone.WaitSettled();
            Assert.Equal(new[] { "ACE-1040", "BEN-500", "CAB-012", "CHA-001" }, await Codes());
            // Both pickers at index 2 leave only DEF-300.
            await Phone.OnMainThread(() => { pickers[0].SelectedIndex = 2; pickers[1].SelectedIndex = 2; });
            await Phone.WaitSettled();
            Assert.Equal(new[] { "DEF-300" }, await Codes());
            // Words that match nothing leave the list empty, whatever the work item and stock.
            await Phone.Type(await Phone.Find<Entry>(), "nada coincide");
            await Phone.WaitSettled();
            Assert.Empty(await Codes());
            await Phone.Type(await Phone.Find<Entry>(), "");
            await Phone.WaitSettled();
            // Clearing the words keeps the picker filters, so only DEF-300 comes back.
            Assert.Equal(new[] { "DEF-300" }, await Codes());

            await Tap("DEF-300");
            string detail = await Screen();
            // The detail shows DEF-300's stock of -2 as it is, and no CAMBIABLE tag.
            Assert.Contains("Datos del producto\nCódigo\nPresentación\nDEF-300\n2\nDefensa inflable 30 cm\nStock:\n-2\nPrecio por unidad:\n$ 9900\n", detail);
            Assert.DoesNotContain("CAMBIABLE", detail);

            // Counts only labels whose text is the code of their own Product, so each product row
            // is counted once.
            Task<string[]> Codes() => Phone.OnMainThread(() => Phone.Elements().OfType<Label>()
                .Where(l => l.BindingContext is Product && l.Text == ((Product)l.BindingContext).ProductId).Select(l => l.Text).ToArray());
        }

        [Fact]
        public async Task QuantitiesArePlusMinusTypedOrOneForManyAndPricelessItemsAreRefused()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await NewOrder();

            await Tap("ACE-1040");
            // Text that is not a number shows an error toast and leaves the amount at 0.
            await TypeQuantity("abc");
            Assert.Contains("! Toast: Algo salió mal", await Screen());
            await InRow("ACE-1040", "0");
            await Tap("ACE-1040");
            await TypeQuantity("3");
            // 3 x 8450.5 = 25351.5.
            await InRow("ACE-1040", "$ 25351.5");

            await Step("CAB-012", "+");
            await Step("CAB-012", "+");
            await Step("CAB-012", "-");
            // The steps +, +, - leave 1.
            await InRow("CAB-012", "1");
            Assert.Equal("ACE-1040 x3, CAB-012 x1", await Trolley());

            await Tap("CHA-001");
            // CHA-001 has no price, so the edit popup is refused and never opens.
            Assert.Contains("! Alert: RalraVan Gestión: No puede editar este ítem porque no tiene precio", await Screen());
            Assert.DoesNotContain("Editar producto", await Screen());

            // In multiselect, tapping DEF-300 twice deselects it, so only BEN-500 and FIL-220 get
            // the amount.
            await TapIcon("ic_multiselect");
            await Tap("BEN-500");
            await Tap("FIL-220");
            await Tap("DEF-300");
            await Tap("DEF-300");
            await TapIcon("ic_multiselect");
            await Tap("CONFIRMAR");
            // An empty amount and an amount of 0 are both rejected by the same message.
            Assert.Contains("Debe ingresar un valor", await Screen());
            await TypeQuantity("0");
            Assert.Contains("Debe ingresar un valor", await Screen());
            await TypeQuantity("5");
            await InRow("BEN-500", "5");
            await InRow("FIL-220", "5");

            // A selection that includes the priceless CHA-001 is refused as a whole; tapping
            // CHA-001 again removes it, and then the popup opens for DEF-300.
            await TapIcon("ic_multiselect");
            await Tap("DEF-300");
            await Tap("CHA-001");
            await TapIcon("ic_multiselect");
            Assert.Contains("! Alert: RalraVan Gestión: No puede editar porque al menos un ítem no tiene precio", await Screen());
            Assert.DoesNotContain("Editar cantidad de productos", await Screen());
            await TapIcon("ic_multiselect");
            await Tap("CHA-001");
            await TapIcon("ic_multiselect");
            Assert.Contains("Editar cantidad de productos", await Screen());
            await TapIcon("ic_close");

            // "Mostrar solo cargados" hides rows with amount 0, such as DEF-300.
            await Tap("Mostrar solo cargados");
            Assert.DoesNotContain("DEF-300", await Screen());
            // Tapping a product image opens that product's detail.
            await TapIcon("product_image_sample");
            Assert.Contains("Datos del producto\nCódigo\nPresentación\nACE-1040\n12\n", await Screen());
        }

        [Fact]
        public async Task NewOrderTrolleyRemovalAndSaveEndUnsentInMyOrders()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await NewOrder();
            Assert.Contains("Tabs: <PRODUCTOS> | CARRITO | RESUMEN", await Screen());
            // Opening the flow creates an empty trolley, so the result is "" here and not null.
            Assert.Equal("", await Trolley());
            await Tab("RESUMEN");
            await Tap("GUARDAR");
            Assert.Contains("! Alert: RalraVan Gestión: No agregó ningún producto", await Screen());

            await Tab("PRODUCTOS");
            // Quick taps on three rows, none waiting for the one before: each row's amount is kept.
            foreach (var code in new[] { "ACE-1040", "BEN-500", "CAB-012" })
                await Phone.Tap(await InRow(code, "+"));
            await Eventually(async () => await Trolley() == "ACE-1040 x1, BEN-500 x1, CAB-012 x1");
            await TapIcon("ic_filter");
            await Phone.Type(await Phone.Find<Entry>(), "nada coincide");
            await Phone.WaitSettled();
            Assert.False(await Phone.OnMainThread(() => Phone.Elements().OfType<Label>().Any(l => l.BindingContext is OrderProductItemViewModel)));
            await TapIcon("ic_filter");
            // The "cabo" filter stays on, yet the trolley tab still lists BEN-500: the trolley tab
            // ignores the product filter.
            await Phone.Type(await Phone.Find<Entry>(), "cabo");
            await Tab("CARRITO");
            Assert.Contains("* BEN-500 | Bengala de mano roja | Cantidad: 1 x $ 4300 | $ 4300\n  * CAB-012", await Screen());
            // 8450.5 + 4300 + 15300 = 28050.5; removing BEN-500 below leaves 23750.5.
            Assert.Contains("Total:\n$ 28050.5", await Screen());
            await Tap(await Phone.Find<Image>(i => (i.BindingContext as OrdersShoppingTrolleyItemViewModel)?.ItemCode == "BEN-500"));
            await Eventually(async () => await Trolley() == "ACE-1040 x1, CAB-012 x1");
            Assert.Contains("! Confirm: RalraVan Gestión: ¿Realmente desea quitar este ítem?", await Screen());
            Assert.DoesNotContain("BEN-500", await Screen());
            Assert.Contains("Total:\n$ 23750.5", await Screen());
            await Tab("PRODUCTOS");
            await Phone.Type(await Phone.Find<Entry>(), "");
            // With the filter cleared, the removed BEN-500 shows 0 again in the products tab.
            await InRow("BEN-500", "0");

            await Tab("RESUMEN");
            Assert.Contains("Total:\n$ 23750.5", await Screen());
            await Phone.Type(await Phone.Find<Editor>(), "Entregar por la mañana");
            await Tab("CARRITO");
            await Tab("RESUMEN");
            // The remarks typed in the summary survive a tab switch.
            Assert.Contains("[Editor Observaciones] Entregar por la mañana", await Screen());
            await Tap("GUARDAR");
            await AppSession.Shown<OrdersListView>();
            Assert.Contains("! Alert: RalraVan Gestión: Pedido guardado con éxito", await Screen());
            Assert.Matches(@"\* \d\d/\d\d/\d{4} \d\d:\d\d \| No enviado \| Productos: +2 \| Total: \$ 23750.5 \| Entregar por la mañana \| CONFIRMAR", await Screen());
            // Saving deletes the draft trolley row.
            await Eventually(async () => await Trolley() == null);
            Assert.Equal(1, await Sql<int>("select count(*) from [Order] where Remark = 'Entregar por la mañana' and OrderProductsBlobbed like '%CAB-012%'"));
        }

        [Fact]
        public async Task BackAsksAndDiscardsTheDraft()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await NewOrder();
            await Step("CAB-012", "+");
            // Queues a "no" for the next confirm, so the first back keeps the draft. The second
            // back, with no answer queued, goes home and the draft is deleted.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await TapIcon("ic_back");
            Assert.Contains("! Confirm: ¿Desea descartar su pedido?", await Screen());
            await AppSession.Shown<OrdersProductsView>();
            Assert.Equal("CAB-012 x1", await Trolley());
            await TapIcon("ic_back");
            await AppSession.Shown<HomeView>();
            Assert.Null(await Trolley());
        }

        [Fact]
        public async Task MenuNewOrderShowsTheDraftReadOnly()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await NewOrder();
            await Step("CAB-012", "+");
            await Step("CAB-012", "+");
            await Phone.OnMainThread(() =>
            {
                Element page = Phone.ShownPages()[0];
                // Walks up the parents to the MasterDetailPage to open its menu.
                while (!(page is MasterDetailPage))
                    page = page.Parent;
                ((MasterDetailPage)page).IsPresented = true;
            });
            await Tap(await Phone.Find<Element>(e => Phone.TextOf(e) == "Nuevo pedido" && e.BindingContext is MasterDetailItem));
            await AppSession.Shown<OrdersShoppingTrolleyView>();
            string trolley = await Screen();
            // Opened from the menu, the draft has no PRODUCTOS tab, no remove icons and no
            // GUARDAR: it is read-only. 2 x 15300 = 30600.
            Assert.Contains("Tabs: <CARRITO> | RESUMEN\nPedidos\n  * CAB-012 | Cabo de amarre 12 mm x 10 m | Cantidad: 2 x $ 15300 | $ 30600\nTotal:\n$ 30600", trolley);
            Assert.False(await Phone.OnMainThread(() => Phone.Elements().OfType<Image>().Any(i => i.BindingContext is OrdersShoppingTrolleyItemViewModel)));
            await Tab("RESUMEN");
            Assert.DoesNotContain("GUARDAR", await Screen());
        }

        [Fact]
        public async Task EditingAnUnsentOrderBringsItsAmountsBackAndRewritesIt()
        {
            await using var session = await AppSession.StartAsync(login: true);
            // Saves CAB-012 x2 and BEN-500 x1.
            await SaveNewOrder("Primero", "CAB-012", "CAB-012", "BEN-500");
            await Tap(await OrderRow("Primero"));
            await AppSession.Shown<OrdersProductsView>();
            await InRow("CAB-012", "2");
            await InRow("BEN-500", "1");
            await Step("CAB-012", "+");
            await Step("BEN-500", "-");
            await Tab("RESUMEN");
            Assert.Contains("[Editor Observaciones] Primero", await Screen());
            await Phone.Type(await Phone.Find<Editor>(), "Editado");
            await Tap("GUARDAR");
            await AppSession.Shown<OrdersListView>();
            // CAB-012 goes to 3 and BEN-500 to 0: one product, 3 x 15300 = 45900. The tail [^*]*$
            // makes sure no other row follows.
            Assert.Matches(@"No enviado \| Productos: +1 \| Total: \$ 45900 \| Editado \| CONFIRMAR\n[^*]*$", await Screen());
            // Editing rewrites the saved order and does not add a second one.
            Assert.Equal(1, await Sql<int>("select count(*) from [Order]"));
            Assert.Equal(1, await Sql<int>("select count(*) from [Order] where Remark = 'Editado' and OrderProductsBlobbed like '%\"CAB-012\",\"Amount\":3.0,\"Price\":15300.0%' and OrderProductsBlobbed not like '%BEN-500%'"));
            await TapIcon("ic_back");
            await AppSession.Shown<HomeView>();

            // A product that a later sync took out of the catalogue stays in the order that holds it.
            lock (session.Store)
                session.Store.Products.RemoveAll(p => p.ProductId == "CAB-012");
            await ShellTests.OpenMenu("Sincronizar");
            await AppSession.Shown<HomeView>();
            await AppSession.Open<OrdersListView>("Mis pedidos");
            await Tap(await OrderRow("Editado"));
            await OrderFlowLoaded();
            // FIL-220 at 0 shows the flow has loaded; CAB-012 is no longer in the catalogue, yet
            // saving keeps its amount of 3.
            await InRow("FIL-220", "0");
            await Tab("RESUMEN");
            await Tap("GUARDAR");
            await AppSession.Shown<OrdersListView>();
            Assert.Contains("! Alert: RalraVan Gestión: Pedido guardado con éxito", await Screen());
            Assert.Equal(1, await Sql<int>("select count(*) from [Order] where OrderProductsBlobbed like '%\"CAB-012\",\"Amount\":3.0%'"));
        }

        [Fact]
        public async Task SendingAsksRefreshesPricesPostsTheOrderAndShowsItSentReadOnly()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await SaveNewOrder("Para enviar", "CAB-012");
            await AppSession.Offline(async () =>
            {
                await Tap("CONFIRMAR");
                // Offline, sending fails and the order stays unsent.
                Assert.Contains("! Alert: RalraVan Gestión: Sin conexión, intente nuevamente más tarde", await Screen());
            });
            Assert.Contains("No enviado", await Screen());

            lock (session.Store)
                session.Store.Products.First(p => p.ProductId == "CAB-012").SellPrice = 16000;
            await Tap("CONFIRMAR");
            Assert.Contains("! Confirm: RalraVan Gestión: ¿Seguro que desea enviar este pedido?", await Screen());
            Assert.Contains("! Alert: RalraVan Gestión: Algunos productos no tienen el precio actualizado", await Screen());
            // The order is sent at its saved price of 15300, while the local product price becomes
            // 16000.
            Assert.Matches(@"\| Enviado \| Productos: +1 \| Total: \$ 15300 \| Para enviar\n", await Screen());
            Assert.Equal(16000, await Sql<float>("select SellPrice from Product where ProductId = 'CAB-012'"));
            Assert.Equal(1, await Sql<int>("select count(*) from OrdersList where Status = 1"));
            // The server receives a single order for the client, with the old price of 15300.
            var sent = Assert.Single(session.Store.Clients["10045"].Orders);
            Assert.Equal(("Para enviar", 10045L), (sent.Remark, sent.CustomerCode));
            Assert.Equal(("CAB-012", 1m, 15300m), (sent.OrderProducts[0].ProductId, (decimal)sent.OrderProducts[0].Amount, (decimal)sent.OrderProducts[0].Price));

            await Tap(await OrderRow("Para enviar"));
            await AppSession.Shown<OrdersShoppingTrolleyView>();
            Assert.Contains("Tabs: <CARRITO> | RESUMEN\nPedidos\n  * CAB-012 | Cabo de amarre 12 mm x 10 m | Cantidad: 1 x $ 15300 | $ 15300\nTotal:", await Screen());
            await Tab("RESUMEN");
            Assert.DoesNotContain("GUARDAR", await Screen());
        }

        [Fact]
        public async Task MyOrdersFilterByStateAndDateAndDeleteAsksAndRemovesTheOrderWithItsLines()
        {
            await using var session = await AppSession.StartAsync(login: true);
            await SaveNewOrder("Uno", "CAB-012");
            // Back to home first, because SaveNewOrder starts there.
            await TapIcon("ic_back");
            await SaveNewOrder("Dos", "BEN-500");
            await TapIcon("ic_filter");
            var state = await Phone.Find<Picker>();
            await Phone.OnMainThread(() => state.SelectedIndex = 2);
            await Phone.WaitSettled();
            // Both orders are unsent, so state index 2 shows none, whether the date filter is on
            // or off.
            Assert.Equal("", await Rows());
            await Tap(await Phone.Find<CheckBox>());
            Assert.Equal("", await Rows());
            await Tap(await Phone.Find<CheckBox>());
            await Phone.OnMainThread(() => state.SelectedIndex = 1);
            await Phone.WaitSettled();
            // State index 1 shows both orders, "Dos" before "Uno".
            Assert.Equal("Dos Uno", await Rows());
            await Tap(await Phone.Find<CheckBox>());
            // Sets the first date to tomorrow; both orders were saved today, so none show.
            await Phone.OnMainThread(() => Phone.Elements().OfType<DatePicker>().First().Date = DateTime.Today.AddDays(1));
            await Phone.WaitSettled();
            Assert.Equal("", await Rows());
            await Tap(await Phone.Find<CheckBox>());
            Assert.Equal("Dos Uno", await Rows());

            Task<string> Rows() => Phone.OnMainThread(() => string.Join(" ", Phone.Elements().OfType<Label>()
                .Where(l => l.BindingContext is OrdersListItemViewModel o && l.Text == o.ItemOrderRemarks).Select(l => l.Text)));
            Task<Element> Trash(string remarks) => Phone.Find<Element>(e => e is Image && (e.BindingContext as OrdersListItemViewModel)?.ItemOrderRemarks == remarks);
            // The "no" answer keeps "Uno" on the first tap; the second tap deletes it.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await Tap(await Trash("Uno"));
            Assert.Contains("! Confirm: RalraVan Gestión: ¿Seguro que desea eliminar este pedido?", await Screen());
            Assert.Equal("Dos Uno", await Rows());
            await Tap(await Trash("Uno"));
            Assert.Equal("Dos", await Rows());
            Assert.Equal(1, await Sql<int>("select count(*) from OrdersList"));
            // Deleting removes the row from both OrdersList and [Order].
            Assert.Equal(1, await Sql<int>("select count(*) from [Order]"));
        }
    }
}
