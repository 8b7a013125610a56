/*
 * Turns a failed Refit call into either nothing or a specific exception. For 4xx responses the
 * body is parsed as a Response and passed to the error-codes manager, and a false answer from it
 * ends the call without throwing. Otherwise the status picks the exception: joined messages for
 * 400, the unauthorized payload for 401, a translated text for 403, joined validation lines for
 * 412, a fixed message for 500, and the original ApiException for any other status.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Refit;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Providers;

namespace RalraVan.Gestion.Core.ApiClients
{
    public class ApiExceptionManager : IApiExceptionManager
    {
        private readonly IErrorCodesManager errorCodesManager;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        public ApiExceptionManager(IErrorCodesManager errorCodesManager,
                                   ITranslatorHelper translatorHelper,
                                   IUserDialogs userDialogs)
        {
            this.errorCodesManager = errorCodesManager;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        public async Task HandleHttpStatusCodeAsync(ApiException ex)
        {
            // Only 4xx bodies are parsed as the error shape; other statuses may carry anything,
            // such as an HTML error page.
            Response badResponse = null;
            bool showDefaultErrorMessage = true;

            if ((int) ex.StatusCode >= 400 && (int) ex.StatusCode < 500)
            {
                badResponse = await ex.GetContentAsAsync<Response>();
                showDefaultErrorMessage = await errorCodesManager.HandleErrorCodesAsync(badResponse).ConfigureAwait(false);
            }

            if (showDefaultErrorMessage == false)
                return;

            switch (ex.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    // A null response or message list gives an empty text, and the messages "A"
                    // and "B" become "A\nB".
                    throw new BusinessException(string.Join("\n", badResponse?.ErrorMessages ?? new List<string>()));
                case HttpStatusCode.Unauthorized:
                    // The same body is parsed again, now as UnauthorizedResponse, so its message
                    // and code travel on the exception.
                    var unauthorizedErrorResponse = await ex.GetContentAsAsync<UnauthorizedResponse>();
                    throw new CustomIgnoreSandboxException(new UnauthorizedErrorResponse() { Error = unauthorizedErrorResponse });
                case HttpStatusCode.Forbidden:
                    throw new BusinessException(translatorHelper.GetString("YouAreNotAllowedToDoThisOperation"));
                case HttpStatusCode.PreconditionFailed:
                    var validation = await ex.GetContentAsAsync<RalraVan.Gestion.Core.Exceptions.ValidationException>();
                    throw new BusinessException(string.Join("\n", validation.Validaciones));

                case HttpStatusCode.InternalServerError:
                    throw new System.Exception($"Internal server error");

                default:
                    throw ex;
            }
        }

        /// <summary>
        /// Returns default(T) only when the error-codes manager suppressed the generic handling;
        /// otherwise the awaited call throws first.
        /// </summary>
        public async Task<T> HandleHttpStatusCodeAsync<T>(ApiException ex)
        {
            await HandleHttpStatusCodeAsync(ex).ConfigureAwait(false);

            return default(T);
        }
    }
}
