/*
 * Declares account HTTP endpoints for Refit, which generates a client that sends each request
 * relative to its base address and deserializes the replies.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;

namespace RalraVan.Gestion.Core.ApiClients
{
    /// <summary>
    /// https://github.com/reactiveui/refit
    /// </summary>
    public interface IAccountApi
    {
        [Get("/cuentacorriente")]
        Task<List<CurrentAccount>> GetCurrentAccountsAsync ();

        /// <summary>
        /// Each braced segment takes the value of the parameter with the same name.
        /// </summary>
        [Get("/archivodescarga/{branchOfficeId}/{voucherTypeId}/{letter}/{transmitterCenter}/{voucherNumber}")]
        Task<VoucherPdfResponse> GetVoucherPdfAsync(string branchOfficeId, string voucherTypeId, string letter, int transmitterCenter, long voucherNumber);

        [Post("/pedido")]
        Task PostOrderAsync([Body] List<Order> orders);
    }
}
