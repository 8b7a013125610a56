/*
 * Implements the Turnos operations against the server. Each method wraps one ITurnosApi call in
 * the base class's ExecuteRequest and returns its result. TurnosBaseApiProvider receives the HTTP
 * client and exception manager and supplies GetRestServiceFor and ExecuteRequest. Each await uses
 * ConfigureAwait(false), so the code after it does not resume on the captured synchronization
 * context.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using RalraVan.Gestion.Core.Settings;

namespace RalraVan.Gestion.Core.Providers
{
    public class TurnosApiProvider : TurnosBaseApiProvider, ITurnosApiProvider
    {
        readonly IAppSettings appSettings;

        /// <summary>
        /// The HTTP client and exception manager are handed to the base constructor, which owns the
        /// request plumbing.
        /// </summary>
        public TurnosApiProvider(TurnosHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager, IAppSettings appSettings)
            : base(httpClientSingleton, apiExceptionManager) 
        {
            this.appSettings = appSettings;
        }

        public async Task<List<Destino>> ObtenerDestinos()
        {
            // The call is passed as a lambda, so the REST service is obtained and the request
            // started only when ExecuteRequest invokes it. The methods below follow the same
            // pattern.
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerDestinos())
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados()
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerCalendariosHabilitados())
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<List<Embarcacion>> ObtenerEmbarcaciones()
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerEmbarcaciones())
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, System.DateTime fecha, TipoCalendarioEnum tipoCalendario)
        {
            // A null embarcacionId selects the API overload that takes no id. For example, (null,
            // date, type) calls ObtenerInfoCalendario(fecha, tipoCalendario), while ("abc", date,
            // type) also sends "abc". An empty string is not null and takes the second branch.
            return embarcacionId is null
                ? await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerInfoCalendario(fecha, tipoCalendario))
                                .ConfigureAwait(continueOnCapturedContext: false)
                : await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerInfoCalendario(embarcacionId, fecha, tipoCalendario))
                                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<Turno> CrearReservaTemporal(CrearReservaTemporalRequest request)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CrearReservaTemporal(request))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<bool> CancelarReservaTemporal(string reservaTemporalId)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CancelarReservaTemporal(reservaTemporalId))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest request)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ConfirmarTurno(request))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<List<Turno>> ObtenerMisTurnos()
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().ObtenerMisTurnos())
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<bool> CancelarTurno(string turnoId)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CancelarTurno(turnoId))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<Turno> CrearTurnoMantenimiento(CrearTurnoMantenimientoRequest request)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CrearTurnoMantenimiento(request))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<Turno> CrearTurnoGenerico(CrearTurnoGenericoRequest request)
        {
            return await ExecuteRequest(() => GetRestServiceFor<ITurnosApi>().CrearTurnoGenerico(request))
                .ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
