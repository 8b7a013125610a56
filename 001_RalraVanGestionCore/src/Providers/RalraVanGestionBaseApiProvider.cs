/*
 * Wraps the base ExecuteRequest for providers that use AppHttpClient, so callers get a payload
 * rather than the response envelope.
 */
using System;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.Providers
{
    public class RalraVanGestionBaseApiProvider : BaseApiProvider
    {
        public RalraVanGestionBaseApiProvider(AppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager)
            : base(httpClientSingleton, apiExceptionManager)
        {
        }

        protected Task ExecuteRequestAndUnwrap(Func<Task<Response>> action) =>
            ExecuteRequest<Response>(action);

        /// <summary>
        /// Awaits without resuming on the captured context and returns only Data from the
        /// Response&lt;T&gt;.
        /// </summary>
        protected async Task<T> ExecuteRequestAndUnwrap<T>(Func<Task<Response<T>>> action) =>
            (await ExecuteRequest<Response<T>>(action)
                .ConfigureAwait(false)).Data;
    }
}
