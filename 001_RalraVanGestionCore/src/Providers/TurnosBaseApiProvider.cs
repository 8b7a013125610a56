/*
 * Gives providers of the appointments service, reached through TurnosHttpClient, helpers that run
 * a request through the base ExecuteRequest and strip the response envelope.
 */
using System;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// Mirrors RalraVanGestionBaseApiProvider, differing only in taking TurnosHttpClient for the
    /// appointments service.
    /// </summary>
    public class TurnosBaseApiProvider : BaseApiProvider
    {
        public TurnosBaseApiProvider(TurnosHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager)
            : base(httpClientSingleton, apiExceptionManager)
        {
        }

        /// <summary>
        /// Returns the base task typed as a plain Task, so callers await completion but get no
        /// Response object.
        /// </summary>
        protected Task ExecuteRequestAndUnwrap(Func<Task<Response>> action) =>
            ExecuteRequest<Response>(action);

        protected async Task<T> ExecuteRequestAndUnwrap<T>(Func<Task<Response<T>>> action) =>
            (await ExecuteRequest<Response<T>>(action)
                .ConfigureAwait(false)).Data;
    }
}
