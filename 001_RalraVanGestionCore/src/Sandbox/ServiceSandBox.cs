/*
 * Runs a caller's async work and turns its failures into user feedback. Business errors become an
 * alert, lost connectivity becomes at most one alert at a time, and other errors show a toast, are
 * reported to App Center Crashes and then rethrown. Cancellation and IgnoreSandboxException pass
 * through untouched. When isRunningInForeground is false, no dialog or toast is shown, though the
 * loader is still hidden on the generic path.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using Microsoft.AppCenter.Crashes;


namespace RalraVan.Gestion.Core.Sandbox
{
    public class ServiceSandBox : IServiceSandbox
    {
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// Set while the no-internet alert is awaited and cleared once it is dismissed, so failures
        /// that overlap during that time show no second alert.
        /// </summary>
        private bool noInternetExceptionAlertAlreadyOpen;

        public ServiceSandBox (
            ITranslatorHelper translatorHelper,
            IUserDialogs userDialogs
        )
        {
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        public async Task Run (Func<Task> task,bool isRunningInForeground = true)
        {
            try {
                // Yields first so the caller regains control before the task body starts.
                await Task.Yield();
                await task.Invoke ();
            } catch (BusinessException ex) {
                // In background runs a BusinessException is swallowed with no feedback at all.
                if (isRunningInForeground)
                    this.userDialogs.Alert (ex.Message, this.translatorHelper.GetString("ApplicationName"), this.translatorHelper.GetString("Ok"));
            } catch (NoInternetException) {
                if(isRunningInForeground)
                {
                    userDialogs.HideLoading();

                    if (!noInternetExceptionAlertAlreadyOpen)
                    {
                        noInternetExceptionAlertAlreadyOpen = true;
                        await userDialogs.AlertAsync(this.translatorHelper.GetString("NoConnectionPleaseTryAgainLater"), this.translatorHelper.GetString("ApplicationName"), this.translatorHelper.GetString("Ok"));
                        noInternetExceptionAlertAlreadyOpen = false;
                    }
                }
            } catch(Exception ex) when (!(ex is NoInternetException) && !(ex is OperationCanceledException) && !(ex is IgnoreSandboxException))
            {
                // NoInternetException is caught above; OperationCanceledException and
                // IgnoreSandboxException match no clause and escape Run unchanged.
                this.HandleUnHandledCrashException (ex, isRunningInForeground);
            }
        }

        private void HandleUnHandledCrashException (Exception ex, bool isRunningInForeground)
        {
            // Hides any loader even in background runs, unlike the toast, which needs the
            // foreground flag.
            userDialogs.HideLoading ();
            if (isRunningInForeground)
            {
                var config = new ToastConfig (translatorHelper.GetString ("OopsSomethingWentWrongPleaseTryAgainOrContactUsIfTheErrorPersists"))
                            .SetDuration (TimeSpan.FromSeconds (3))
                            .SetAction (new ToastAction ()
                            {
                                Text = translatorHelper.GetString ("Detail"),
                                Action = () => ShowErrorMessage (ex)
                            });
                userDialogs.Toast (config);
            }
            Crashes.TrackError (ex);
            // Rethrowing after reporting makes the awaited Run fault, so callers such as
            // SandboxedNotifyTask still see the failure.
            throw ex;
        }

        /// <summary>
        /// Invoked only from the toast's Detail action, showing the recursive message text of the
        /// caught exception.
        /// </summary>
        private void ShowErrorMessage (Exception ex)
        {
            this.userDialogs.Alert (
                ex.MessageRecurse (),
                title: translatorHelper.GetString ("ErrorMessageTitle")
            );
        }
    }
}
