/*
 * Fields to request a temporary hold: a start time but no end, and a TipoServicioId that may be
 * null.
 */
using System;

namespace RalraVan.Gestion.Core.Models.Turnos.Api
{
    public class CrearReservaTemporalRequest
    {
        public string EmbarcacionId { get; set; }
        public DateTime FechaHoraDesde { get; set; }
        public TipoCalendarioEnum TipoCalendario { get; set; }
        public int? TipoServicioId { get; set; }
    }
}
