/*
 * One appointment as the turnos screens read it, with its Embarcacion, Destino, TipoServicio and
 * whether it may be cancelled. MisTurnosDataTemplateSelector picks its template from
 * TipoCalendario.
 */
using System;

namespace RalraVan.Gestion.Core.Models.Turnos
{
    /// <summary>
    /// A booked slot or a temporary hold (TipoTurno); a hold expires at FechaHoraExpiracion.
    /// </summary>
    public class Turno
    {
        public string TurnoId { get; set; }
        public TipoTurnoEnum TipoTurno { get; set; }
        public TipoCalendarioEnum TipoCalendario { get; set; }
        public DateTime FechaHoraDesde { get; set; }
        /// <summary>
        /// This and the two dates after it are nullable, so a Turno may carry only FechaHoraDesde.
        /// </summary>
        public DateTime? FechaHoraHasta { get; set; }
        public DateTime? FechaHoraInicioReserva { get; set; }
        public DateTime? FechaHoraExpiracion { get; set; }
        public int? NumeroPasajeros { get; set; }
        public string Timonel { get; set; }
        public Embarcacion Embarcacion { get; set; }
        public Destino Destino { get; set; }
        public string DestinoOtro { get; set; }
        public TipoServicio TipoServicio { get; set; }
        public bool EsCancelable { get; set; }
    }
}
