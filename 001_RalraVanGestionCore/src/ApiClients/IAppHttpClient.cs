/*
 * Gives callers an HttpClient to send HTTP requests through.
 */
using System.Net.Http;

namespace RalraVan.Gestion.Core.ApiClients
{
    public interface IAppHttpClient
    {
        HttpClient HttpClient { get; }
    }
}
