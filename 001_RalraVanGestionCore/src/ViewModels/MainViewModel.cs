/*
 * Backs the screen that Login navigates to; its single command opens MenuViewModel and
 * HomeViewModel together and waits until both navigations have finished.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
	{
		#region Fields

		private readonly IMvxNavigationService navigationService;
		private UnsafeSandboxedCommand _initializeViewModelsCommand;

		#endregion

		#region Constructors

		public MainViewModel(
			IMvxNavigationService navigationService)
		{
			this.navigationService = navigationService;
		}

		#endregion

		#region Properties

		public UnsafeSandboxedCommand InitializeViewModelsCommand
		{
			get => _initializeViewModelsCommand;
			private set
			{
				if (Equals(_initializeViewModelsCommand, value))
					return;
				_initializeViewModelsCommand = value;
				RaisePropertyChanged(() => InitializeViewModelsCommand);
			}
		}

		#endregion

		#region Methods

		protected override void InitializeCommands()
		{
			base.InitializeCommands();
			InitializeViewModelsCommand = new UnsafeSandboxedCommand(() => InitializeViewModels());
		}

		private async Task InitializeViewModels()
		{
			// Both navigations start before either is awaited, so they run at the same time;
			// Task.WhenAll finishes when both finish and faults if either one faults.
			await Task.WhenAll(new List<Task>
			{
                navigationService.Navigate<MenuViewModel>(),
				navigationService.Navigate<HomeViewModel>()
			});
		}

		#endregion
	}
}
