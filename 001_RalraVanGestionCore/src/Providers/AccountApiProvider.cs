/*
 * Fetches account data from the remote account API and passes it on: current accounts are saved
 * through the local account provider before being returned, voucher PDFs are requested for one
 * account, and orders are posted. Every call goes through the base class's ExecuteRequest, with a
 * service obtained from GetRestServiceFor<IAccountApi>.
 */
using MvvmCross.Base;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Providers
{
    public class AccountApiProvider : RalraVanGestionBaseApiProvider, IAccountApiProvider
    {
        private readonly IAccountLocalProvider accountLocalProvider;
        private readonly IMvxJsonConverter mvxJsonConverter;

        public AccountApiProvider(
            AppHttpClient httpClientSingleton,
            IApiExceptionManager apiExceptionManager,
            IAccountLocalProvider accountLocalProvider,
            IMvxJsonConverter mvxJsonConverter
         ) : base(httpClientSingleton, apiExceptionManager)
        {
            this.accountLocalProvider = accountLocalProvider;
            this.mvxJsonConverter = mvxJsonConverter;
        }

        public async Task<List<CurrentAccount>> GetCurrentAccountsAsync()
        {
            var currentAccounts = await ExecuteRequest(() => GetRestServiceFor<IAccountApi>().GetCurrentAccountsAsync()).ConfigureAwait(false);

            // The caller gets whatever PersistCurrentAccountsAsync returns, not the raw API list,
            // so a change in what the local provider returns also changes this method's result.
            return await accountLocalProvider.PersistCurrentAccountsAsync(currentAccounts).ConfigureAwait(false);
        }

        public async Task<VoucherPdfResponse> GetVoucherPdfAsync(CurrentAccount currentAccount)
        {
            // The five identifying fields are read into locals before the request, so the lambda
            // handed to ExecuteRequest uses the values as they were at call time; BranchOfficeId
            // is turned into text with ToString.
            string branchOfficeId = currentAccount.BranchOfficeId.ToString();
            string voucherTypeId = currentAccount.VoucherTypeId;
            string letter = currentAccount.Letter;
            int transmitterCenter = currentAccount.TransmitterCenter;
            long voucherNumber = currentAccount.VoucherNumber;

            return await ExecuteRequest(() => GetRestServiceFor<IAccountApi>().GetVoucherPdfAsync(branchOfficeId, voucherTypeId, letter, transmitterCenter, voucherNumber)).ConfigureAwait(false);
        }

        public async Task PostOrderAsync(List<Order> orders)
        {
            // Sends the whole list in one request, and no result from the API is read.
            await ExecuteRequest(() => GetRestServiceFor<IAccountApi>().PostOrderAsync(orders)).ConfigureAwait(false);
        }
    }
}
