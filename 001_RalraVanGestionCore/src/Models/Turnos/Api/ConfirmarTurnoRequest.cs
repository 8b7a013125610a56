using System;

namespace RalraVan.Gestion.Core.Models.Turnos.Api
{
    /// <summary>
    /// Turns the temporary hold TurnoId into a booked slot.
    /// </summary>
    public class ConfirmarTurnoRequest
    {
        public string TurnoId { get; set; }
        public string DestinoId { get; set; }
        public int NumeroPasajeros { get; set; }
        public DateTime FechaHoraHasta { get; set; }
        public string DestinoOtro { get; set; }
        public string Timonel { get; set; }
    }
}
