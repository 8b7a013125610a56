/*
 * Drives the security screens through a logged-in session. OpenSecurity starts the app, waits for
 * the home page and navigates to the user list. Each test then types in the filter, taps rows or
 * buttons and reads back the rows, the screen text or the recorded dialogs. Rows are taken apart
 * on " | ", with the user's name first and the e-mail second. Confirmation dialogs read their
 * answers from UserDialogs.Instance.ConfirmAnswers, so a test that wants a refusal queues false
 * before it taps.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Navigation;
using PhoneStandIn;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.ViewModels.Security;
using RalraVan.Gestion.UI.Views;
using RalraVan.Gestion.UI.Views.Security;
using Xamarin.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    /// <summary>
    /// The security screens (users made up by SecurityService), opened by navigation from the main page.
    /// </summary>
    public class SecurityTests
    {
        /// <summary>
        /// Each Shown wait sits between the steps, so the next navigation starts only once the
        /// previous page is on screen; the caller owns the returned session and disposes it with
        /// await using.
        /// </summary>
        static async Task<AppSession> OpenSecurity()
        {
            var session = await AppSession.StartAsync(login: true);
            await AppSession.Shown<HomeView>();
            await AppSession.Navigate<SecurityViewModel>();
            await AppSession.Shown<SecurityView>();
            return session;
        }

        /// <summary>
        /// Types the whole text into the entry found by its placeholder, then waits for the page to
        /// settle so the next Rows call reads the filtered list.
        /// </summary>
        static async Task Filter(string text)
        {
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "Filtrar por nombre de usuario"), text);
            await Phone.WaitSettled();
        }

        /// <summary>
        /// Taps any element whose shown text equals text exactly; the tests use it for list rows,
        /// whose first field is the user's name.
        /// </summary>
        static async Task TapText(string text) => await Phone.Tap(await Phone.Find<Element>(e => Phone.TextOf(e) == text));

        static async Task TapButton(string text) => await Phone.Tap(await Phone.Find<Button>(b => b.Text == text));

        /// <summary>
        /// Other tests compare Dialogs with Equal, EndsWith and Empty, so it is text, and this
        /// waits until text appears anywhere within it.
        /// </summary>
        static Task WaitDialog(string text) => Phone.WaitUntil(() => AppSession.Dialogs.Contains(text));

        /// <summary>
        /// Checks once on the main thread, with no waiting, whether any button on screen has
        /// exactly this text.
        /// </summary>
        static Task<bool> Shows(string button) => Phone.OnMainThread(() => Phone.Elements().OfType<Button>().Any(b => b.Text == button));

        /// <summary>Opens the details of the first user listed; returns its name as the details show it (from its e-mail).</summary>
        static async Task<string> OpenFirstUser()
        {
            // Index 0 of a row is the user's name and index 1 the e-mail, once split on " | ".
            string row = (await AppSession.Rows())[0];
            await TapText(row.Split(" | ")[0]);
            await AppSession.Shown<AccountUserDetailsView>();
            return row.Split(" | ")[1].Split('@')[0].Replace('.', ' ');
        }

        [Fact]
        public async Task UsersFilterByEveryWordOfTheNameAndOpenTheirDetails()
        {
            await using var session = await OpenSecurity();
            var all = await AppSession.Rows();
            // The seeded list holds twenty users, and the checks below compare against all of them
            // unfiltered.
            Assert.Equal(20, all.Length);
            // Words of the first user's name, so every filter built from them matches at least
            // that row.
            var words = all[0].Split(" | ")[0].Split(' ');
            // Expected filter result: the rows whose name contains every given word with its
            // original case, sorted descending by the current culture.
            string[] Matching(params string[] w) => all.Where(r => w.All(r.Split(" | ")[0].Contains)).OrderByDescending(r => r, StringComparer.CurrentCulture).ToArray();

            // Every word must be in the name, in any order and case; the matches are sorted Z to A.
            await Filter(words[1].ToLower());
            Assert.Equal(Matching(words[1]), await AppSession.Rows());
            // Two spaces between the words and one word lower-cased: the filter must still split
            // on the gap, ignore case and match the same rows as both words.
            await Filter($"{words[1]}  {words[0].ToLower()}");
            Assert.Equal(Matching(words), await AppSession.Rows());
            // A text that no seeded name contains leaves the list empty.
            await Filter("zzz");
            Assert.Empty(await AppSession.Rows());
            // An empty filter brings back exactly the initial list, in its initial order.
            await Filter("");
            Assert.Equal(all, await AppSession.Rows());

            string row = all[0];
            await TapText(row.Split(" | ")[0]);
            await AppSession.Shown<AccountUserDetailsView>();
            // The same row opens again.
            await AppSession.Back();
            await AppSession.Shown<SecurityView>();
            await TapText(row.Split(" | ")[0]);
            await AppSession.Shown<AccountUserDetailsView>();
            string email = row.Split(" | ")[1];
            // Screen(false) renders the page as text, where each entry appears as "[Entry ] "
            // followed by its text.
            string screen = await Phone.OnMainThread(() => Phone.Screen(false));
            Assert.Contains("[Entry ] " + email.Split('@')[0].Replace('.', ' '), screen);
            Assert.Contains("[Entry ] " + email, screen);
            // This phone value is also what the edit test uses to find the phone entry.
            Assert.Contains("[Entry ] 341123123", screen);
        }

        [Fact]
        public async Task AddingAUserShowsItsAlertAndCloses()
        {
            await using var session = await OpenSecurity();
            // The add button is an image button, found by its icon file.
            await Phone.Tap(await Phone.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == "ic_add"));
            await AppSession.Shown<AddAccountUserView>();
            // Entries are taken in page order: name, e-mail, phone.
            var entries = await Phone.OnMainThread(() => Phone.Elements().OfType<Entry>().ToList());
            await Phone.Type(entries[0], "Ana Perez");
            await Phone.Type(entries[1], "ana@perez.com");
            await Phone.Type(entries[2], "341555");
            await TapButton("GUARDAR USUARIO");
            // The alert repeats the typed values, one per line, separated by Environment.NewLine.
            await WaitDialog($"Usuario agregado con exito:{Environment.NewLine}Nombre: Ana Perez{Environment.NewLine}Email: ana@perez.com{Environment.NewLine}Telefono: 341555");
            // The add page closes back to the list after the alert.
            await AppSession.Shown<SecurityView>();
        }

        [Fact]
        public async Task UserDetailsResetThePasswordDeleteTheUserAndSaveChanges()
        {
            await using var session = await OpenSecurity();
            await OpenFirstUser();

            await TapButton("RESTABLECER CONTRASEÑA");
            // No answer is queued, so the test expects the reset to go ahead: the question shows
            // first and the success message after it.
            await WaitDialog("¿Seguro que desea restablecer la contraseña del usuario?");
            await WaitDialog("RalraVan Gestión: Contraseña reestablecida.");

            await TapButton("ELIMINAR USUARIO");
            await WaitDialog("¿Seguro que desea eliminar este usuario?");
            // An inactive user offers no more actions on it.
            await Phone.WaitUntil(() => !Phone.Elements().OfType<Button>().Any(b => b.Text == "ELIMINAR USUARIO" || b.Text == "RESTABLECER CONTRASEÑA" || b.Text == "ADMINISTRAR PERMISOS"));

            // The phone entry is found by its current value and overwritten, then the first entry,
            // the name, gets a new name.
            await Phone.Type(await Phone.Find<Entry>(e => e.Text == "341123123"), "341999");
            await Phone.Type((await Phone.OnMainThread(() => Phone.Elements().OfType<Entry>().ToList()))[0], "Zulema Quiroga");
            await TapButton("GUARDAR CAMBIOS");
            await WaitDialog("RalraVan Gestión: Cambios guardados.");
            await AppSession.Shown<SecurityView>();
            // The edit stays on the user: the filter finds it by its new name.
            await Filter("quiroga zulema");
            Assert.Single(await AppSession.Rows());
        }

        [Fact]
        public async Task DeclinedConfirmationsLeaveTheUserAsItWas()
        {
            await using var session = await OpenSecurity();
            await OpenFirstUser();
            // Two refusals, taken in order by the two confirmations the next taps raise.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await TapButton("RESTABLECER CONTRASEÑA");
            await TapButton("ELIMINAR USUARIO");
            // Waits for the page to settle, so any message from the taps is recorded before the
            // checks.
            await Phone.WaitSettled();
            Assert.DoesNotContain("Contraseña reestablecida.", AppSession.Dialogs);
            // The delete and permission buttons are still shown, so the user stays active.
            Assert.True(await Shows("ELIMINAR USUARIO"));
            Assert.True(await Shows("ADMINISTRAR PERMISOS"));
        }

        [Fact]
        public async Task ManagePermissionsListsEachModuleAndATapTogglesIt()
        {
            await using var session = await OpenSecurity();
            await OpenFirstUser();
            await TapButton("ADMINISTRAR PERMISOS");
            await AppSession.Shown<ManagePermissionsView>();
            var rows = await AppSession.Rows();
            // There is one row per value of AppModuleNames, and each starts with "[x]", a granted
            // module.
            Assert.Equal(Enum.GetNames(typeof(AppModuleNames)).Length, rows.Length);
            Assert.All(rows, r => Assert.StartsWith("[x] | ", r));
            Assert.Contains("[x] | Seguridad", rows);

            // Taps on two different rows each toggle their own module off.
            await TapText("Nuevo pedido");
            await TapText("Seguridad");
            await Phone.WaitSettled();
            rows = await AppSession.Rows();
            Assert.Contains("[ ] | Nuevo pedido", rows);
            Assert.Contains("[ ] | Seguridad", rows);
            // Only those two rows changed, and every other row is still checked.
            Assert.Equal(rows.Length - 2, rows.Count(r => r.StartsWith("[x]")));
            // The selection is cleared, so the same row toggles back.
            await TapText("Seguridad");
            // The screen is read inside WaitUntil, so the check passes once the list has redrawn
            // with the toggle.
            await Phone.WaitUntil(() => Phone.Screen(false).Contains("[x] | Seguridad"));
        }
    }
}
