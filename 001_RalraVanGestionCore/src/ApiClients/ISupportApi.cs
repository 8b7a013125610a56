/*
 * Declares two Refit HTTP client contracts: one for support novelties, their categories and
 * states, ticket posting and attachment upload, and one for booking turns against boats and
 * calendars. Refit builds the implementations from the route attributes. It fills each {name}
 * placeholder from the parameter of that name and serializes [Body] arguments as the request body.
 * Response bodies are deserialized into the declared return types.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using Refit;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.ApiClients
{
    /// <summary>
    /// Support endpoints. The two lookup calls send no parameters and return the server's full
    /// lists.
    /// </summary>
    public interface ISupportApi
    {
        /// <summary>
        /// amountOfDays becomes the DiasFinalizados query value; for example, 30 requests
        /// /novedades?DiasFinalizados=30.
        /// </summary>
        [Get("/novedades?DiasFinalizados={amountOfDays}")]
        Task<List<SupportNovelty>> GetSupportNoveltiesAsync(int amountOfDays);

        [Get("/categoriasnovedades")]
        Task<List<SupportNoveltyCategory>> GetCategoriesAsync();

        [Get("/estadosnovedades")]
        Task<List<SupportNoveltyState>> GetNoveltyStatesAsync();

        /// <summary>
        /// The same model type is sent as the body and read back from the response, so the caller
        /// receives a newly deserialized object rather than its own argument.
        /// </summary>
        [Post("/Ticket")]
        Task<SupportModelRequest> PostSupportTicketAsync([Body] SupportModelRequest supportModelRequest);

        /// <summary>
        /// file is sent as a multipart part named "file", using the attribute's text as the
        /// boundary. letra and idNovedad go into the query, and overWrite=true is sent on every
        /// call. The raw HttpResponseMessage is returned, so the caller reads the status code
        /// itself.
        /// </summary>
        [Multipart("Upload-----")]
        [Post("/filestreaming/upload?overWrite=true&letra={letra}&idNovedad={idNovedad}")]
        Task<HttpResponseMessage> UploadSupportTicketFileAsync(string letra, string idNovedad, [AliasAs("file")] ByteArrayPart file);
    }

    /// <summary>
    /// Turn-booking endpoints. A booking starts as a temporary reservation, which is later either
    /// cancelled by turno id or confirmed through ConfirmarTurno. The two ObtenerInfoCalendario
    /// overloads share a route prefix and differ only in whether a boat id leads the path.
    /// </summary>
    public interface ITurnosApi
    {
        // ====================================
        // 1) OBTENER EMBARCACIONES
        // ====================================
        [Get("/Embarcaciones/ObtenerEmbarcaciones")]
        Task<List<Embarcacion>> ObtenerEmbarcaciones();

        // ====================================
        // 2) OBTENER DESTINOS
        // ====================================
        [Get("/Common/ObtenerDestinos")]
        Task<List<Destino>> ObtenerDestinos();

        // ====================================
        // 3) OBTENER LISTADO DE CALENDARIOS HABILITADOS POR TIPO CALENDARIO
        // ====================================
        [Get("/Common/ObtenerCalendariosHabilitados")]
        Task<List<CalendarioEstado>> ObtenerCalendariosHabilitados();

        // ====================================
        // 4) OBTENER INFORMACION DE CALENDARIO ASOCIADO A UNA EMBARCACION
        // ====================================
        [Get("/Reservas/ObtenerInfoCalendario/{embarcacionId}/{fecha}/{tipoCalendario}")]
        Task<InfoCalendario> ObtenerInfoCalendario(string embarcacionId, [Query(Format = "yyyy-MM-dd")] DateTime fecha, TipoCalendarioEnum tipoCalendario);

        // ====================================
        // 5) OBTENER INFORMACION DE CALENDARIO DE RESERVAS (BOTADO|RESTAURANTE|COMERCIAL)
        // ====================================
        [Get("/Reservas/ObtenerInfoCalendario/{fecha}/{tipoCalendario}")]
        Task<InfoCalendario> ObtenerInfoCalendario([Query(Format = "yyyy-MM-dd")] DateTime fecha, TipoCalendarioEnum tipoCalendario);

        // ====================================
        // 6) CREAR RESERVA TEMPORAL DESDE FECHA FUTURA
        // ====================================
        [Post("/Reservas/CrearReservaTemporal")]
        Task<Turno> CrearReservaTemporal([Body] CrearReservaTemporalRequest request);

        // ====================================
        // 7) CANCELAR RESERVA TEMPORAL
        // ====================================
        [Delete("/Reservas/CancelarReservaTemporal/{turnoId}")]
        Task<bool> CancelarReservaTemporal(string turnoId);

        // ====================================
        // 8) CONFIRMAR RESERVA (DESDE RESERVA TEMPORAL)
        // ====================================
        [Post("/Reservas/ConfirmarTurno")]
        Task<Turno> ConfirmarTurno(ConfirmarTurnoRequest request);

        // ====================================
        // 9) OBTENER MIS TURNOS
        // ====================================
        [Get("/Reservas/ObtenerMisTurnos")]
        Task<List<Turno>> ObtenerMisTurnos();

        // ====================================
        // 10) CANCELAR TURNO
        // ====================================
        [Delete("/Reservas/CancelarTurno/{turnoId}")]
        Task<bool> CancelarTurno(string turnoId);

        // ====================================
        // 11) CREAR TURNO DE MANTENIMIENTO
        // ====================================
        [Post("/Reservas/CrearTurnoMantenimiento")]
        Task<Turno> CrearTurnoMantenimiento([Body] CrearTurnoMantenimientoRequest request);

        // ====================================
        // 12) CREAR TURNO GENERICO
        // ====================================
        [Post("/Reservas/CrearTurnoGenerico")]
        Task<Turno> CrearTurnoGenerico([Body] CrearTurnoGenericoRequest request);
    }
}
