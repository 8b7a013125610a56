using System;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Exceptions;

namespace RalraVan.Gestion.Core.Providers
{
    /// <summary>
    /// Builds Refit clients over the app's HttpClient and turns request failures into the app's
    /// exceptions: HTTP errors go to IApiExceptionManager, a server out of reach becomes
    /// NoInternetException.
    /// </summary>
    public abstract class BaseApiProvider
    {
        static readonly RefitSettings refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer());

        readonly IAppHttpClient httpClient;
        readonly IApiExceptionManager apiExceptionManager;

        protected BaseApiProvider(IAppHttpClient httpClient, IApiExceptionManager apiExceptionManager)
        {
            this.httpClient = httpClient;
            this.apiExceptionManager = apiExceptionManager;
        }

        /// <summary>
        /// Reads the client's HttpClient on every call, since TurnosHttpClient.ChangeUrl replaces it.
        /// </summary>
        protected TApi GetRestServiceFor<TApi>() => RestService.For<TApi>(httpClient.HttpClient, refitSettings);

        protected async Task<T> ExecuteRequest<T>(Func<Task<T>> action)
        {
            try
            {
                return await action().ConfigureAwait(false);
            }
            catch (ApiException ex)
            {
                return await apiExceptionManager.HandleHttpStatusCodeAsync<T>(ex).ConfigureAwait(false);
            }
            catch (Exception ex) when (IsUnreachable(ex))
            {
                throw new NoInternetException(ex.Message, ex);
            }
        }

        protected Task ExecuteRequest(Func<Task> action) => ExecuteRequest(async () =>
        {
            await action().ConfigureAwait(false);
            return true;
        });

        /// <summary>
        /// Refit wraps what HttpClient throws before an answer (refused connection, timeout) in
        /// ApiRequestException.
        /// </summary>
        static bool IsUnreachable(Exception ex) => ex is ApiRequestException || ex is HttpRequestException || ex is TaskCanceledException;
    }
}
