/*
 * Backs the about screen by showing the app version and offering four string commands. These hand
 * a phone number, address or link to the platform dialer, a WhatsApp chat, the mail composer or
 * the browser. The commands are built in InitializeCommands and published through properties that
 * notify only when the instance changes. Every action except the browser catches
 * FeatureNotSupportedException and shows a translated alert instead.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Helpers;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class AboutUsViewModel: BaseViewModel
    {
        private readonly ITranslatorHelper translator;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// Backing fields stay null until InitializeCommands assigns them.
        /// </summary>
        private SandboxedCommand<string> makePhoneCallCommand;
        private SandboxedCommand<string> openWhatsAppCommand;
        private SandboxedCommand<string> sendEmailCommand;
        private SandboxedCommand<string> openWebPageInBrowserCommand;
        public AboutUsViewModel(ITranslatorHelper translator, IUserDialogs userDialogs)
        {
            this.translator = translator;
            this.userDialogs = userDialogs;
        }

        protected override void InitializeCommands()
        {
            // Base commands are set up first, before this class adds its own.
            base.InitializeCommands();

            MakePhoneCallCommand = new SandboxedCommand<string>(pn => MakePhoneCall(pn));
            SendEmailCommand = new SandboxedCommand<string>(ea => SendEmail(ea));
            OpenWebPageInBrowserCommand = new SandboxedCommand<string>(a => OpenWebPageInBrowser(a));
            OpenWhatsAppCommand = new SandboxedCommand<string>(a => OpenWhatsApp(a));
        }

        /// <summary>
        /// Read from AppInfo on each get; no change notification is raised for it.
        /// </summary>
        public string VersionNumber => AppInfo.VersionString;

        public SandboxedCommand<string> MakePhoneCallCommand
        {
            get => makePhoneCallCommand;
            private set
            {
                // Setting the same instance again returns early, so bindings aren't notified
                // without a change.
                if (Equals(MakePhoneCallCommand, value))
                {
                    return;
                }

                makePhoneCallCommand = value;
                RaisePropertyChanged(() => MakePhoneCallCommand);
            }
        }

        public SandboxedCommand<string> OpenWhatsAppCommand
        {
            get => openWhatsAppCommand;
            private set
            {
                if (Equals(OpenWhatsAppCommand, value))
                {
                    return;
                }

                openWhatsAppCommand = value;
                RaisePropertyChanged(() => OpenWhatsAppCommand);
            }
        }

        public SandboxedCommand<string> SendEmailCommand
        {
            get => sendEmailCommand;
            private set
            {
                if (Equals(SendEmailCommand, value))
                {
                    return;
                }

                sendEmailCommand = value;
                RaisePropertyChanged(() => SendEmailCommand);
            }
        }

        public SandboxedCommand<string> OpenWebPageInBrowserCommand
        {
            get => openWebPageInBrowserCommand;
            private set
            {
                if (Equals(OpenWebPageInBrowserCommand, value))
                {
                    return;
                }

                openWebPageInBrowserCommand = value;
                RaisePropertyChanged(() => OpenWebPageInBrowserCommand);
            }
        }

        /// <summary>
        /// PhoneDialer.Open is synchronous, and the trailing await of a completed task adds no
        /// waiting. Only FeatureNotSupportedException becomes an alert; other exceptions leave the
        /// method.
        /// </summary>
        private async Task MakePhoneCall(string phoneNumber)
        {
            try
            {
                PhoneDialer.Open(phoneNumber);
            }
            catch (FeatureNotSupportedException)
            {
                userDialogs.Alert(translator.GetString("PhoneCallingNotSupported"), translator.GetString("ApplicationName"), translator.GetString("Ok"));
            }
            await Task.CompletedTask;
        }

        private async Task OpenWhatsApp(string phoneNumber)
        {
            try
            {
                Xamarin.Forms.OpenWhatsApp.Chat.Open(phoneNumber, null);
            }
            catch (FeatureNotSupportedException)
            {
                // Reuses the phone-calling message key, so an unsupported WhatsApp launch shows
                // the same alert as the dialer.
                userDialogs.Alert(translator.GetString("PhoneCallingNotSupported"), translator.GetString("ApplicationName"), translator.GetString("Ok"));
            }
            await Task.CompletedTask;
        }

        private async Task SendEmail(string emailAddress)
        {
            try
            {
                // Opens the composer with empty subject and body and the given address as the only
                // recipient.
                await Email.ComposeAsync(string.Empty, string.Empty, emailAddress);
            }
            catch (FeatureNotSupportedException)
            {
                userDialogs.Alert(translator.GetString("EmailNotSupported"), translator.GetString("ApplicationName"), translator.GetString("Ok"));
            }
        }

        private async Task OpenWebPageInBrowser(string url)
        {
            // No catch here: a null, relative or malformed url makes the Uri constructor throw,
            // and that and any browser failure go to the caller.
            await Browser.OpenAsync(new System.Uri(url), BrowserLaunchMode.SystemPreferred);
        }
    }
}
