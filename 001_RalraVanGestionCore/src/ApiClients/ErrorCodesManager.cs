using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Models;

namespace RalraVan.Gestion.Core.ApiClients
{
    public class ErrorCodesManager : IErrorCodesManager
    {
        private readonly Dictionary<string, Func<Response, Task<bool>>> errorCodesHandler =
            new Dictionary<string, Func<Response, Task<bool>>>();

        /// <summary>
        /// A null response returns true, so the caller goes on to its default error message. Every code in ErrorCodes needs a registered handler
        /// or this throws. An empty list returns true.
        /// </summary>
        public async Task<bool> HandleErrorCodesAsync(Response response)
        {
			if (response == null)
			{
				return true;
			}

            var result = true;
            foreach (var errorCode in response.ErrorCodes)
            {
                if (!errorCodesHandler.TryGetValue(errorCode, out var handlerFunc))
                {
                    throw new InvalidOperationException("There is no handler registered for bad request error code " +
                        errorCode);
                }

                // After a handler returns false, later handlers are skipped, but their codes are
                // still looked up.
                result = result && await handlerFunc(response).ConfigureAwait(false);
            }
            return result;
        }
    }
}
