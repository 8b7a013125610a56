/*
 * Exercises support tickets and pendings. Start logs in, writes the photo and video files that
 * MediaStandIn hands out and clears the recorded notifications. Each test then opens a page from
 * home, fills or filters it and checks the rows, alerts, notifications or the tickets the server's
 * Store received. Rows are read by their third space-separated word, the ticket or pending number.
 * SetDays saves through the config page how many days back the lists reach, and
 * ReopensWithTheServerGone stops the backend, so it is always a test's last step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PhoneStandIn;
using Plugin.Media;
using RalraVan.Gestion.UI.FormsVideoLibrary;
using RalraVan.Gestion.UI.Views;
using Xamarin.Forms;
using Xunit;

namespace RalraVan.Gestion.Tests
{
    /// <summary>Support: a new ticket with its files, discarding one, my tickets and my pendings with their details.</summary>
    public class SupportTests
    {
        // A 1x1 JPEG and the first bytes of an MP4, as the camera would write them.
        static readonly byte[] Jpeg = Convert.FromBase64String("/9j/4AAQSkZJRgABAQEASABIAAD/2wBDAP//////////////////////////////////////////////////////////////////////////////////////wgALCAABAAEBAREA/8QAFBABAAAAAAAAAAAAAAAAAAAAAP/aAAgBAQABPxA=");
        static readonly byte[] Mp4 = { 0, 0, 0, 0x18, 0x66, 0x74, 0x79, 0x70, 0x6d, 0x70, 0x34, 0x32, 0, 0, 0, 0 };

        static async Task<AppSession> Start()
        {
            var session = await AppSession.StartAsync(login: true);
            // Both files sit in the session's device folder; MediaStandIn.PhotoFile and VideoFile
            // point to them.
            MediaStandIn.PhotoFile = Path.Combine(session.Device, "photo.jpg");
            MediaStandIn.VideoFile = Path.Combine(session.Device, "video.mp4");
            File.WriteAllBytes(MediaStandIn.PhotoFile, Jpeg);
            File.WriteAllBytes(MediaStandIn.VideoFile, Mp4);
            // Notifications is cleared under its own lock, so uploads from earlier steps cannot
            // satisfy the waits below.
            lock (Phone.Notifications)
                Phone.Notifications.Clear();
            await AppSession.Shown<HomeView>();
            return session;
        }

        /// <summary>
        /// Icons are image buttons found by file name, such as "ic_camera", and each tap waits for
        /// the app to settle.
        /// </summary>
        static async Task Tap(string icon)
        {
            await Phone.Tap(await Phone.Find<ImageButton>(b => b.Source is FileImageSource f && f.File == icon));
            await Phone.WaitSettled();
        }

        static async Task Save()
        {
            await Phone.Tap(await Phone.Find<Button>(b => b.Text == "GUARDAR"));
            await Phone.WaitSettled();
        }

        static async Task Filter(string words)
        {
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "Filtrar por nombre o código"), words);
            await Phone.WaitSettled();
        }

        /// <summary>Sets the date range and ticks the date filter; returns its box.</summary>
        static async Task<CheckBox> FilterDates(DateTime from, DateTime to)
        {
            var dates = await Phone.OnMainThread(() => Phone.Elements().OfType<DatePicker>().ToList());
            // Both dates are set on the main thread before the box is ticked, so the filter
            // applies the new range; dates[0] is the start and dates[1] the end.
            await Phone.OnMainThread(() => { dates[0].Date = from; dates[1].Date = to; });
            // The first check box on the page is the date filter's.
            var box = await Phone.Find<CheckBox>();
            await Phone.Tap(box);
            await Phone.WaitSettled();
            return box;
        }

        static async Task SetDays(int days)
        {
            // Opens the settings from home, types the days into the entry with placeholder "25"
            // and saves through the first toolbar item.
            var config = await AppSession.Open<ConfigView>("Configuración");
            await Phone.Type(await Phone.Find<Entry>(e => e.Placeholder == "25"), days.ToString());
            await Phone.OnMainThread(() => ((IMenuItemController)config.ToolbarItems[0]).Activate());
            // Waits for the save message among every dialog shown so far.
            await Phone.WaitUntil(() => UserDialogs.Instance.Shown.Any(d => d.Message == "Configuración guardada correctamente"));
            await AppSession.Back();
            await AppSession.Shown<HomeView>();
        }

        /// <summary>From a details page: with the server gone, the list opens again and its loading dialog does not stay up.</summary>
        static async Task ReopensWithTheServerGone<TView>(AppSession session, string homeItem) where TView : Page
        {
            // The backend stops while a details page is open; two Backs go from details to the
            // list and then home, and the list is opened again from home.
            await session.Backend.StopAsync();
            await AppSession.Back();
            await AppSession.Shown<TView>();
            await AppSession.Back();
            await AppSession.Shown<HomeView>();
            await AppSession.Open<TView>(homeItem);
            // The loading indicator must not stay up after the failed fetch.
            Assert.False(UserDialogs.Instance.IsLoading);
        }

        [Fact]
        public async Task NewTicketIsCheckedInOrderThenPostedWithItsPhotosAndVideo()
        {
            await using var session = await Start();
            await AppSession.Open<TicketRequestView>("Nuevo ticket");
            // Each save with a field missing shows one alert, in this order: category,
            // description, observation.
            await Save();
            Assert.Equal("Debe seleccionar una categoría", AppSession.LastAlert);
            await AppSession.Pick("Seleccione una categoría", "Hardware");
            await Save();
            Assert.Equal("Debe ingresar una descripción", AppSession.LastAlert);
            // Entries in page order: [0] the requester and [1] the description.
            var entries = await Phone.OnMainThread(() => Phone.Elements().OfType<Entry>().ToList());
            await Phone.Type(entries[1], "La impresora del mostrador no enciende");
            await Save();
            Assert.Equal("Debe ingresar una observación", AppSession.LastAlert);
            await Phone.Type(entries[0], "Ana Pérez");
            await Phone.Type(await Phone.Find<Editor>(), "Desde ayer no prende.");
            // Camera, gallery, then video: two photos and one video.
            await Tap("ic_camera");
            await Tap("ic_gallery");
            await Tap("ic_video");
            var player = await Phone.Find<VideoPlayer>();
            // The player plays the video file written in Start.
            Assert.Equal(Mp4, File.ReadAllBytes(player.Source.File));
            // The two rows are the photos; the video shows in the player.
            Assert.Equal(2, (await AppSession.Rows()).Length);

            // Offline, the save shows the no-connection alert and the page stays open.
            await AppSession.Offline(async () =>
            {
                await Save();
                Assert.Equal("Sin conexión, intente nuevamente más tarde", AppSession.LastAlert);
                await AppSession.Shown<TicketRequestView>();
            });
            await Save();
            await AppSession.Shown<MyTicketsView>();
            // The uploads finish after the list opens, and photo and video each report their own
            // completion notification.
            await Phone.WaitUntil(() => Phone.Notifications.Values.Contains(("Carga completa", "Su imagen se subió correctamente")));
            await Phone.WaitUntil(() => Phone.Notifications.Values.Contains(("Carga completa", "Su video se subió correctamente")));
            // After the save, the ticket page is no longer in the navigation stack.
            Assert.DoesNotContain(await Phone.OnMainThread(() => Phone.ShownPages()[0].Navigation.NavigationStack), p => p is TicketRequestView);
            // Finds the client whose tickets include the new description.
            var client = session.Store.Clients.Values.Single(c => c.Novelties.Any(n => n.Descripcion == "La impresora del mostrador no enciende"));
            var ticket = client.Novelties.Last();
            // Letter M, the picked category, the editor text as comments and the typed requester.
            Assert.Equal(("M", "Hardware", "Desde ayer no prende.", "Ana Pérez"), (ticket.Letra, ticket.NombreCategoriaNovedad, ticket.Comentarios, ticket.Interlocutor));
            // Files are kept per ticket, under the key made of its letter, "/" and its id.
            var files = client.Files[ticket.Letra + "/" + ticket.IdNovedad];
            Assert.Equal(new[] { "image/jpeg", "image/jpeg", "video/mp4" }, files.Select(f => f.ContentType));
            // Uploaded in the order attached, with the bytes written in Start.
            Assert.Equal(new[] { Jpeg, Jpeg, Mp4 }, files.Select(f => f.Content));

            await Filter("mostrador");
            // The row reads: type, letter, id, state, date as dd/MM/yyyy HH:mm, category,
            // requester and description.
            Assert.Equal(new[] { $"TICKETS M {ticket.IdNovedad} | PENDIENTE | {ticket.FechaNovedad:dd/MM/yyyy HH:mm} | Hardware | Ana Pérez | La impresora del mostrador no enciende" }, await AppSession.Rows());
            await AppSession.Back();
            await AppSession.Shown<HomeView>();
            await AppSession.Open<TicketRequestView>("Nuevo ticket");
            // The requester's name is kept for the next new ticket.
            Assert.Equal("Ana Pérez", (await Phone.Find<Entry>()).Text);
        }

        [Fact]
        public async Task AttachmentsStopAtFivePhotosAndOneVideo()
        {
            await using var session = await Start();
            await AppSession.Open<TicketRequestView>("Nuevo ticket");
            // Seven attempts: the two past five are refused, each with its own alert.
            foreach (var icon in new[] { "ic_camera", "ic_gallery", "ic_camera", "ic_gallery", "ic_camera", "ic_camera", "ic_gallery" })
                await Tap(icon);
            Assert.Equal(2, UserDialogs.Instance.Shown.Count(d => d.Message == "Solo se permiten cinco imágenes como máximo"));
            Assert.Equal(5, (await AppSession.Rows()).Length);
            await Tap("ic_video");
            // The second video is refused.
            await Tap("ic_video");
            Assert.Equal("Solo se permite un video", AppSession.LastAlert);
        }

        [Fact]
        public async Task BackWithADraftAsksBeforeDiscardingAndKeepsTheRequester()
        {
            await using var session = await Start();
            await AppSession.Open<TicketRequestView>("Nuevo ticket");
            await Phone.Type(await Phone.Find<Entry>(), "Ana Pérez");
            await Tap("ic_camera");
            // The first discard question is answered no, so the first Back keeps the page; the
            // page's own back icon then leaves it with no answer queued.
            UserDialogs.Instance.ConfirmAnswers.Enqueue(false);
            await AppSession.Back();
            await Phone.WaitSettled();
            Assert.Equal("¿Desea descartar su ticket?", UserDialogs.Instance.Shown.Last().Message);
            await AppSession.Shown<TicketRequestView>();
            await Tap("ic_back");
            await AppSession.Shown<HomeView>();
            // The discarded draft never reached the server.
            Assert.DoesNotContain(session.Store.Clients.Values.SelectMany(c => c.Novelties), n => n.Interlocutor == "Ana Pérez");
            await AppSession.Open<TicketRequestView>("Nuevo ticket");
            Assert.Equal("Ana Pérez", (await Phone.Find<Entry>()).Text);
            // The draft's photo is gone, and only the requester stays.
            Assert.DoesNotContain("Imágenes:", await Phone.OnMainThread(() => Phone.Screen(false)));
        }

        [Fact]
        public async Task MyTicketsComeFromTheServerForTheConfiguredDaysAndStayOffline()
        {
            await using var session = await Start();
            await AppSession.Open<MyTicketsView>("Mis tickets");
            // With the default days only 1002 and 1001 are listed; 5000 days also brings 950.
            Assert.Equal(new[] { "1002", "1001" }, (await AppSession.Rows()).Select(r => r.Split(' ')[2]));
            await AppSession.Back();
            await SetDays(5000);
            await AppSession.Open<MyTicketsView>("Mis tickets");
            Assert.Equal(new[] { "1002", "1001", "950" }, (await AppSession.Rows()).Select(r => r.Split(' ')[2]));
            await AppSession.Back();
            await AppSession.Offline(async () =>
            {
                // Offline, with the server's tickets cleared, the list still shows the three
                // stored on the device.
                session.Store.Clients.Values.ToList().ForEach(c => c.Novelties.Clear());
                await AppSession.Open<MyTicketsView>("Mis tickets");
                Assert.Equal(new[] { "1002", "1001", "950" }, (await AppSession.Rows()).Select(r => r.Split(' ')[2]));
            });
            await Phone.Tap(await Phone.FindText("Cambio de impresora fiscal"));
            await AppSession.Shown<TicketDetailsView>();
            // The same row opens again.
            await AppSession.Back();
            await AppSession.Shown<MyTicketsView>();
            await Phone.Tap(await Phone.FindText("Cambio de impresora fiscal"));
            await AppSession.Shown<TicketDetailsView>();
            var text = await Phone.OnMainThread(() => Phone.Screen(false));
            // Details text: number, state, date, category, requester, then the description and
            // detail blocks; "\r" is removed so line ends compare as "\n".
            Assert.Contains("TICKETS M 950\nFINALIZADO\n01/08/2022 10:00\nHardware\nMartín Ruiz\nDescripción\nCambio de impresora fiscal\nDetalle\nSe reemplazó el equipo.", text.Replace("\r", ""));

            // Stops the backend, so it comes last.
            await ReopensWithTheServerGone<MyTicketsView>(session, "Mis tickets");
        }

        [Fact]
        public async Task MyTicketsFilterByWordsCategoryStateAndDates()
        {
            await using var session = await Start();
            await SetDays(5000);
            await AppSession.Open<MyTicketsView>("Mis tickets");
            await Tap("ic_filter");
            // The shown ids joined by commas, empty when no row is left.
            async Task<string> Shown() => string.Join(",", (await AppSession.Rows()).Select(r => r.Split(' ')[2]));

            // Both words must match, in any case, and together they leave only 1001.
            await Filter("FACTURA esperando");
            Assert.Equal("1001", await Shown());
            await Filter("nada coincide");
            // Filters combine: text that matches nothing plus a category still gives no rows.
            await AppSession.Pick("Seleccione una categoría", "Hardware");
            Assert.Equal("", await Shown());
            await AppSession.Pick("Seleccione una categoría", "TODOS");
            await Filter("");
            Assert.Equal("1002,1001,950", await Shown());
            await AppSession.Pick("Seleccione una categoría", "Hardware");
            Assert.Equal("950", await Shown());
            await AppSession.Pick("Seleccione una categoría", "TODOS");
            await AppSession.Pick("Seleccione un estado", "EN CURSO");
            Assert.Equal("1002", await Shown());
            await AppSession.Pick("Seleccione un estado", "TODOS");
            // Only 1001 falls between 1 and 10 May 2024.
            await FilterDates(new DateTime(2024, 5, 1), new DateTime(2024, 5, 10));
            Assert.Equal("1001", await Shown());
            // ic_clear_filter also drops the date filter, and all three rows return.
            await Tap("ic_clear_filter");
            Assert.Equal("1002,1001,950", await Shown());
        }

        [Fact]
        public async Task MyPendingsComeFromTheServerFilterAndOpenTheirDetails()
        {
            await using var session = await Start();
            await AppSession.Open<MyPendingsView>("Mis pendientes");
            // With the default days only pending 2001 is listed.
            Assert.Equal(new[] { "2001" }, (await AppSession.Rows()).Select(r => r.Split(' ')[2]));
            await AppSession.Back();
            await SetDays(5000);
            await AppSession.Open<MyPendingsView>("Mis pendientes");
            await Tap("ic_filter");
            // The date range takes whole days: its last day keeps pending 2001 of 01/06/2024 08:00.
            var dateFilter = await FilterDates(new DateTime(2024, 5, 1), new DateTime(2024, 6, 1));
            Assert.Equal(new[] { "2001" }, (await AppSession.Rows()).Select(r => r.Split(' ')[2]));
            // Unticks the date filter before filtering by state.
            await Phone.Tap(dateFilter);
            // REALIZADO leaves only pending 1980.
            await AppSession.Pick("Seleccione un estado", "REALIZADO");
            Assert.Equal(new[] { "1980" }, (await AppSession.Rows()).Select(r => r.Split(' ')[2]));
            // Words that match no case leave none, whatever the state.
            await Filter("nada coincide");
            Assert.Empty(await AppSession.Rows());
            // Clears every filter so the pending to open is listed again.
            await Tap("ic_clear_filter");
            await Phone.Tap(await Phone.FindText("Capacitación módulo de stock"));
            await AppSession.Shown<PendingDetailsView>();
            await AppSession.Back();
            await AppSession.Shown<MyPendingsView>();
            await Phone.Tap(await Phone.FindText("Capacitación módulo de stock"));
            await AppSession.Shown<PendingDetailsView>();
            var text = await Phone.OnMainThread(() => Phone.Screen(false));
            // Same layout as the ticket details, with the pending's number, state and texts; "\r"
            // is removed before comparing.
            Assert.Contains("PENDIENTE P 2001\nA REALIZAR\n01/06/2024 08:00\nCapacitación\nMartín Ruiz\nDescripción\nCapacitación módulo de stock\nDetalle\nCoordinar fecha con el encargado.", text.Replace("\r", ""));

            // Stops the backend, so it comes last.
            await ReopensWithTheServerGone<MyPendingsView>(session, "Mis pendientes");
        }
    }
}
