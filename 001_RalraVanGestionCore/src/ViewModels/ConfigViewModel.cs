/*
 * Backs a settings screen: Prepare copies the completed-tickets day count and the device id from
 * IAppSettings, and the version string from AppInfo, into bindable properties. The two commands
 * then act on those properties. SaveChanges writes back only AmountOfCompletedTicketsDays, so
 * DeviceId and AppVersion are shown and copied but never stored from here. Prepare has to run
 * before either command is used, because until then DeviceId is null and the day count is 0.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Refit;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Settings;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class ConfigViewModel : BaseViewModel
    {
        private readonly IAppSettings appSettings;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        private string deviceId;
        private string appVersion;
        private int amountOfCompletedTicketsDays;
        private SandboxedCommand saveChangesCommand;
        private SandboxedCommand copyToClipboardCommand;

        public ConfigViewModel(IAppSettings appSettings, ITranslatorHelper translatorHelper, IUserDialogs userDialogs)
        {
            this.appSettings = appSettings;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            // Each lambda only forwards to a private async method below, so the behaviour of both
            // commands lives in SaveChanges and CopyToClipboard.
            SaveChangesCommand = new SandboxedCommand(() => SaveChanges());
            CopyToClipboardCommand = new SandboxedCommand(() => CopyToClipboard());
        }

        public override void Prepare()
        {
            base.Prepare();

            AmountOfCompletedTicketsDays = appSettings.AmountOfCompletedTicketsDays;
            AppVersion = AppInfo.VersionString;
            DeviceId = appSettings.CurrentDeviceId;
        }

        public string DeviceId
        {
            get => deviceId;
            set
            {
                // The ordinal comparison is case-sensitive, so changing "abc" to "ABC" still
                // raises PropertyChanged, while an identical string returns early and raises
                // nothing.
                if (string.Equals(deviceId, value, StringComparison.Ordinal))
                    return;

                deviceId = value;
                RaisePropertyChanged();
            }
        }

        public string AppVersion
        {
            get => appVersion;
            set
            {
                if (string.Equals(appVersion, value, StringComparison.Ordinal))
                    return;

                appVersion = value;
                RaisePropertyChanged();
            }
        }

        public int AmountOfCompletedTicketsDays
        {
            get => amountOfCompletedTicketsDays;
            set
            {
                // Assigning the count it already holds, for example 7 over 7, raises no
                // notification.
                if (amountOfCompletedTicketsDays == value)
                    return;

                amountOfCompletedTicketsDays = value;
                RaisePropertyChanged();
            }
        }

        public SandboxedCommand SaveChangesCommand
        {
            get => saveChangesCommand;
            private set
            {
                if (Equals(saveChangesCommand, value))
                    return;

                saveChangesCommand = value;
                RaisePropertyChanged();
            }
        }

        public SandboxedCommand CopyToClipboardCommand
        {
            get => copyToClipboardCommand;
            private set
            {
                if (Equals(copyToClipboardCommand, value))
                    return;

                copyToClipboardCommand = value;
                RaisePropertyChanged();
            }
        }

        private async Task SaveChanges()
        {
            // The loading indicator wraps a single synchronous settings write, and it is hidden
            // before the alert is awaited.
            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            // Whatever the bound property holds when the command runs is stored as it is, with no
            // range check here.
            appSettings.AmountOfCompletedTicketsDays = AmountOfCompletedTicketsDays;

            userDialogs.HideLoading();

            await userDialogs.AlertAsync(
                translatorHelper.GetString("ConfigSavedCorrectly"),
                translatorHelper.GetString("ApplicationName"),
                null);
        }

        private async Task CopyToClipboard()
        {
            // Copies the DeviceId that Prepare read from appSettings.CurrentDeviceId, and the
            // two-second toast appears only after the clipboard write has completed.
            await Clipboard.SetTextAsync(DeviceId);

            userDialogs.Toast(translatorHelper.GetString("DeviceIdCopiedToTheClipboard"), TimeSpan.FromSeconds(2));
        }
    }
}
