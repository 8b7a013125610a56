/*
 * A start-to-end time range and a calendar type; unlike the other requests it carries no
 * EmbarcacionId.
 */
using System;

namespace RalraVan.Gestion.Core.Models.Turnos.Api
{
    public class CrearTurnoGenericoRequest
    {
        public DateTime FechaHoraDesde { get; set; }
        public DateTime FechaHoraHasta { get; set; }
        public TipoCalendarioEnum TipoCalendario { get; set; }
    }
}
