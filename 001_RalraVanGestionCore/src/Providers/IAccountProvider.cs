/*
 * Fetches current accounts and a voucher PDF for one account, and submits a list of orders.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public interface IAccountProvider
    {
        Task<List<CurrentAccount>> GetCurrentAccountsAsync();
        Task<VoucherPdfResponse> GetVoucherPdfAsync(CurrentAccount currentAccount);
        Task PostOrderAsync(List<Order> orders);
    }
}
