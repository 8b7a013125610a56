/*
 * Lets the user book a slot on a calendar that is not tied to a boat. Prepare supplies the
 * calendar type, and Prepare and every later change of Fecha fetch that day's calendar info from
 * the turnos service and fill the list of start times. Picking HorarioDesde builds the list of end
 * times locally, from the step and maximum length in the fetched info. CrearTurno then sends the
 * chosen start, end and calendar type. The last fetched InfoCalendario is the state these steps
 * share, so end times can only be offered after a fetch has succeeded.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using RalraVan.Gestion.Core.Resources;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Timers;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    public class NuevoTurnoGenericoViewModel : TurnosBaseViewModel<TipoCalendarioEnum>
    {
        DateTime _fecha;
        DateTime? _horarioDesde;
        DateTime? _horarioHasta;

        /// <summary>
        /// Set only in Prepare. Until then it holds the enum's default, which the guard in
        /// ActualizarHorariosDisponibles checks before any fetch.
        /// </summary>
        private TipoCalendarioEnum _tipoCalendario;
        /// <summary>
        /// Result of the last successful fetch for the current Fecha and type. Besides the start
        /// times, its Lapso and TiempoMaximo drive the end-time list.
        /// </summary>
        private InfoCalendario _infoCalendario;
        private ObservableCollection<DateTime> _horariosDesdeDisponibles;
        private ObservableCollection<DateTime> _horariosHastaDisponibles;


        private IAppSettings _appSettings;


        public override string Title => "Nuevo Turno";

        public DateTime Fecha
        {
            get { return _fecha; }
            set
            {
                // Setting the same date again returns here, so it does not clear the selection or
                // fetch again.
                if (DateTime.Equals(_fecha, value)) return;
                SetProperty(ref _fecha, value);
                // The refresh runs after the field is stored because it reads Fecha. It is async
                // void, so the setter returns before the fetch finishes.
                ActualizarHorariosDisponibles();
            }
        }

        public DateTime? HorarioDesde
        {
            get { return _horarioDesde; }
            set
            {
                if (Equals(HorarioDesde, value)) return;
                SetProperty(ref _horarioDesde, value);
                // Rebuilding the end list also sets HorarioHasta to null, so an end chosen for an
                // earlier start is never kept with a new one.
                ActualizarHorariosHastaDisponibles();
            }
        }

        public DateTime? HorarioHasta
        {
            get { return _horarioHasta; }
            set
            {
                if (Equals(HorarioHasta, value)) return;
                _horarioHasta = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Together with MaxFecha this bounds the pickable dates to today through 30 days ahead,
        /// recomputed from the clock on each read.
        /// </summary>
        public DateTime MinFecha
        {
            get { return DateTime.Today; }
        }
        public DateTime MaxFecha
        {
            get { return DateTime.Today.AddDays(30); }
        }



        private InfoCalendario InfoCalendario
        {
            get { return _infoCalendario; }
            set
            {
                if (Equals(_infoCalendario, value)) return;
                _infoCalendario = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<DateTime> HorariosDesdeDisponibles
        {
            get { return _horariosDesdeDisponibles; }
            set
            {
                if (Equals(HorariosDesdeDisponibles, value)) return;
                _horariosDesdeDisponibles = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<DateTime> HorariosHastaDisponibles
        {
            get { return _horariosHastaDisponibles; }
            set
            {
                if (Equals(HorariosHastaDisponibles, value)) return;
                _horariosHastaDisponibles = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each read of this property builds a new command wrapping CrearTurno.
        /// </summary>
        public OneTapButtonCommand CrearTurnoCommand
        {
            get
            {
                return new OneTapButtonCommand(CrearTurno);
            }
        }




        public NuevoTurnoGenericoViewModel(IMvxNavigationService navigationService, IUserDialogs userDialogs, IAppSettings appSettings, ITurnosService turnosService) : base(navigationService, userDialogs, turnosService)
        {
            _appSettings = appSettings;
            // The collections are created once here and afterwards only cleared and refilled, so
            // bound views keep the same instances.
            HorariosDesdeDisponibles = new ObservableCollection<DateTime>();
            HorariosHastaDisponibles = new ObservableCollection<DateTime>();

            // This runs before Prepare, so _tipoCalendario still holds its default here. The
            // refresh this triggers does nothing unless that default is a defined enum value.
            Fecha = DateTime.Today;
        }

        /// <summary>
        /// Stores the calendar type received through navigation and fetches the info for the Fecha
        /// already set, which is today unless changed.
        /// </summary>
        public override void Prepare(TipoCalendarioEnum parameter)
        {
            if (!Enum.IsDefined(typeof(TipoCalendarioEnum), parameter))
            {
                navigationService.Close(this);
            }
            _tipoCalendario = parameter;
            ActualizarHorariosDisponibles();
        }

        /// <summary>
        /// Shows the loading dialog for a fixed one-second delay, then hides it. A
        /// NoInternetException alerts and closes the screen; the other exceptions alert and leave
        /// it open.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(Strings.PleaseWait);

            try
            {
                await Task.Delay(1000);
                userDialogs.HideLoading();
            }
            catch (BusinessException bx)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(bx.Message);

            }
            catch (NoInternetException nex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
                await navigationService.Close(this);
                return;

            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync("Error desconocido");
            }
        }




        private async void ActualizarHorariosDisponibles()
        {
            // With no defined calendar type yet, nothing is cleared or fetched.
            if (!Enum.IsDefined(typeof(TipoCalendarioEnum), _tipoCalendario)) return;
            // Clearing before the fetch keeps options for the previous date from showing while the
            // new ones load. Setting HorarioDesde to null also rebuilds the end list when a start
            // had been chosen.
            HorariosDesdeDisponibles.Clear();
            HorariosHastaDisponibles.Clear();
            HorarioDesde = null;

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                // The first argument is null because generic calendars are not tied to a boat.
                InfoCalendario = await turnosService.ObtenerInfoCalendario(null, Fecha, _tipoCalendario);
                HorariosDesdeDisponibles.AddRange(InfoCalendario.HorariosDisponibles);

                userDialogs.HideLoading();
            }
            catch (NoInternetException nex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
                return;
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Walks forward from the start time in steps of InfoCalendario.Lapso and adds each step as
        /// a possible end, until the step reaches the start plus TiempoMaximo.
        /// </summary>
        void ActualizarHorariosHastaDisponibles()
        {
            HorariosHastaDisponibles.Clear();
            HorarioHasta = null;
            // Without a start or fetched calendar info, the end list stays empty.
            if (!HorarioDesde.HasValue)
            {
                return;
            }
            if (InfoCalendario == null)
            {
                return;
            }
            var horario = HorarioDesde.Value.TimeOfDay;
            var horarioFinal = HorarioDesde.Value.TimeOfDay.Add(InfoCalendario.TiempoMaximo);
            // Example: start 10:00, TiempoMaximo 2h, Lapso 30min gives 10:30, 11:00, 11:30 and
            // 12:00. The end is checked before each step, so if TiempoMaximo is not a multiple of
            // Lapso the last entry passes it: with 1h and 40min the list is 10:40 and 11:20.
            while (horario < horarioFinal)
            {
                horario = horario.Add(InfoCalendario.Lapso);
                // Adds the time span to the start's date. A span beyond 24h rolls into the next
                // day, so 23:30 plus one hour gives 00:30 of the following date.
                var fechaHoraCalculada = HorarioDesde.Value.Date.Add(horario);
                HorariosHastaDisponibles.Add(fechaHoraCalculada);

            }
        }

        async Task CrearTurno()
        {

            // Checks run in order. The first missing value shows its alert and returns, and no
            // request is sent.
            if (!HorarioDesde.HasValue)
            {
                await userDialogs.AlertAsync("Horario desde no valido, seleccione otro");
                return;
            }
            if (!HorarioHasta.HasValue)
            {
                await userDialogs.AlertAsync("Horario hasta no valido, seleccione otro");
                return;
            }

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                var respuesta = await turnosService.CrearTurnoGenerico(new CrearTurnoGenericoRequest
                {
                    FechaHoraDesde = HorarioDesde.Value,
                    FechaHoraHasta = HorarioHasta.Value,
                    TipoCalendario = _tipoCalendario
                });
                // A null response counts as a failure. The thrown Exception is caught by the
                // general catch below, which hides the loading dialog and shows this message.
                if (respuesta == null)
                {
                    throw new Exception("Hubo un error al intentar reservar el horario, pruebe nuevamente");
                }
                userDialogs.HideLoading();
                await userDialogs.AlertAsync("Turno Confirmado");
                // Only after the confirmation alert is dismissed does the app return to
                // MainViewModel.
                await navigationService.Navigate<MainViewModel>();



            }
            catch (NoInternetException nex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
                return;
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(ex.Message);
            }
        }



    }
}
