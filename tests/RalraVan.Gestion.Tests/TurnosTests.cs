/*
 * Drives the app's appointment screens end to end through the phone harness, each test logging in
 * to the home page and using the session's in-memory store as the server's data. The shared
 * helpers open a page by navigation, tap buttons by their text and wait for the UI to settle, pick
 * values and read the screen as text. After each step the tests compare the last alert, the
 * rendered text and the stored turnos of client 10045. Dialog answers are queued on UserDialogs
 * before the action that asks, so a confirm can be declined. Offline blocks run their actions with
 * the connection cut.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PhoneStandIn;
using RalraVan.Gestion.Backend;
using RalraVan.Gestion.Core.ViewModels.Turnos;
using RalraVan.Gestion.UI.Views;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    /// <summary>Appointments: their entries are hidden from the menus, so they are opened by navigation.</summary>
    public class TurnosTests
    {
        /// <summary>
        /// Three days ahead, with the spaced "dd / MM / yyyy" form that the date picker and the
        /// detail entries show, so screen texts can be matched exactly.
        /// </summary>
        static readonly string Day = DateTime.Today.AddDays(3).ToString("dd / MM / yyyy");

        /// <summary>
        /// Each test owns the session it gets here and disposes it with await using, so the backend
        /// and the stored data do not carry over between tests.
        /// </summary>
        static async Task<AppSession> Start()
        {
            var session = await AppSession.StartAsync(login: true);
            await AppSession.Shown<HomeView>();
            return session;
        }

        static async Task<TPage> Open<TViewModel, TPage>() where TViewModel : IMvxViewModel where TPage : Page
        {
            // The navigation task is discarded on purpose; the helper waits for the TPage page to
            // appear instead of waiting for navigation to finish.
            _ = AppSession.Navigate<TViewModel>();
            return await AppSession.Shown<TPage>();
        }

        static async Task<TPage> NewTurno<TPage>(string type) where TPage : Page
        {
            // The type chooser is opened first because the flow pages are only reached by tapping
            // a calendar type on it.
            await Open<NuevoTurnoViewModel, NuevoTurnoView>();
            await Tap(type);
            return await AppSession.Shown<TPage>();
        }

        static async Task Tap(string button)
        {
            await Phone.Tap(await Phone.Find<Button>(b => b.Text == button));
            // Waiting for the UI to settle after the tap lets the callers read LastAlert or the
            // screen right away.
            await Phone.WaitSettled();
        }

        /// <summary>
        /// Back is taken to be the only ImageButton, or the first one found, on the current page.
        /// </summary>
        static async Task Back() => await Phone.Tap(await Phone.Find<ImageButton>());

        static async Task SetDate(DateTime date)
        {
            // Only the first DatePicker is set, and it is set on the UI thread because it is a
            // Forms element.
            await Phone.OnMainThread(() => Phone.Elements().OfType<DatePicker>().First().Date = date);
            await Phone.WaitSettled();
        }

        static Task<string> Screen() => Phone.OnMainThread(() => Phone.Screen(false));

        /// <summary>Waits until the screen shows the text.</summary>
        static Task Shows(string text) => Phone.WaitUntil(() => Phone.Screen(false).Contains(text));

        /// <summary>Taps the button and expects that alert.</summary>
        static async Task Alerts(string button, string alert)
        {
            await Tap(button);
            // This holds because Tap has already waited for the UI to settle, so any alert raised
            // by the tap is in place.
            Assert.Equal(alert, AppSession.LastAlert);
        }

        /// <summary>
        /// Picks the client's turno of that calendar type starting three days ahead, the day every
        /// flow books. SingleOrDefault gives null when none exists, which the cancel test relies
        /// on, and throws if two match.
        /// </summary>
        static Turno Stored(AppSession session, TipoCalendarioEnum type) =>
            session.Store.Clients["10045"].Turnos.SingleOrDefault(t => t.TipoCalendario == type && t.FechaHoraDesde.Date == DateTime.Today.AddDays(3));

        [Fact]
        public async Task NewTurnoOffersTheEnabledCalendarsAndOpensTheirFlows()
        {
            await using var session = await Start();
            // Every calendar except RESTAURANTE is enabled, so the chooser must list exactly three
            // buttons in this order.
            session.Store.Calendarios.ForEach(c => c.Habilitado = c.TipoCalendario != TipoCalendarioEnum.RESTAURANTE);
            await Open<NuevoTurnoViewModel, NuevoTurnoView>();
            await Shows("Tipo de turno\n[Button BOTADO]\n[Button MANTENIMIENTO]\n[Button COMERCIAL]\n");
            foreach (var (type, page) in new[] { ("BOTADO", typeof(NuevoTurnoFechaHoraView)), ("MANTENIMIENTO", typeof(NuevoTurnoMantenimientoView)), ("COMERCIAL", typeof(NuevoTurnoGenericoView)) })
            {
                await Tap(type);
                // Single() also checks that the flow replaced the chooser instead of stacking over
                // another page.
                await Phone.WaitUntil(() => Phone.ShownPages().Single().GetType() == page);
                await Back();
                await AppSession.Shown<NuevoTurnoView>();
            }
        }

        [Fact]
        public async Task NewTurnoWithoutCalendarsAlertsAndClosesAndWithoutServerHidesItsLoading()
        {
            await using var session = await Start();
            // With no calendar enabled, opening the chooser alerts and closes, which leaves
            // HomeView as the only page.
            session.Store.Calendarios.ForEach(c => c.Habilitado = false);
            await AppSession.Navigate<NuevoTurnoViewModel>();
            await Phone.WaitSettled();
            Assert.Equal("No hay calendarios disponibles", AppSession.LastAlert);
            Assert.IsType<HomeView>(await Phone.OnMainThread(() => Phone.ShownPages().Single()));
            // After the backend stops, the navigation is awaited directly, and the loading
            // indicator it shows must be hidden again when it ends.
            await session.Backend.StopAsync();
            await AppSession.Navigate<NuevoTurnoViewModel>();
            Assert.False(UserDialogs.Instance.IsLoading);
        }

        /// <summary>Opens the boat launch flow and holds Viento Norte at 10:00 in three days.</summary>
        static async Task Hold()
        {
            // Hold repeats the happy path of the launch flow so later tests start on the details
            // page with a ReservaTemporal stored.
            await NewTurno<NuevoTurnoFechaHoraView>("BOTADO");
            await AppSession.Pick("Seleccione..", "Viento Norte");
            await SetDate(DateTime.Today.AddDays(3));
            await AppSession.Pick("Seleccione un horario", "10:00");
            await Tap("Iniciar Reserva");
            await AppSession.Shown<NuevoTurnoDetallesView>();
        }

        /// <summary>
        /// The passenger count is read from the first numeric-keyboard entry, the one between the
        /// "-" and "+" buttons.
        /// </summary>
        static Task<string> Passengers() => Phone.OnMainThread(() => Phone.Elements().OfType<Entry>().First(e => e.Keyboard == Keyboard.Numeric).Text);

        [Fact]
        public async Task BoatLaunchIsHeldAfterItsChecksThenConfirmedWithThreePassengers()
        {
            await using var session = await Start();
            await NewTurno<NuevoTurnoFechaHoraView>("BOTADO");
            var date = await Phone.Find<DatePicker>();
            // The date can only be chosen from today up to thirty days ahead.
            Assert.Equal((DateTime.Today, DateTime.Today.AddDays(30)), (date.MinimumDate, date.MaximumDate));
            // Checks run in order: boat first, then a valid time, so each missing field gives its
            // own alert before the next one.
            await Alerts("Iniciar Reserva", "Seleccione una embarcacion");
            await AppSession.Pick("Seleccione..", "Viento Norte");
            await Alerts("Iniciar Reserva", "Horario no valido, seleccione otro");
            await SetDate(DateTime.Today.AddDays(3));
            // Once a date is set, the time picker lists half-hour slots from 08:00, and no time is
            // chosen yet.
            await Shows($"[Date {Day}]\nSeleccione una embarcacion\n[Picker Seleccione..] Viento Norte (Lucero del Alba | Viento Norte)\n"
                + "Seleccione un horario\n[Picker Seleccione un horario]  (08:00 | 08:30 | 09:00 |");
            await AppSession.Pick("Seleccione un horario", "10:00");
            await Tap("Iniciar Reserva");
            await AppSession.Shown<NuevoTurnoDetallesView>();
            // Starting the reservation already writes a temporary hold to the store before any
            // details are entered.
            Assert.Equal(TipoTurnoEnum.ReservaTemporal, Stored(session, TipoCalendarioEnum.BOTADO).TipoTurno);
            var countdown = await Phone.Find<Label>(l => Phone.TextOf(l)?.StartsWith("Tiempo restante") == true);
            string first = Phone.TextOf(countdown);
            // When first read, the countdown ends in 04:xx or 05:xx, from four minutes up to just
            // under six left. The next wait proves it ticks.
            Assert.Matches(@"reserva: 0[45]:\d\d$", first);
            await Phone.WaitUntil(() => Phone.TextOf(countdown) != first);
            // The passenger count starts at 1, and the date and departure time from the previous
            // page are shown as entries.
            await Shows($"[Entry ] Viento Norte\nPASAJEROS\n[Button -]\n[Entry ] 1\n[Button +]\nFECHA SALIDA\nHORA SALIDA\n[Entry ] {Day}\n[Entry ] 10:00\n");
            // Tapping "-" at 1 must leave 1, since two "+" taps then give 3, not 2.
            await Tap("-");
            await Tap("+");
            await Tap("+");
            Assert.Equal("3", await Passengers());
            // Return times on the same day run in half-hour steps from 12:00: i = 0 gives 12:00, i
            // = 1 gives 12:30, and i = 21 gives 12 + 10.5 hours, which is 22:30.
            var returns = Enumerable.Range(0, 22).Select(i => DateTime.Today.AddHours(12 + i / 2.0).ToString("HH:mm"));
            Assert.Contains($"[Picker Seleccione..]  ({string.Join(" | ", returns)})\nDESTINO", await Screen());
            await Alerts("Finalizar Reserva", "Hora de regreso no valida");
            await AppSession.Pick("Seleccione..", "14:00");
            await Alerts("Finalizar Reserva", "Destino no valido");
            // The destination detail field shows up only after "Otro destino" is picked.
            Assert.DoesNotContain("DETALLE DESTINO", await Screen());
            await AppSession.Pick("Seleccione..", "Otro destino");
            await Shows("DETALLE DESTINO");
            await Alerts("Finalizar Reserva", "Detalle del destino no valido");
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "Ingrese detalle del destino"), "Tigre");
            // The helmsman entry is cleared so the empty-name check is reached after the
            // destination detail passes.
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "Ingrese Nombre Timonel"), "");
            await Alerts("Finalizar Reserva", "Nombre Timonel no valido");
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "Ingrese Nombre Timonel"), "Juan Pérez");
            await Alerts("Finalizar Reserva", "Turno Confirmado");
            await AppSession.Shown<HomeView>();
            var turno = Stored(session, TipoCalendarioEnum.BOTADO);
            // Confirming turns the hold into a Turno, keeps the three passengers, the typed
            // destination and the helmsman, stores EMB-002 for the boat picked, and sets the end
            // to 14:00 on that day.
            Assert.Equal((TipoTurnoEnum.Turno, 3, "Tigre", "Juan Pérez", "EMB-002", DateTime.Today.AddDays(3).AddHours(14)),
                (turno.TipoTurno, turno.NumeroPasajeros, turno.DestinoOtro, turno.Timonel, turno.Embarcacion.EmbarcacionId, turno.FechaHoraHasta));
        }

        [Fact]
        public async Task HoldKeepsTenPassengersAtMostOffersLaterDaysFromEightAndBackCancelsIt()
        {
            await using var session = await Start();
            await Hold();
            // Ten taps would take the count from 1 to 11, but it stays at 10, the cap.
            for (int i = 2; i <= 11; i++)
                await Tap("+");
            Assert.Equal("10", await Passengers());
            await Phone.OnMainThread(() => Phone.Elements().OfType<DatePicker>().Single().Date = DateTime.Today.AddDays(4));
            await Phone.WaitSettled();
            // On the next day the return picker starts at 08:00 and no longer at 12:00.
            await Shows("[Picker Seleccione..]  (08:00 | 08:30 |");
            // A false answer is queued so that the cancel confirm raised by Back is declined and
            // the hold stays.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await Back();
            await Phone.WaitSettled();
            Assert.Equal("Desea cancelar su reserva?", UserDialogs.Instance.Shown.Last(d => d.Kind == DialogKind.Confirm).Message);
            Assert.NotNull(Stored(session, TipoCalendarioEnum.BOTADO));
            // With the connection cut, Back gives the no-connection alert and leaves no loading
            // shown. The countdown still ticking afterwards shows the details page stayed open.
            await AppSession.Offline(async () =>
            {
                await Back();
                await Phone.WaitSettled();
            });
            Assert.Equal("Sin conexión, intente nuevamente más tarde", AppSession.LastAlert);
            Assert.False(UserDialogs.Instance.IsLoading);
            var countdown = await Phone.Find<Label>(l => Phone.TextOf(l)?.StartsWith("Tiempo restante") == true);
            string left = Phone.TextOf(countdown);
            await Phone.WaitUntil(() => Phone.TextOf(countdown) != left, 3);
            await Back();
            // This time Back leaves the details page, and the hold is gone from the store.
            await AppSession.Shown<NuevoTurnoFechaHoraView>();
            Assert.Null(Stored(session, TipoCalendarioEnum.BOTADO));
        }

        [Fact]
        public async Task ExpiredHoldClosesWithItsAlert()
        {
            await using var session = await Start();
            // A two-second hold duration makes the hold expire during the test, which gives the
            // expiry dialog and a return to the date and time page.
            session.Store.DuracionReservaTemporal = TimeSpan.FromSeconds(2);
            await Hold();
            await Phone.WaitUntil(() => UserDialogs.Instance.Shown.Any(d => d.Message == "Reserva expirada"));
            await AppSession.Shown<NuevoTurnoFechaHoraView>();
        }

        [Fact]
        public async Task MaintenanceIsCheckedThenConfirmed()
        {
            await using var session = await Start();
            await NewTurno<NuevoTurnoMantenimientoView>("MANTENIMIENTO");
            await Alerts("Finalizar Reserva", "Seleccione una embarcacion");
            await AppSession.Pick("Seleccione..", "Lucero del Alba");
            await SetDate(DateTime.Today.AddDays(3));
            // Maintenance checks boat, then start time, end time and service type, one alert per
            // missing field.
            await Alerts("Finalizar Reserva", "Horario desde no valido, seleccione otro");
            await AppSession.Pick("Seleccione un horario desde", "09:00");
            // A 09:00 start offers hourly end times from 10:00 to 13:00.
            await Shows("[Picker Seleccione un horario hasta]  (10:00 | 11:00 | 12:00 | 13:00)\n");
            await Alerts("Finalizar Reserva", "Horario hasta no valido, seleccione otro");
            await AppSession.Pick("Seleccione un horario hasta", "11:00");
            await Alerts("Finalizar Reserva", "Tipo de Servicio no valido, seleccione otro");
            await AppSession.Pick("Seleccione un tipo de servicio", "Cambio de aceite");
            await Alerts("Finalizar Reserva", "Turno Confirmado");
            await AppSession.Shown<HomeView>();
            var turno = Stored(session, TipoCalendarioEnum.MANTENIMIENTO);
            // The stored turno keeps boat EMB-001, the 9 to 11 window and service type id 2.
            Assert.Equal(("EMB-001", 9, 11, 2), (turno.Embarcacion.EmbarcacionId, turno.FechaHoraDesde.Hour, turno.FechaHoraHasta.Value.Hour, turno.TipoServicio.TipoServicioId));
        }

        [Fact]
        public async Task RestaurantIsConfirmed()
        {
            await using var session = await Start();
            // Calendars are left as the store has them here, so RESTAURANTE is offered and opens
            // the generic flow page.
            await NewTurno<NuevoTurnoGenericoView>("RESTAURANTE");
            await SetDate(DateTime.Today.AddDays(3));
            await AppSession.Pick("Seleccione un horario desde", "12:30");
            // A 12:30 start offers half-hour end times up to 14:00.
            await Shows("[Picker Seleccione un horario hasta]  (13:00 | 13:30 | 14:00)\n");
            await AppSession.Pick("Seleccione un horario hasta", "14:00");
            await Alerts("Finalizar Reserva", "Turno Confirmado");
            await AppSession.Shown<HomeView>();
            var turno = Stored(session, TipoCalendarioEnum.RESTAURANTE);
            // AddHours(12.5) is 12:30, the start picked.
            Assert.Equal((DateTime.Today.AddDays(3).AddHours(12.5), DateTime.Today.AddDays(3).AddHours(14)), (turno.FechaHoraDesde, turno.FechaHoraHasta.Value));
        }

        [Fact]
        public async Task MyTurnosShowsEachKindCancelsACancellableOneAndOpensAQr()
        {
            await using var session = await Start();
            // A restaurant turno is added before the list opens, so the client has three turnos:
            // this one and the two already stored.
            var restaurante = new Turno { TurnoId = "R-1", TipoTurno = TipoTurnoEnum.Turno, TipoCalendario = TipoCalendarioEnum.RESTAURANTE, FechaHoraDesde = DateTime.Today.AddDays(3).AddHours(13), FechaHoraHasta = DateTime.Today.AddDays(3).AddHours(14) };
            session.Store.Clients["10045"].Turnos.Add(restaurante);
            await Open<MisTurnosViewModel, MisTurnosView>();
            string screen = await Screen();
            // The launch turno is listed without a CANCELAR button, while the restaurant and
            // maintenance ones have one.
            Assert.Contains("  * Fecha: 02/11/2024 | Embarcacion: Lucero del Alba | Pasajeros: 4 | Destino: Isla Martín García | Salida: 02 / 11 / 2024 - 09:00 | Llegada: 02 / 11 / 2024 - 13:00\n", screen);
            Assert.Contains($"  * Fecha: {restaurante.FechaHoraDesde:dd/MM/yyyy} | Tipo: RESTAURANTE | Hora Desde: 13:00 | Hora Hasta: 14:00 | [Button CANCELAR]\n", screen);
            Assert.Contains("  * Fecha: 15/03/2030 | Embarcacion: Viento Norte | Tipo: Cambio de aceite | Hora Desde: 10:00 | Hora Hasta: 12:00 | [Button CANCELAR]\n", screen);
            // The first cancel is declined through the queued false, so the count must stay at
            // three.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await Tap("CANCELAR");
            Assert.Equal("Seguro que desea eliminar el turno?", UserDialogs.Instance.Shown.Last(d => d.Kind == DialogKind.Confirm).Message);
            Assert.Equal(3, session.Store.Clients["10045"].Turnos.Count);
            // The CANCELAR found first belongs to the restaurant entry, as the checks that follow
            // show it removed from both the screen and the store.
            await Tap("CANCELAR");
            Assert.DoesNotContain("RESTAURANTE", await Screen());
            Assert.DoesNotContain(restaurante, session.Store.Clients["10045"].Turnos);
            // Tapping the maintenance entry's label opens its QR page. The barcode holds a JSON
            // object with that turno's id.
            await Phone.Tap(await Phone.Find<Label>(l => Phone.TextOf(l) == "Tipo: Cambio de aceite"));
            var qr = await Phone.Find<ZXingBarcodeImageView>();
            await AppSession.Shown<MisTurnosQRView>();
            Assert.Equal("{\"TurnoId\":\"5f0c2a0e-0002-4c6e-9a51-3b1d2c000002\"}", qr.BarcodeValue);
        }

        [Fact]
        public async Task CancelRefusedByTheServerKeepsTheTurno()
        {
            await using var session = await Start();
            await Open<MisTurnosViewModel, MisTurnosView>();
            // An advance notice of 36500 days puts every turno too close to cancel, so the cancel
            // is refused and both stored turnos stay.
            session.Store.AnticipacionCancelacion = TimeSpan.FromDays(36500);
            await Tap("CANCELAR");
            Assert.Equal("El turno no puede ser cancelado en este momento.", AppSession.LastAlert);
            Assert.Contains("Cambio de aceite", await Screen());
            Assert.Equal(2, session.Store.Clients["10045"].Turnos.Count);
        }

        [Fact]
        public async Task MyTurnosOfflineAlertsAndCloses()
        {
            await using var session = await Start();
            // Opening the list offline alerts and closes it, leaving HomeView as the only page.
            await AppSession.Offline(async () =>
            {
                await AppSession.Navigate<MisTurnosViewModel>();
                await Phone.WaitSettled();
            });
            Assert.Equal("Sin conexión, intente nuevamente más tarde", AppSession.LastAlert);
            Assert.IsType<HomeView>(await Phone.OnMainThread(() => Phone.ShownPages().Single()));
        }
    }
}
