/*
 * Handles account operations without a server connection. Current accounts are read from and
 * written to the local current-account repository. Posting orders and fetching a voucher PDF need
 * the server, so they fail at once with NoInternetException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;

namespace RalraVan.Gestion.Core.Providers
{
    public class AccountLocalProvider : IAccountLocalProvider
    {
        readonly ICurrentAccountRepository currentAccountRepository;

        public AccountLocalProvider(ICurrentAccountRepository currentAccountRepository)
        {
            this.currentAccountRepository = currentAccountRepository;
        }

        public Task<List<CurrentAccount>> GetCurrentAccountsAsync()
        {
            return GetCurrentAccountsFromDb();
        }

        /// <summary>
        /// Returns whatever list the repository's persist call produces; no filtering or merging
        /// happens here.
        /// </summary>
        public Task<List<CurrentAccount>> PersistCurrentAccountsAsync(IEnumerable<CurrentAccount> currentAccounts)
        {
            return currentAccountRepository.PersistCurrentAccountAsync(currentAccounts);
        }

        /// <summary>
        /// Throws synchronously instead of returning a faulted task, so the exception reaches the
        /// caller at the call itself, before any await.
        /// </summary>
        public Task PostOrderAsync(List<Order> orders)
        {
            throw new NoInternetException();
        }

        /// <summary>
        /// The account argument is never inspected; even a null account yields NoInternetException.
        /// </summary>
        public Task<VoucherPdfResponse> GetVoucherPdfAsync(CurrentAccount currentAccount)
        {
            throw new NoInternetException();
        }

        Task<List<CurrentAccount>> GetCurrentAccountsFromDb() => currentAccountRepository.GetAllCurrentAccounts();
    }
}
