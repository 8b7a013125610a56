/*
 * Drives the sign-in screen. Prepare stores a device identifier if none is saved yet. Load fills
 * the company list from the authentication service and preselects a default company. LoginCommand
 * runs Login, which checks the inputs, authenticates, synchronises, saves the keep-logged-in
 * choice and navigates to MainViewModel, with a loading dialog open for the whole sequence.
 * HandleException is handed to LoginCommand as its third argument; it hides that dialog and shows
 * an alert only for CustomIgnoreSandboxException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Settings;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
	{
		#region Fields

		private readonly IMvxNavigationService navigationService;
		private readonly IAppSettings appSettings;
		private readonly IAuthenticationService authenticationService;
		private readonly ISyncHelper syncHelper;
        private readonly IDeviceInfoHandler deviceInfoHandler;
		private readonly ITranslatorHelper translatorHelper;
		private readonly IUserDialogs userDialogs;
		private ObservableCollection<EnabledCompany> _enabledCompanies = new ObservableCollection<EnabledCompany>();
		private EnabledCompany _enabledCompanySelected;
		private string _username;
		private string _password;
		private string _appVersion;
		/// <summary>
		/// Starts as true, so Login writes true to appSettings.KeepLoggedIn unless the user toggles
		/// it off first.
		/// </summary>
		private bool _keepLoggedIn = true;
		/// <summary>
		/// Set to true only at the end of Load, after the list has been filled; if fetching the
		/// companies throws, it stays false.
		/// </summary>
		private bool _companiesListAvailable;
		private SandboxedCommand _loginCommand;
		private UnsafeSandboxedCommand _openHiddenOptionsCommand;
		private MvxCommand _setKeepLoggedInCommand;

		#endregion

		#region Constructors

		public LoginViewModel(
			IMvxNavigationService navigationService,
			IAppSettings appSettings,
			IAuthenticationService authenticationService,
            IDeviceInfoHandler deviceInfoHandler,
			ISyncHelper syncHelper,
			ITranslatorHelper translatorHelper,
			IUserDialogs userDialogs)
		{
			this.navigationService = navigationService;
			this.appSettings = appSettings;
			this.authenticationService = authenticationService;
			this.syncHelper = syncHelper;
            this.deviceInfoHandler = deviceInfoHandler;
			this.translatorHelper = translatorHelper;
			this.userDialogs = userDialogs;
		}

		#endregion

		#region Properties

		public ObservableCollection<EnabledCompany> EnabledCompanies
		{
			get => _enabledCompanies;
			private set
			{
				// Like the other setters here, this returns early on an equal value, so no
				// PropertyChanged is raised for an assignment that changes nothing.
				if (Equals(EnabledCompanies, value))
				{
					return;
				}

				_enabledCompanies = value;
				RaisePropertyChanged(() => EnabledCompanies);
			}
		}

		public EnabledCompany EnabledCompanySelected
		{
			get => _enabledCompanySelected;
			set
			{
				if (Equals(_enabledCompanySelected, value))
				{
					return;
				}
				_enabledCompanySelected = value;
				RaisePropertyChanged(() => EnabledCompanySelected);
			}
		}

		public string Username
		{
			get => _username;
			set
			{
				if (string.Equals(_username, value, StringComparison.Ordinal))
				{
					return;
				}

				_username = value;
				RaisePropertyChanged(() => Username);
			}
		}

		public string Password
		{
			get => _password;
			set
			{
				if (string.Equals(_password, value, StringComparison.Ordinal))
				{
					return;
				}

				_password = value;
				RaisePropertyChanged(() => Password);
			}
		}

		public string AppVersion
		{
			get => _appVersion;
			set
			{
				if (string.Equals(_appVersion, value, StringComparison.Ordinal))
				{
					return;
				}

				_appVersion = value;
				RaisePropertyChanged(() => AppVersion);
			}
		}

		public bool KeepLoggedIn
		{
			get => _keepLoggedIn;
			set
			{
				if(_keepLoggedIn == value)
				{
					return;
				}

				_keepLoggedIn = value;
				RaisePropertyChanged(() => KeepLoggedIn);
			}
		}

		public bool CompaniesListAvailable
		{
			get => _companiesListAvailable;
			set
			{
				if (_companiesListAvailable == value)
				{
					return;
				}

				_companiesListAvailable = value;
				RaisePropertyChanged(() => CompaniesListAvailable);
			}
		}

		public SandboxedCommand LoginCommand
		{
			get => _loginCommand;
			private set
			{
				if (Equals(_loginCommand, value))
					return;
				_loginCommand = value;
				RaisePropertyChanged(() => LoginCommand);
			}
		}

		public UnsafeSandboxedCommand OpenHiddenOptionsCommand
		{
			get => _openHiddenOptionsCommand;
			private set
			{
				if (Equals(_openHiddenOptionsCommand, value))
					return;
				_openHiddenOptionsCommand = value;
				RaisePropertyChanged(() => OpenHiddenOptionsCommand);
			}
		}

		public MvxCommand SetKeepLoggedInCommand
		{
			get => _setKeepLoggedInCommand;
			private set
			{
				if (Equals(_setKeepLoggedInCommand, value))
					return;
				_setKeepLoggedInCommand = value;
				RaisePropertyChanged(() => SetKeepLoggedInCommand);
			}
		}

		#endregion

		#region Methods

		public override void ViewAppearing()
		{
			base.ViewAppearing();
		}

		protected override void InitializeCommands()
		{
			base.InitializeCommands();
			// The can-execute lambda reads LoginCommand through the property; it works because it
			// is only evaluated after this assignment has completed.
			LoginCommand = new SandboxedCommand(() => Login(), () => LoginCommand.NotifyTask.CanExecuteTaskCompletion(), HandleException);
			OpenHiddenOptionsCommand = new UnsafeSandboxedCommand(() => navigationService.Navigate<HiddenSettingsViewModel>());
			// Toggles rather than sets, so each invocation flips KeepLoggedIn and the setter
			// raises PropertyChanged.
			SetKeepLoggedInCommand = new MvxCommand(() => KeepLoggedIn = !KeepLoggedIn);
		}

		public override void Prepare()
		{
			base.Prepare();

			// Read from the installed app's version string through Xamarin.Essentials.
			AppVersion = Xamarin.Essentials.AppInfo.VersionString;

			userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));
			// The device id is written only when none is stored, so an identifier saved earlier is
			// kept rather than replaced on later visits.
			if (string.IsNullOrEmpty(appSettings.CurrentDeviceId))
			{
				appSettings.CurrentDeviceId = deviceInfoHandler.DeviceId;
			}
			userDialogs.HideLoading();
		}

		protected override async Task Load()
		{
			await base.Load();

			List<EnabledCompany> enabledCompanies = await authenticationService.GetEnabledCompaniesAsync();
			// The fetched companies are appended to the existing collection instead of replacing
			// it, so the bound instance stays the same; running Load a second time would add the
			// list again.
			EnabledCompanies.AddRange(enabledCompanies);
			// Preselects the company whose name equals a fixed literal; if none matches,
			// FirstOrDefault gives null and Login refuses to continue until the user picks a
			// company.
			EnabledCompanySelected = EnabledCompanies.FirstOrDefault(ec => ec.CompanyName == "Gardabex Software");

			CompaniesListAvailable = true;
		}

		private async Task Login()
		{
			// Empty strings count as missing, just as null does; this path returns before the
			// loading dialog is shown, so nothing needs hiding here.
			if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password) || EnabledCompanySelected == null)
			{
				userDialogs.Alert(
					translatorHelper.GetString("YouMustCompleteAllFields"),
					translatorHelper.GetString("ApplicationName"),
					translatorHelper.GetString("Ok")
				);
				return;
			}

			userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

			// The numeric code is sent as text, for example 42 becomes "42".
			int companyCode = EnabledCompanySelected.CompanyCode;
			
			AuthenticationRequest request = new AuthenticationRequest
			{
				CompanyCode = companyCode.ToString(),
				Username = Username,
				Password = Password,
			};

			// Sync starts only after authentication has finished. If either call throws, the lines
			// below never run: KeepLoggedIn is not saved and the loading dialog stays open unless
			// HandleException hides it.
			await authenticationService.LoginUserAsync(request);

			await syncHelper.Sync();

			userDialogs.HideLoading();

			// ModifyKeepLoggedStatus.
			appSettings.KeepLoggedIn = KeepLoggedIn;

			await navigationService.Navigate<MainViewModel>();
		}

		private void HandleException(Exception exception)
		{
			// The loading dialog is hidden first because Login opens it before its awaited calls;
			// every exception gets this step, but only CustomIgnoreSandboxException also produces
			// an alert.
			userDialogs.HideLoading();

            if (exception is CustomIgnoreSandboxException customIgnoreSandboxException)
			{
				// The message puts the error text on one line and the translated ErrorCode label
				// with the code on the next; for example, ErrorMessage "Bad credentials" with
				// ErrorCode 7 gives "Bad credentials" followed by "<label>: 7".
				AlertConfig alertConfig = new AlertConfig()
					.SetTitle(translatorHelper.GetString("Error"))
					.SetMessage(string.Format("{0}\n{1}: {2}", customIgnoreSandboxException.ErrorMessage, translatorHelper.GetString("ErrorCode"), customIgnoreSandboxException.ErrorCode))
					.SetOkText(translatorHelper.GetString("Ok"));

				userDialogs.Alert(alertConfig);
			}
		}

		#endregion
	}
}
