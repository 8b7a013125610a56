/*
 * Booking operations: reading destinations, enabled calendars, boats and calendar info, and
 * creating, confirming, listing and cancelling turns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;

namespace RalraVan.Gestion.Core.Providers
{
    public interface ITurnosProvider
    {
        Task<List<Destino>> ObtenerDestinos();
        Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados();
        Task<List<Embarcacion>> ObtenerEmbarcaciones();
        /// <summary>
        /// Offers only the boat-specific calendar query, taking the boat id with the date and
        /// calendar type.
        /// </summary>
        Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, DateTime fecha,
            TipoCalendarioEnum tipoCalendario);

        /// <summary>
        /// A temporary reservation comes first and is later either cancelled by id or confirmed
        /// through ConfirmarTurno.
        /// </summary>
        Task<Turno> CrearReservaTemporal(CrearReservaTemporalRequest request);

        Task<bool> CancelarReservaTemporal(string reservaTemporalId);

        Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest request);

        Task<List<Turno>> ObtenerMisTurnos();

        Task<bool> CancelarTurno(string turnoId);

        /// <summary>
        /// Maintenance and generic turns are created directly from their own request types, without
        /// a temporary reservation step.
        /// </summary>
        Task<Turno> CrearTurnoMantenimiento(CrearTurnoMantenimientoRequest request);

        Task<Turno> CrearTurnoGenerico(CrearTurnoGenericoRequest request);
    }
}
