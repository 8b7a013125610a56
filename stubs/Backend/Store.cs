// Stands in for the company's API server (issue 11): its data, read from the seed file and changed by what clients send.
// The JSON names are the C# names below; SupportNovelty's are the [JsonProperty] names of Core's model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RalraVan.Gestion.Backend
{
    /// <summary>
    /// Holds the whole data set in memory: Load deserializes it from one JSON file, while Sessions
    /// and Pdfs are kept apart from what is read. Each client's lists are reached through Client,
    /// which creates an empty ClientData the first time a client code is used. Finding free hours
    /// runs from FreeHours through Overlaps to AllTurnos. Each check first drops expired temporary
    /// holds and resets EsCancelable across all clients. It then compares the candidate span with
    /// each appointment of the same calendar type, using End for launches and for appointments with
    /// no end time.
    /// </summary>
    public enum TipoCalendarioEnum { MANTENIMIENTO = 2, BOTADO = 3, RESTAURANTE = 4, COMERCIAL = 5 }

    public enum TipoTurnoEnum { ReservaTemporal = 1, Turno = 2 }

    public class Company { public int CompanyCode { get; set; } public string CompanyName { get; set; } public bool Enabled { get; set; } }

    public class User
    {
        public int CompanyCode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ClientCode { get; set; }
        public string ClientName { get; set; }
    }

    public class AuthenticationRequest { public string CompanyCode { get; set; } public string Username { get; set; } public string Password { get; set; } }

    public class Product
    {
        public int Id { get; set; }
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string ShortName { get; set; }
        public float SellPrice { get; set; }
        public float Stock { get; set; }
        public int Packaging { get; set; }
        public int WorkItemId { get; set; }
        public int CompanyId { get; set; }
        public bool Changeable { get; set; }
        public bool IsBonifiable { get; set; }
    }

    public class WorkItem { public int Id { get; set; } public int ItemId { get; set; } public string ItemName { get; set; } }

    public class CurrentAccount
    {
        public long Id { get; set; }
        public int BranchOfficeId { get; set; }
        public string VoucherTypeId { get; set; }
        public string ShortDescriptioneType { get; set; }
        public string Letter { get; set; }
        public int TransmitterCenter { get; set; }
        public long VoucherNumber { get; set; }
        public DateTime Date { get; set; }
        public DateTime ExpirationDate { get; set; }
        public decimal Debit { get; set; }
        public decimal Assets { get; set; }
        public decimal Balance { get; set; }
        public decimal FeeAmount { get; set; }
        public decimal BalanceFee { get; set; }
        public bool RecordBook { get; set; }
        public bool HasDebit => Debit != 0;
        public bool HasAssets => Assets != 0;
    }

    public class VoucherPdfResponse { public string URLDownLoad { get; set; } public string FileName { get; set; } }

    public class OrderProduct
    {
        public string ProductId { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public int Order { get; set; }
        public int PriceListId { get; set; }
        public decimal BonusAmount { get; set; }
        public string BonusNote { get; set; }
        public decimal ChangeAmount { get; set; }
        public decimal Discount { get; set; }
        public string ExchangeNote { get; set; }
    }

    public class Order
    {
        public Guid OrdersUniqueId { get; set; }
        public long CustomerCode { get; set; }
        public string OrderDate { get; set; }
        public string WebSubmissionDate { get; set; }
        public string Remark { get; set; }
        public string RemoteVersionNumber { get; set; }
        public List<OrderProduct> OrderProducts { get; set; }
    }

    public class SupportNovelty
    {
        public int Id { get; set; }
        public string IdTipoNovedad { get; set; }
        public string Letra { get; set; }
        public string IdNovedad { get; set; }
        public DateTime FechaNovedad { get; set; }
        public string Descripcion { get; set; }
        public int IdCategoriaNovedad { get; set; }
        public string NombreCategoriaNovedad { get; set; }
        public int IdEstadoNovedad { get; set; }
        public string NombreEstadoNovedad { get; set; }
        public string Comentarios { get; set; }
        public string Interlocutor { get; set; }
        // Server-side only: when the novelty was finished (null while open); /novedades leaves out those finished too long ago.
        public DateTime? FechaFinalizacion { get; set; }
    }

    public class SupportNoveltyCategory { public int Id { get; set; } public int NoveltyCategoryId { get; set; } public string NoveltyCategoryName { get; set; } }

    public class SupportNoveltyState
    {
        public int Id { get; set; }
        public int NoveltyStateId { get; set; }
        public string NoveltyStateName { get; set; }
        public string IdTipoNovedad { get; set; }
    }

    public class SupportModelRequest
    {
        public string Letter { get; set; }
        public string Description { get; set; }
        public int NoveltyCategoryId { get; set; }
        public string Remark { get; set; }
        public string Interlocutor { get; set; }
        public string NoveltyId { get; set; }
    }

    public class StoredFile { public string FileName { get; set; } public string ContentType { get; set; } [JsonIgnore] public byte[] Content { get; set; } }

    public class AccountUser
    {
        public int Id { get; set; }
        public int AccountId { get; set; }
        public int UserId { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public string Celular { get; set; }
        public bool ActiveStatus { get; set; }
    }

    public class Embarcacion { public string EmbarcacionId { get; set; } public string Nombre { get; set; } public int TipoDeuda { get; set; } }

    public class Destino { public string DestinoId { get; set; } public string Nombre { get; set; } public bool RequiereDetalle { get; set; } }

    public class TipoServicio { public int TipoServicioId { get; set; } public string NombreTipoServicio { get; set; } }

    public class Calendario
    {
        public TipoCalendarioEnum TipoCalendario { get; set; }
        public bool Habilitado { get; set; }
        public TimeSpan HoraDesde { get; set; }
        public TimeSpan HoraHasta { get; set; }
        public TimeSpan Lapso { get; set; }
        public TimeSpan TiempoMaximo { get; set; }
        public List<TipoServicio> TipoServicios { get; set; } = new List<TipoServicio>();
    }

    public class Turno
    {
        public string TurnoId { get; set; }
        public TipoTurnoEnum TipoTurno { get; set; }
        public TipoCalendarioEnum TipoCalendario { get; set; }
        public DateTime FechaHoraDesde { get; set; }
        public DateTime? FechaHoraHasta { get; set; }
        public DateTime? FechaHoraInicioReserva { get; set; }
        public DateTime? FechaHoraExpiracion { get; set; }
        public Embarcacion Embarcacion { get; set; }
        public Destino Destino { get; set; }
        public string DestinoOtro { get; set; }
        public int? NumeroPasajeros { get; set; }
        public string Timonel { get; set; }
        public TipoServicio TipoServicio { get; set; }
        public bool EsCancelable { get; set; }
    }

    // The bodies of CrearReservaTemporal, ConfirmarTurno, CrearTurnoMantenimiento and CrearTurnoGenerico in one class.
    public class TurnoRequest
    {
        public string TurnoId { get; set; }
        public string EmbarcacionId { get; set; }
        public DateTime FechaHoraDesde { get; set; }
        public DateTime? FechaHoraHasta { get; set; }
        public TipoCalendarioEnum TipoCalendario { get; set; }
        public int? TipoServicioId { get; set; }
        public string DestinoId { get; set; }
        public int? NumeroPasajeros { get; set; }
        public string DestinoOtro { get; set; }
        public string Timonel { get; set; }
    }

    public class ClientData
    {
        public List<CurrentAccount> CurrentAccounts { get; set; } = new List<CurrentAccount>();
        public List<SupportNovelty> Novelties { get; set; } = new List<SupportNovelty>();
        public List<Embarcacion> Embarcaciones { get; set; } = new List<Embarcacion>();
        public List<Turno> Turnos { get; set; } = new List<Turno>();
        public List<AccountUser> AccountUsers { get; set; } = new List<AccountUser>();
        public List<Order> Orders { get; set; } = new List<Order>();
        // Files uploaded per ticket, keyed "letra/idNovedad".
        public Dictionary<string, List<StoredFile>> Files { get; set; } = new Dictionary<string, List<StoredFile>>();
    }

    public class Store
    {
        public string Version { get; set; }
        public List<Company> Companies { get; set; } = new List<Company>();
        public List<User> Users { get; set; } = new List<User>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<WorkItem> WorkItems { get; set; } = new List<WorkItem>();
        public List<SupportNoveltyCategory> NoveltyCategories { get; set; } = new List<SupportNoveltyCategory>();
        public List<SupportNoveltyState> NoveltyStates { get; set; } = new List<SupportNoveltyState>();
        public List<Destino> Destinos { get; set; } = new List<Destino>();
        public List<Calendario> Calendarios { get; set; } = new List<Calendario>();
        public TimeSpan DuracionReservaTemporal { get; set; }
        public TimeSpan AnticipacionCancelacion { get; set; }
        public Dictionary<string, ClientData> Clients { get; set; } = new Dictionary<string, ClientData>();
        [JsonIgnore] public Dictionary<string, User> Sessions { get; } = new Dictionary<string, User>();
        [JsonIgnore] public Dictionary<string, StoredFile> Pdfs { get; } = new Dictionary<string, StoredFile>();

        public static Store Load(string path, JsonSerializerOptions options) => JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);

        public ClientData Client(User user)
        {
            if (!Clients.TryGetValue(user.ClientCode, out var data))
            {
                Clients[user.ClientCode] = data = new ClientData();
            }
            return data;
        }

        // Drops the temporary holds that have expired, then marks what each appointment allows.
        public IEnumerable<Turno> AllTurnos()
        {
            var now = DateTime.Now;
            foreach (var client in Clients.Values)
            {
                client.Turnos.RemoveAll(t => t.TipoTurno == TipoTurnoEnum.ReservaTemporal && t.FechaHoraExpiracion < now);
                client.Turnos.ForEach(t => t.EsCancelable = t.TipoTurno == TipoTurnoEnum.Turno && t.FechaHoraDesde - now >= AnticipacionCancelacion);
            }
            return Clients.Values.SelectMany(c => c.Turnos).ToList();
        }

        // A launch takes the ramp for one lapse; other appointments hold their whole span.
        DateTime End(Turno t, Calendario cal) =>
            t.TipoCalendario == TipoCalendarioEnum.BOTADO || t.FechaHoraHasta == null ? t.FechaHoraDesde + cal.Lapso : t.FechaHoraHasta.Value;

        public bool Overlaps(Calendario cal, DateTime from, DateTime to) =>
            AllTurnos().Any(t => t.TipoCalendario == cal.TipoCalendario && t.FechaHoraDesde < to && from < End(t, cal));

        // The day's start times from HoraDesde to HoraHasta every Lapso, leaving out past ones and those taken or held.
        public List<DateTime> FreeHours(Calendario cal, DateTime day)
        {
            var hours = new List<DateTime>();
            for (var h = day.Date + cal.HoraDesde; h < day.Date + cal.HoraHasta; h += cal.Lapso)
            {
                if (h > DateTime.Now && !Overlaps(cal, h, h + cal.Lapso))
                {
                    hours.Add(h);
                }
            }
            return hours;
        }
    }
}
