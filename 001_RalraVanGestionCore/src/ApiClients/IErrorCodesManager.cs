/*
 * Handles error codes in a Response, returning a bool asynchronously.
 */
using RalraVan.Gestion.Core.Models;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.ApiClients
{
    public interface IErrorCodesManager
    {
        Task<bool> HandleErrorCodesAsync (Response response);
    }
}
