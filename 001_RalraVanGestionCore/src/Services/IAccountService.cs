/*
 * Account calls with the same shape as the account provider: listing accounts, fetching a voucher
 * PDF, and posting orders.
 */
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Services
{
    public interface IAccountService
    {
        Task<List<CurrentAccount>> GetCurrentAccountsAsync();
        Task<VoucherPdfResponse> GetVoucherPdfAsync(CurrentAccount currentAccount);
        Task PostOrderAsync(List<Order> orders);
    }
}
