/*
 * Lists the user's appointments and lets them cancel one or open its QR code. Initialize fetches
 * the list from ITurnosService into the collection created in the constructor; any failure there
 * shows an alert and closes the screen. EliminarTurno calls the service only for a cancellable
 * turno the user has confirmed, and removes it locally after that call returns. SelectedItem opens
 * MisTurnosQRViewModel for the tapped turno.
 */
using Acr.UserDialogs;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Resources;
using RalraVan.Gestion.Core.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    public class MisTurnosViewModel : TurnosBaseViewModel
    {
        #region Properties
        private ObservableCollection<Turno> turnos;
        public ObservableCollection<Turno> Turnos
        {
            get => this.turnos;
            set
            {
                if (Equals(this.Turnos, value))
                {
                    return;
                }

                this.turnos = value;
                RaisePropertyChanged(() => this.Turnos);
            }
        }

        /// <summary>
        /// Expression-bodied, so every read builds a fresh OneTapButtonCommand; the same holds for
        /// SelectedItemCommand.
        /// </summary>
        public OneTapButtonCommand<Turno> EliminarCommand => new OneTapButtonCommand<Turno>(EliminarTurno);

        public OneTapButtonCommand<Turno> SelectedItemCommand => new OneTapButtonCommand<Turno>(SelectedItem);

        public string Title { get { return "Mis Turnos"; } }
        #endregion

        #region Constructors

        public MisTurnosViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ITurnosService turnosService) : base(navigationService, userDialogs, turnosService)
        {
            // Created here so that Initialize can AddRange into an existing instance.
            this.Turnos = new ObservableCollection<Turno>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// BusinessException and NoInternetException must be caught before Exception, or C# rejects
        /// the later clauses at compile time. Every path hides the loading dialog before its alert.
        /// Each failure closes this screen once the awaited alert completes.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(Strings.PleaseWait);

            try
            {
                var turnos = await turnosService.ObtenerMisTurnos();

                Turnos.AddRange(turnos);

                userDialogs.HideLoading();
            }
            catch (BusinessException ex)
            {
                userDialogs.HideLoading();

                // Business errors show the exception's own message text.
                await userDialogs.AlertAsync(ex.Message);
                await navigationService.Close(this);
            }
            catch (NoInternetException)
            {
                userDialogs.HideLoading();

                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
                await navigationService.Close(this);
            }
            catch (Exception)
            {
                userDialogs.HideLoading();

                await userDialogs.AlertAsync("Error desconocido");
                await navigationService.Close(this);
            }
        }

        /// <summary>
        /// A null argument is ignored. A turno whose EsCancelable is false only gets an alert, with
        /// no confirmation and no service call.
        /// </summary>
        private async Task EliminarTurno(Turno arg)
        {
            if (arg == null)
            {
                return;
            }

            if (!arg.EsCancelable)
            {
                await userDialogs.AlertAsync("El turno no puede ser cancelado en este momento.");
                return;
            }

            if (await userDialogs.ConfirmAsync("Seguro que desea eliminar el turno?", Title, "Si", "No"))
            {
                userDialogs.ShowLoading(Strings.PleaseWait);

                try
                {
                    // Remove runs only if CancelarTurno returns without throwing, so a failed
                    // cancellation keeps the turno in the list. Unlike in Initialize, errors here
                    // leave the screen open.
                    await turnosService.CancelarTurno(arg.TurnoId);
                    Turnos.Remove(arg);

                    userDialogs.HideLoading();
                }
                catch (NoInternetException)
                {
                    userDialogs.HideLoading();

                    await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
                }
                catch (Exception e)
                {
                    userDialogs.HideLoading();

                    await userDialogs.AlertAsync(e.Message);
                }
            }
        }

        private async Task SelectedItem(Turno arg)
        {
            if (arg == null)
            {
                return;
            }

            // The Turno is the navigation parameter, which MisTurnosQRViewModel receives in
            // Prepare.
            await navigationService.Navigate<MisTurnosQRViewModel, Turno>(arg);
        }
        #endregion
    }
}
