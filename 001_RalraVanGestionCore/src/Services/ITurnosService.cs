/*
 * Declares asynchronous lookups of destinations, enabled calendar states, vessels, and calendar
 * info for one vessel id, date and calendar type. It also declares operations that create, cancel
 * and confirm Turno records, using request objects or string ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;

namespace RalraVan.Gestion.Core.Services
{
    public interface ITurnosService
    {
        Task<List<Destino>> ObtenerDestinos();
        Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados();
        Task<List<Embarcacion>> ObtenerEmbarcaciones();
        Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, DateTime fecha, TipoCalendarioEnum tipoCalendario);
        Task<Turno> CrearReservaTemporal(CrearReservaTemporalRequest crearReservaTemporalRequest);
        Task<bool> CancelarReservaTemporal(string turnoId);
        Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest confirmarTurnoRequest);
        /// <summary>
        /// Takes no argument, so the implementation decides whose turnos are returned.
        /// </summary>
        Task<List<Turno>> ObtenerMisTurnos();
        Task<bool> CancelarTurno(string turnoId);
        Task<Turno> CrearTurnoMantenimiento(CrearTurnoMantenimientoRequest crearTurnoMantenimientoRequest);
        Task<Turno> CrearTurnoGenerico(CrearTurnoGenericoRequest crearTurnoGenericoRequest);
    }
}
