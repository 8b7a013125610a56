using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PhoneStandIn;
using RalraVan.Gestion.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    /// <summary>Current account and open vouchers (jobs J13-J16) on the seed client 10045.</summary>
    public class AccountTests
    {
        /// <summary>
        /// Rows print as voucher, date, amount and running balance, separated by " | ".
        /// </summary>
        const string Opening = "SALDO INICIAL  -0001-00000000 | 01/01/2024 | 15,000.00 | 15,000.00";
        const string Fc1234 = "FACTURA A 0001-00001234 | 05/02/2024";
        /// <summary>
        /// Running balance traced: 15,000.00 + 48,200.50 = 63,200.50, the receipt takes 15,000.00
        /// off to 48,200.50, FACTURA B adds 12,500.00 to 60,700.50, the credit note takes 3,200.00
        /// to 57,500.50, and the last invoice adds 9,800.00 to 67,300.50.
        /// </summary>
        static readonly string[] Statement =
        {
            Opening,
            Fc1234 + " | 48,200.50 | 63,200.50",
            "RECIBO X 0001-00000456 | 20/02/2024 | 15,000.00 | 48,200.50",
            "FACTURA B 0002-00000789 | 11/03/2024 | 12,500.00 | 60,700.50",
            "NOTA DE CREDITO A 0001-00000098 | 15/03/2024 | 3,200.00 | 57,500.50",
            "FACTURA A 0001-00001301 | 02/04/2024 | 9,800.00 | 67,300.50",
        };

        /// <summary>
        /// Returns the session so the test can dispose it with await using when it ends.
        /// </summary>
        static async Task<AppSession> Open<TView>(string homeItem) where TView : Page
        {
            var session = await AppSession.StartAsync(login: true);
            await Open<TView>(session, homeItem);
            return session;
        }

        /// <summary>
        /// Waits for home first, so it may be called right after ic_back and before the home page
        /// has finished showing.
        /// </summary>
        static async Task Open<TView>(AppSession session, string homeItem) where TView : Page
        {
            await AppSession.Shown<HomeView>();
            await AppSession.Open<TView>(homeItem);
        }

        /// <summary>The rows of the list shown, as the screen prints them.</summary>
        static async Task<string[]> Rows()
        {
            await Phone.WaitSettled();
            return await AppSession.Rows();
        }

        static async Task TapIcon(string icon)
        {
            // Matches an Image or an ImageButton by the file name of its FileImageSource; icons
            // given by any other source kind are never found.
            await Phone.Tap(await Phone.Find<View>(v => (v is ImageButton b ? b.Source : (v as Image)?.Source) is FileImageSource f && f.File == icon));
            await Phone.WaitSettled();
        }

        /// <summary>What the phone's picker does when the user picks an item.</summary>
        static async Task Pick(string item)
        {
            var picker = await Phone.Find<Picker>();
            // UI elements are changed on the main thread; nothing waits here, because Rows() waits
            // for the phone to settle before reading.
            await Phone.OnMainThread(() => picker.SelectedItem = item);
        }

        static async Task PickDates(DateTime from, DateTime to)
        {
            // Relies on element order: the first DatePicker is the start date and the second is
            // the end date.
            var dates = await Phone.OnMainThread(() => Phone.Elements().OfType<DatePicker>().ToList());
            await Phone.OnMainThread(() => dates[0].Date = from);
            await Phone.OnMainThread(() => dates[1].Date = to);
        }

        static async Task TapRow(string startsWith)
        {
            await Phone.Tap(await Phone.Find<Label>(l => l.Text?.StartsWith(startsWith) == true));
            await Phone.WaitSettled();
        }

        static async Task<string> DownloadPdf()
        {
            // Old notifications are cleared under the same lock other threads use, so the screen
            // read afterwards shows only this download's "~ " notification line, or none.
            lock (Phone.Notifications)
                Phone.Notifications.Clear();
            await Phone.Tap(await Phone.FindText("DESCARGAR PDF"));
            await Phone.WaitSettled();
            return await Phone.OnMainThread(() => Phone.Screen(false));
        }

        [Fact]
        public async Task StatementShowsTheServersRowsWithRunningBalanceAndTheKeptOnesOffline()
        {
            await using var session = await Open<CurrentAccountView>("Cuenta corriente");
            // First load with the server up.
            Assert.Equal(Statement, await Rows());

            // Reopening offline must print the same rows, so the statement has to be kept on the
            // device after the first load.
            await AppSession.Offline(async () =>
            {
                await TapIcon("ic_back");
                await Open<CurrentAccountView>(session, "Cuenta corriente");
                Assert.Equal(Statement, await Rows());
            });

            await ClosesItsLoadingWhenTheServerFails<CurrentAccountView>(session, "Cuenta corriente");
        }

        [Fact]
        public async Task FiltersByVoucherTypeAndDatesRestartTheBalanceAndClearShowsAllAgain()
        {
            await using var session = await Open<CurrentAccountView>("Cuenta corriente");
            await TapIcon("ic_filter");

            await Pick("En libro");
            // Only the running balances are compared. The opening row is gone and the balance
            // restarts at zero: 48,200.50, minus the receipt 33,200.50, minus the credit note
            // 30,000.50, plus 9,800.00 gives 39,800.50.
            Assert.Equal(new[] { "48,200.50", "33,200.50", "30,000.50", "39,800.50" }, (await Rows()).Select(r => r.Split(" | ").Last()));
            await Pick("Fuera de libro");
            // Only FACTURA B is off the book, so its balance equals its own amount.
            Assert.Equal(new[] { "FACTURA B 0002-00000789 | 11/03/2024 | 12,500.00 | 12,500.00" }, await Rows());

            await Pick("Todos");
            await Phone.Tap(await Phone.Find<CheckBox>());
            await PickDates(new DateTime(2024, 2, 5), new DateTime(2024, 3, 11));
            // From 05/02 to 11/03 both ends are included and the balance restarts at the first
            // row: 48,200.50, then 33,200.50, then 45,700.50.
            Assert.Equal(new[] { Fc1234 + " | 48,200.50 | 48,200.50", "RECIBO X 0001-00000456 | 20/02/2024 | 15,000.00 | 33,200.50", "FACTURA B 0002-00000789 | 11/03/2024 | 12,500.00 | 45,700.50" }, await Rows());

            // Clearing must also reset the controls, not only the list.
            await TapIcon("ic_clear_filter");
            Assert.Equal(Statement, await Rows());
            Assert.False((await Phone.Find<CheckBox>()).IsChecked);
            Assert.Equal("Todos", (await Phone.Find<Picker>()).SelectedItem);
        }

        [Fact]
        public async Task VoucherPopupDownloadsItsPdfAndTellsWhenThereIsNone()
        {
            await using var session = await Open<CurrentAccountView>("Cuenta corriente");
            await TapRow("FACTURA A 0001-00001234");
            string popup = await Phone.OnMainThread(() => Phone.Screen(false));
            // Carriage returns are removed so the match does not depend on the platform's line
            // endings.
            Assert.Contains("FACTURA A 0001-00001234\nEmisión:\n05/02/2024\nVencimiento:\n06/03/2024\nImporte:\n48,200.50\nSaldo:\n48,200.50\nDESCARGAR PDF", popup.Replace("\r", ""));

            Assert.Contains("~ Descarga completa: Su archivo se descargó correctamente", await DownloadPdf());
            var pdf = File.ReadAllBytes(Path.Combine(session.Device, "Fabrikam/Gestion/PDFs/FC_A_0001-00001234.pdf"));
            // Checks the first four bytes, the PDF file signature, so a saved error page would
            // fail the test.
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));

            await TapIcon("ic_close");
            // The opening balance row has no PDF: no download notification appears, and a dialog
            // says so instead.
            await TapRow("SALDO INICIAL");
            Assert.DoesNotContain("~ ", await DownloadPdf());
            Assert.EndsWith("RalraVan Gestión: El archivo no está disponible", AppSession.Dialogs);

            // Offline, the same download shows the no-connection dialog and still gives no
            // notification.
            await AppSession.Offline(async () =>
            {
                Assert.DoesNotContain("~ ", await DownloadPdf());
                Assert.EndsWith("RalraVan Gestión: Sin conexión, intente nuevamente más tarde", AppSession.Dialogs);
            });
        }

        [Fact]
        public async Task OpenVouchersListTheBalancesDueWithTheirTotalFiltersAndPdf()
        {
            await using var session = await Open<OpenVouchersView>("Comprobantes pendientes");
            // Columns are voucher, date, amount, amount still due and cumulative due: 48,200.50,
            // then -3,200.00 gives 45,000.50, then 4,800.00 still due on the last invoice gives
            // 49,800.50.
            var due = new[]
            {
                Fc1234 + " | 48,200.50 | 48,200.50 | 48,200.50",
                "NOTA DE CREDITO A 0001-00000098 | 15/03/2024 | 3,200.00 | -3,200.00 | 45,000.50",
                "FACTURA A 0001-00001301 | 02/04/2024 | 9,800.00 | 4,800.00 | 49,800.50",
            };
            Assert.Equal(due, await Rows());

            await TapIcon("ic_filter");
            await Pick("Fuera de libro");
            // FACTURA B is not among the open vouchers, so "Fuera de libro" leaves the list empty,
            // with or without dates.
            Assert.Empty(await Rows());
            await Phone.Tap(await Phone.Find<CheckBox>());
            await PickDates(new DateTime(2024, 3, 1), new DateTime(2024, 4, 30));
            Assert.Empty(await Rows());
            await Pick("En libro");
            // March to April in the book: the credit note gives -3,200.00, and adding 4,800.00
            // gives 1,600.00.
            Assert.Equal(new[] { "-3,200.00", "1,600.00" }, (await Rows()).Select(r => r.Split(" | ").Last()));
            await TapIcon("ic_clear_filter");
            Assert.Equal(due, await Rows());

            await TapRow("FACTURA A 0001-00001301");
            Assert.Contains("~ Descarga completa: Su archivo se descargó correctamente", await DownloadPdf());
            Assert.True(File.Exists(Path.Combine(session.Device, "Northwind/Gestion/PDFs/FC_A_0001-00001301.pdf")));

            await ClosesItsLoadingWhenTheServerFails<OpenVouchersView>(session, "Comprobantes pendientes");
        }

        /// <summary>With the server gone, the page opens again and its loading dialog does not stay up.</summary>
        static async Task ClosesItsLoadingWhenTheServerFails<TView>(AppSession session, string homeItem) where TView : Page
        {
            // Stopping the backend affects the rest of the session, so this has to be the last
            // thing a test does.
            await session.Backend.StopAsync();
            await TapIcon("ic_back");
            await Open<TView>(session, homeItem);
            // The loading dialog must be closed even though the load failed.
            Assert.False(Acr.UserDialogs.UserDialogs.Instance.IsLoading);
        }
    }
}
