/*
 * Forwards each account call to an account provider built by the injected factory. Every call
 * creates a new provider with the argument false and returns that provider's task as is, so
 * results and exceptions come straight from the provider. The service keeps no state between
 * calls.
 */
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Providers;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace RalraVan.Gestion.Core.Services
{
    public class AccountService : IAccountService
    {
        readonly IProviderFactory providerFactory;
        public AccountService(IProviderFactory providerFactory)
        {
            this.providerFactory = providerFactory;
        }

        public Task<List<CurrentAccount>> GetCurrentAccountsAsync()
        {
            var provider = providerFactory.Create<IAccountProvider>(false);
            return provider.GetCurrentAccountsAsync();
        }

        public Task<VoucherPdfResponse> GetVoucherPdfAsync(CurrentAccount currentAccount)
        {
            var provider = providerFactory.Create<IAccountProvider>(false);
            return provider.GetVoucherPdfAsync(currentAccount);
        }

        public Task PostOrderAsync(List<Order> orders)
        {
            var provider = providerFactory.Create<IAccountProvider>(false);
            return provider.PostOrderAsync(orders);
        }
    }
}
