/*
 * Thin service layer for turnos: every method obtains a new ITurnosProvider from the factory on
 * each call and returns that provider's task as is. No results are cached and no arguments are
 * checked or changed here, so validation, failures and network behaviour all come from the
 * provider. The service holds no state besides the factory, so calls carry no required order among
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using RalraVan.Gestion.Core.Providers;

namespace RalraVan.Gestion.Core.Services.Implementations
{
    public class TurnosService : ITurnosService
    {
        /// <summary>
        /// Only dependency; a provider is created per call rather than stored.
        /// </summary>
        private readonly IProviderFactory providerFactory;

        public TurnosService(IProviderFactory providerFactory)
        {
            this.providerFactory = providerFactory;
        }

        public Task<List<Destino>> ObtenerDestinos()
        {
            return this.providerFactory.Create<ITurnosProvider>().ObtenerDestinos();
        }
        public Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados()
        {
            return this.providerFactory.Create<ITurnosProvider>().ObtenerCalendariosHabilitados();
        }
        public Task<List<Embarcacion>> ObtenerEmbarcaciones()
        {
            return this.providerFactory.Create<ITurnosProvider>().ObtenerEmbarcaciones();
        }
        /// <summary>
        /// embarcacionId, fecha and tipoCalendario go to the provider unchanged; a null id is not
        /// rejected here.
        /// </summary>
        public Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, DateTime fecha, TipoCalendarioEnum tipoCalendario)
        {
            return this.providerFactory.Create<ITurnosProvider>().ObtenerInfoCalendario(embarcacionId, fecha, tipoCalendario);
        }
        public Task<Turno> CrearReservaTemporal(CrearReservaTemporalRequest request)
        {
            return this.providerFactory.Create<ITurnosProvider>().CrearReservaTemporal(request);
        }
        /// <summary>
        /// The bool comes straight from the provider; this layer adds no meaning or check to a
        /// false result.
        /// </summary>
        public Task<bool> CancelarReservaTemporal(string turnoId)
        {
            return this.providerFactory.Create<ITurnosProvider>().CancelarReservaTemporal(turnoId);
        }
        /// <summary>
        /// The request is passed through untouched, so any link to an earlier temporary reservation
        /// is left to the provider.
        /// </summary>
        public Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest request)
        {
            return this.providerFactory.Create<ITurnosProvider>().ConfirmarTurno(request);
        }
        public Task<List<Turno>> ObtenerMisTurnos()
        {
            return this.providerFactory.Create<ITurnosProvider>().ObtenerMisTurnos();
        }
        /// <summary>
        /// Like CancelarReservaTemporal, the turnoId is forwarded without validation.
        /// </summary>
        public Task<bool> CancelarTurno(string turnoId)
        {
            return this.providerFactory.Create<ITurnosProvider>().CancelarTurno(turnoId);
        }
        public Task<Turno> CrearTurnoMantenimiento(CrearTurnoMantenimientoRequest request)
        {
            return this.providerFactory.Create<ITurnosProvider>().CrearTurnoMantenimiento(request);
        }
        public Task<Turno> CrearTurnoGenerico(CrearTurnoGenericoRequest request)
        {
            return this.providerFactory.Create<ITurnosProvider>().CrearTurnoGenerico(request);
        }
    }
}
