/*
 * Reacts to a Refit ApiException by its HTTP status; the generic overload also yields a T result.
 */
using Refit;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface IApiExceptionManager
    {
        Task HandleHttpStatusCodeAsync(ApiException ex);
        Task<T> HandleHttpStatusCodeAsync<T>(ApiException ex);
    }
}
