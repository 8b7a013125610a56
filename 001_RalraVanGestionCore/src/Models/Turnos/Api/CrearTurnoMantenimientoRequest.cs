/*
 * Fields for a maintenance slot on one EmbarcacionId; here TipoServicioId is required, not
 * nullable.
 */
using System;

namespace RalraVan.Gestion.Core.Models.Turnos.Api
{
    public class CrearTurnoMantenimientoRequest
    {
        public string EmbarcacionId { get; set; }
        public DateTime FechaHoraDesde { get; set; }
        public DateTime FechaHoraHasta { get; set; }
        public int TipoServicioId { get; set; }
    }
}
