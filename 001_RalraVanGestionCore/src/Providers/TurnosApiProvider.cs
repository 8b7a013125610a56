using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using RalraVan.Gestion.Core.Settings;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// Online implementation of ITurnosApiProvider. Each call resolves ITurnosApi inside the lambda
    /// handed to ExecuteRequest, so the service call is built only when that delegate runs.
    /// </summary>
    public class TurnosApiProvider : TurnosBaseApiProvider, ITurnosApiProvider
    {
        readonly IAppSettings appSettings;

        public TurnosApiProvider(TurnosHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager, IAppSettings appSettings)
            : base(httpClientSingleton, apiExceptionManager) 
        {
            this.appSettings = appSettings;
        }

        public async Task<List<Destino>> ObtenerDestinos()
        {
            // ConfigureAwait(false) means the code after this await does not resume on the
            // captured UI context. Callers that touch UI state must marshal back to it themselves.
            var destinos = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerDestinos())
                .ConfigureAwait(continueOnCapturedContext: false);
            return destinos;
        }

        public async Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados()
        {
            var calendarios = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerCalendariosHabilitados())
                .ConfigureAwait(continueOnCapturedContext: false);
            return calendarios;
        }

        public async Task<List<Embarcacion>> ObtenerEmbarcaciones()
        {
            var embarcaciones = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerEmbarcaciones())
                .ConfigureAwait(continueOnCapturedContext: false);
            return embarcaciones;
        }

        public async Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, System.DateTime fecha, TipoCalendarioEnum tipoCalendario)
        {
            // A null embarcacionId selects the overload without a boat id. An empty string is not
            // null, so it goes to the boat-specific overload.
            var infoCalendario = embarcacionId is null
                ? await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerInfoCalendario(fecha, tipoCalendario))
                                .ConfigureAwait(continueOnCapturedContext: false)
                : await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerInfoCalendario(embarcacionId, fecha, tipoCalendario))
                                .ConfigureAwait(continueOnCapturedContext: false);
            return infoCalendario;
        }

        /// <summary>
        /// The Turno from the temporary reservation is returned as it is, with no null check here.
        /// </summary>
        public async Task<Turno> CrearReservaTemporal(CrearReservaTemporalRequest request)
        {
            var turno = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CrearReservaTemporal(request))
                .ConfigureAwait(continueOnCapturedContext: false);
            return turno;
        }

        /// <summary>
        /// Takes the id of a temporary reservation and passes back the service's boolean unchanged.
        /// </summary>
        public async Task<bool> CancelarReservaTemporal(string reservaTemporalId)
        {
            var result = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CancelarReservaTemporal(reservaTemporalId))
                .ConfigureAwait(continueOnCapturedContext: false);
            return result;
        }

        public async Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest request)
        {
            var turno = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ConfirmarTurno(request))
                .ConfigureAwait(continueOnCapturedContext: false);
            return turno;
        }

        public async Task<List<Turno>> ObtenerMisTurnos()
        {
            var misTurnos = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerMisTurnos())
                .ConfigureAwait(continueOnCapturedContext: false);
            return misTurnos;
        }

        public async Task<bool> CancelarTurno(string turnoId)
        {
            var result = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CancelarTurno(turnoId))
                .ConfigureAwait(continueOnCapturedContext: false);
            return result;
        }

        public async Task<Turno> CrearTurnoMantenimiento(CrearTurnoMantenimientoRequest request)
        {
            var turno = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CrearTurnoMantenimiento(request))
                .ConfigureAwait(continueOnCapturedContext: false);
            return turno;
        }

        public async Task<Turno> CrearTurnoGenerico(CrearTurnoGenericoRequest request)
        {
            var turno = await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CrearTurnoGenerico(request))
                .ConfigureAwait(continueOnCapturedContext: false);
            return turno;
        }
    }
}
