/*
 * Shows the second step of booking a turn. It takes a turn already held as a temporary
 * reservation, lets the user set passengers, destination, return date and return time, and then
 * either confirms or cancels the hold. Prepare stores the turn and sets the return date, whose
 * setter rebuilds the list of return times. Initialize then loads destinations and starts a
 * one-second timer, and each tick moves the turn's reservation start forward by a second, which
 * shrinks TiempoRestante. The timer runs until the hold is cancelled, confirmed or expired, and
 * the _cancelTimer and _timerActivo flags let the timer, the back command and confirmation stop or
 * restart that countdown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using RalraVan.Gestion.Core.Resources;
using Xamarin.Forms;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    public class NuevoTurnoDetallesViewModel : TurnosBaseViewModel<Turno>
    {
        private Turno _turno;
        private ObservableCollection<DateTime> _horariosRegresoDisponibles;
        private ObservableCollection<Destino> _destinos;
        private Destino _destino;
        private DateTime _fechaRegreso;
        /// <summary>
        /// Every timer tick reads this, and once it is true the next tick stops the timer.
        /// Cancelling and a successful confirmation set it; Initialize and a failed cancel clear
        /// it.
        /// </summary>
        private bool _cancelTimer;
        /// <summary>
        /// Only a tick that stops because of _cancelTimer sets this back to false. NavigateBack
        /// checks it so a failed cancel does not start a second timer next to one still running.
        /// </summary>
        private bool _timerActivo;

        public string Title => "Nuevo Turno";

        public Turno Turno
        {
            get => _turno;
            set
            {
                if (Equals(_turno, value)) return;
                _turno = value;
                // The commands and both derived properties read the turn, so bindings are told to
                // read them again when a different turn is set.
                RaisePropertyChanged(() => NumeroPasajerosCommand);
                RaisePropertyChanged(() => TiempoRestante);
                RaisePropertyChanged(() => ReservaConfirmada);
                RaisePropertyChanged(() => Turno);
            }
        }

        public ObservableCollection<DateTime> HorariosRegresoDisponibles
        {
            get => _horariosRegresoDisponibles;
            set
            {
                if (Equals(HorariosRegresoDisponibles, value)) return;
                _horariosRegresoDisponibles = value;
                RaisePropertyChanged(() => HorariosRegresoDisponibles);
            }
        }

        public ObservableCollection<Destino> Destinos
        {
            get => _destinos;
            set
            {
                if (Equals(Destinos, value)) return;
                _destinos = value;
                RaisePropertyChanged(() => Destinos);
            }
        }

        /// <summary>
        /// A new command is built on every read; its int argument is the step to add to the
        /// passenger count.
        /// </summary>
        public OneTapButtonCommand<int> NumeroPasajerosCommand =>
            new OneTapButtonCommand<int>(NumeroPasajerosChange);

        public OneTapButtonCommand FinalizarReservaCommand =>
            new OneTapButtonCommand(FinalizarReserva);

        public override OneTapButtonCommand GoBackCommand => new OneTapButtonCommand(NavigateBack);

        private Task NumeroPasajerosChange(int arg)
        {
            // Only steps of +1 or -1 that stay inside 1 to 10 apply: with 10 passengers +1 changes
            // nothing, and with 1 passenger -1 changes nothing. If NumeroPasajeros is null, both
            // comparisons are false and nothing changes.
            if (Turno.NumeroPasajeros < 10 && arg == 1 ||
                Turno.NumeroPasajeros > 1 && arg == -1)
            {
                Turno.NumeroPasajeros += arg;
                // The turn object is still the same one, so this notice is what makes bindings
                // reread its changed passenger count.
                RaisePropertyChanged(() => Turno);
            }

            return Task.CompletedTask;
        }

        private async Task NavigateBack()
        {
            var res = await userDialogs.ConfirmAsync("Desea cancelar su reserva?");
            if (res)
            {
                userDialogs.ShowLoading(Strings.PleaseWait);
                // Set before the awaited call, so ticks that run while the cancellation is pending
                // already stop the timer.
                _cancelTimer = true;
                try
                {
                    await turnosService.CancelarReservaTemporal(Turno.TurnoId);
                }
                catch
                {
                    // The hold is still held, so its countdown goes on; a timer that stopped in the
                    // meantime starts again.
                    _cancelTimer = false;
                    if (!_timerActivo)
                    {
                        _timerActivo = true;
                        Device.StartTimer(TimeSpan.FromSeconds(1), ControlarReservaTemporal);
                    }
                    // Rethrowing skips the close below, so the view stays open while the hold
                    // remains.
                    throw;
                }
                finally
                {
                    userDialogs.HideLoading();
                }
                // Reached only after the service accepted the cancellation.
                await navigationService.Close(this);
            }
        }

        /// <summary>
        /// Time left on the hold is expiration minus reservation start. Each tick adds a second to
        /// the start, so 10:05:00 minus 10:00:00 shows 5:00 and then 4:59. It is zero when either
        /// time is missing.
        /// </summary>
        public TimeSpan TiempoRestante => Turno?.FechaHoraExpiracion != null &&
                                          Turno.FechaHoraInicioReserva != null
            ? Turno.FechaHoraExpiracion.Value - Turno.FechaHoraInicioReserva.Value
            : TimeSpan.FromSeconds(0);

        /// <summary>
        /// True once the turn is a confirmed turn rather than a temporary hold; the first tick that
        /// sees this stops the timer.
        /// </summary>
        public bool ReservaConfirmada => Turno?.TipoTurno == TipoTurnoEnum.Turno;


        public Destino Destino
        {
            get => _destino;
            set
            {
                if (Equals(_destino, value)) return;
                // The free-text destination field depends on the chosen destination, so its
                // visibility is raised as well.
                SetProperty(ref _destino, value);
                RaisePropertyChanged(() => DestinoOtroVisible);
            }
        }

        public DateTime FechaRegreso
        {
            get => _fechaRegreso;
            set
            {
                if (Equals(_fechaRegreso, value)) return;
                SetProperty(ref _fechaRegreso, value);
                // Each new return date rebuilds the return times and clears any chosen return
                // time.
                ActualizarHorariosRegresoDisponibles();
            }
        }

        public bool DestinoOtroVisible => Destino?.RequiereDetalle ?? false;

        public NuevoTurnoDetallesViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ITurnosService turnosService) : base(navigationService,
            userDialogs, turnosService)
        {
            HorariosRegresoDisponibles = new ObservableCollection<DateTime>();
            Destinos = new ObservableCollection<Destino>();
        }

        public override void Prepare(Turno parameter)
        {
            // Close does not end the method, so the return keeps a null parameter from being read below.
            if (parameter == null)
            {
                navigationService.Close(this);
                return;
            }

            Turno = parameter;
            // Only the date part is kept. Setting it starts the first build of the return-time
            // list before Initialize runs.
            FechaRegreso = parameter.FechaHoraDesde.Date;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                var destinos = await turnosService.ObtenerDestinos();
                Destinos.AddRange(destinos);
                // Rebuilt again once the destinations arrive, which again clears any chosen return
                // time.
                ActualizarHorariosRegresoDisponibles();

                userDialogs.HideLoading();

                // The countdown starts only after the data loaded, and the flags are reset so the
                // first tick does not stop at once.
                _cancelTimer = false;
                _timerActivo = true;
                Device.StartTimer(TimeSpan.FromSeconds(1), ControlarReservaTemporal);
            }
            catch (NoInternetException)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
                await navigationService.Close(this);
            }
            catch (Exception ex)
            {
                // Any other failure leaves the view open with no countdown running.
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Runs once a second; returning true keeps the timer and false stops it for good. It stops
        /// on cancel, on a confirmed turn, or when the start passes the expiration, which also
        /// alerts and closes the view.
        /// </summary>
        private bool ControlarReservaTemporal()
        {
            if (_cancelTimer)
            {
                _timerActivo = false;
                return false;
            }

            // Moving the start forward, rather than reading a clock, makes TiempoRestante count
            // down by one second per tick.
            Turno.FechaHoraInicioReserva = Turno.FechaHoraInicioReserva.Value.AddSeconds(1);

            RaisePropertyChanged(() => TiempoRestante);
            RaisePropertyChanged(() => ReservaConfirmada);

            if (Turno.TipoTurno == TipoTurnoEnum.Turno)
                return false;

            // The comparison is strictly greater, so the tick on which start equals expiration
            // still runs and shows zero; the next tick expires the hold.
            if (Turno.FechaHoraInicioReserva > Turno.FechaHoraExpiracion)
            {
                userDialogs.Alert("Reserva expirada");
                navigationService.Close(this);
                return false;
            }

            return true;
        }

        private async Task FinalizarReserva()
        {
            // Checks run in order, and the first one that fails shows its alert and stops. The
            // passenger range 1 to 10 matches what the step command allows, and the return time
            // must be strictly after departure.
            if (Turno.Embarcacion == null)
            {
                await userDialogs.AlertAsync("Embarcacion no valida");
                return;
            }

            if (!Turno.NumeroPasajeros.HasValue || Turno.NumeroPasajeros < 1 || Turno.NumeroPasajeros > 10)
            {
                await userDialogs.AlertAsync("Cantidad de pasajeros no valida");
                return;
            }

            if (!Turno.FechaHoraHasta.HasValue || Turno.FechaHoraHasta <= Turno.FechaHoraDesde)
            {
                await userDialogs.AlertAsync("Hora de regreso no valida");
                return;
            }

            if (Destino == null)
            {
                await userDialogs.AlertAsync("Destino no valido");
                return;
            }

            // The detail text is required only for destinations that ask for it.
            if (Destino.RequiereDetalle && string.IsNullOrEmpty(Turno.DestinoOtro))
            {
                await userDialogs.AlertAsync("Detalle del destino no valido");
                return;
            }

            if (string.IsNullOrEmpty(Turno.Timonel))
            {
                await userDialogs.AlertAsync("Nombre Timonel no valido");
                return;
            }

            // Stored on the turn before the request is built, because DestinoId is read from
            // Turno.Destino.
            Turno.Destino = Destino;

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                // The turn the service returns replaces the local one through the setter, which
                // raises ReservaConfirmada and the other dependent properties.
                Turno = await turnosService.ConfirmarTurno(new ConfirmarTurnoRequest()
                {
                    TurnoId = Turno.TurnoId,
                    DestinoId = Turno.Destino.DestinoId,
                    NumeroPasajeros = Turno.NumeroPasajeros.Value,
                    FechaHoraHasta = Turno.FechaHoraHasta.Value,
                    DestinoOtro = Turno.DestinoOtro,
                    Timonel = Turno.Timonel,
                });

                // Stops the countdown at its next tick. If any step above fails, this is not
                // reached and the hold keeps counting down.
                _cancelTimer = true;
                userDialogs.HideLoading();

                await userDialogs.AlertAsync("Turno Confirmado");
                await navigationService.Navigate<MainViewModel>();
            }
            catch (NoInternetException)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// async void, so callers do not wait for it. Return times on the departure day start two
        /// hours after departure, and on other days they start at 08:00.
        /// </summary>
        private async void ActualizarHorariosRegresoDisponibles()
        {
            // Any chosen return time is cleared because it may not be in the new list.
            Turno.FechaHoraHasta = null;

            userDialogs.ShowLoading(Strings.PleaseWait);

            await Task.Delay(200);
            // Cleared after the wait: Prepare and Initialize both start this, and each fills the list once.
            HorariosRegresoDisponibles.Clear();

            // With a 14:00 departure on the same day the list is 16:00, 16:30 and so on up to
            // 22:30. Another day gives 08:00 through 22:30, which is 30 times. A 21:30 departure
            // starts at 23:30, so the list stays empty.
            DateTime horario = Turno.FechaHoraDesde.AddHours(2);
            if (FechaRegreso.Date != Turno.FechaHoraDesde.Date)
            {
                horario = FechaRegreso.Date.AddHours(8);
            }

            // Steps are 30 minutes apart and must end before 23:00. The DayOfYear check also ends
            // the loop across midnight, as with a 22:00 departure whose first time is 00:00 the
            // next day.
            while (horario.DayOfYear == FechaRegreso.DayOfYear && horario.Hour < 23)
            {
                HorariosRegresoDisponibles.Add(horario);
                horario = horario.AddMinutes(30);
            }
            
            userDialogs.HideLoading();
        }
    }
}
