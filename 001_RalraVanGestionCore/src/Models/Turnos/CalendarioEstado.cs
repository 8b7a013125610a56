namespace RalraVan.Gestion.Core.Models.Turnos
{
    /// <summary>
    /// A calendar type enabled for booking.
    /// </summary>
    public class CalendarioEstado
    {
        public TipoCalendarioEnum TipoCalendario { get; set; }
    }
}
