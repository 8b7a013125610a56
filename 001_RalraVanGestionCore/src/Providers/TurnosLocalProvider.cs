using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;

namespace RalraVan.Gestion.Core.Providers
{
    public class TurnosLocalProvider : ITurnosLocalProvider
    {
        /// <summary>
        /// The throw happens before any task exists, so a caller that keeps the task without
        /// awaiting it still gets the exception at the call.
        /// </summary>
        public Task<List<Destino>> ObtenerDestinos()
        {
            throw new NoInternetException();
        }

        public Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados()
        {
            throw new NoInternetException();
        }

        public Task<List<Embarcacion>> ObtenerEmbarcaciones()
        {
            throw new NoInternetException();
        }

        /// <summary>
        /// Unlike the API provider, a null embarcacionId makes no difference here, because the
        /// exception comes first.
        /// </summary>
        public Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, System.DateTime fecha, TipoCalendarioEnum tipoCalendario)
        {
            throw new NoInternetException();
        }

        public Task<Turno> CrearReservaTemporal(CrearReservaTemporalRequest request)
        {
            throw new NoInternetException();
        }

        public Task<bool> CancelarReservaTemporal(string reservaTemporalId)
        {
            throw new NoInternetException();
        }

        public Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest request)
        {
            throw new NoInternetException();
        }

        public Task<List<Turno>> ObtenerMisTurnos()
        {
            throw new NoInternetException();
        }

        public Task<bool> CancelarTurno(string turnoId)
        {
            throw new NoInternetException();
        }

        public Task<Turno> CrearTurnoMantenimiento(CrearTurnoMantenimientoRequest request)
        {
            throw new NoInternetException();
        }

        public Task<Turno> CrearTurnoGenerico(CrearTurnoGenericoRequest request)
        {
            throw new NoInternetException();
        }
    }
}
