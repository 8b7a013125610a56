/*
 * Books a maintenance slot for one of the user's boats. Initialize loads the boats and closes the
 * screen if there are none or the load fails. Prepare supplies the calendar type; after that,
 * choosing a boat or changing Fecha fetches that boat's calendar info for the day, which fills
 * both the start times and the service types. Picking HorarioDesde builds the end times locally
 * from the fetched step and maximum length. CrearTurno checks that boat, start, end and service
 * type are all chosen before it sends the request.
 */
using Acr.UserDialogs;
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
    public class NuevoTurnoMantenimientoViewModel : TurnosBaseViewModel<TipoCalendarioEnum>
    {
        DateTime _fecha;
        Embarcacion _embarcacion;
        TipoServicio _tipoServicio;
        DateTime? _horarioDesde;
        DateTime? _horarioHasta;

        /// <summary>
        /// Set only in Prepare. Until then it holds the enum's default, which the guard in
        /// ActualizarHorariosDisponibles checks before doing anything.
        /// </summary>
        TipoCalendarioEnum _tipoCalendario;
        /// <summary>
        /// Result of the last successful fetch for the current boat, date and type. It supplies
        /// start times, service types, and the Lapso and TiempoMaximo used for end times.
        /// </summary>
        private InfoCalendario _infoCalendario;
        private ObservableCollection<DateTime> _horariosDesdeDisponibles;
        private ObservableCollection<DateTime> _horariosHastaDisponibles;
        private ObservableCollection<Embarcacion> _embarcaciones;
        private ObservableCollection<TipoServicio> _tiposServicios;
        /// <summary>
        /// Only stored by the constructor in the code here.
        /// </summary>
        private IAppSettings _appSettings;

        public override string Title => "Nuevo Turno";

        public DateTime Fecha
        {
            get { return _fecha; }
            set
            {
                // An unchanged date returns here, so it does not clear the selection or fetch
                // again.
                if (DateTime.Equals(_fecha, value)) return;
                SetProperty(ref _fecha, value);
                // The refresh is async void, so the setter returns before the fetch finishes. It
                // also reads Fecha and Embarcacion, which is why it runs after the field is
                // stored.
                ActualizarHorariosDisponibles();
            }
        }
        public Embarcacion Embarcacion
        {
            get { return _embarcacion; }
            set
            {
                if (Equals(_embarcacion, value)) return;
                SetProperty(ref _embarcacion, value);
                // The calendar is per boat, so a new boat clears the chosen times and fetches
                // again. Setting it to null only clears them.
                ActualizarHorariosDisponibles();
            }
        }

        public TipoServicio TipoServicio
        {
            get { return _tipoServicio; }
            set
            {
                if (Equals(_tipoServicio, value)) return;
                // This selection does not trigger any fetch. It is reset by the refresh when the
                // list of service types is replaced.
                SetProperty(ref _tipoServicio, value);
            }
        }

        public DateTime? HorarioDesde
        {
            get { return _horarioDesde; }
            set
            {
                if (Equals(HorarioDesde, value)) return;
                SetProperty(ref _horarioDesde, value);
                // Rebuilding the end list also sets HorarioHasta to null, so an end picked for an
                // earlier start never stays selected.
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
        /// Together with MaxFecha this limits the pickable dates to today through 30 days ahead,
        /// read from the clock each time.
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

        public ObservableCollection<Embarcacion> Embarcaciones
        {
            get { return _embarcaciones; }
            set
            {
                if (Equals(Embarcaciones, value)) return;
                _embarcaciones = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<TipoServicio> TiposServicios
        {
            get { return _tiposServicios; }
            set
            {
                if (Equals(TiposServicios, value)) return;
                _tiposServicios = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Each read builds a new command wrapping CrearTurno.
        /// </summary>
        public OneTapButtonCommand CrearTurnoCommand
        {
            get
            {
                return new OneTapButtonCommand(CrearTurno);
            }
        }




        public NuevoTurnoMantenimientoViewModel(IMvxNavigationService navigationService, IUserDialogs userDialogs, IAppSettings appSettings, ITurnosService turnosService) : base(navigationService, userDialogs, turnosService)
        {
            _appSettings = appSettings;
            // The collections are created once and afterwards only cleared and refilled, so bound
            // views keep the same instances.
            HorariosDesdeDisponibles = new ObservableCollection<DateTime>();
            HorariosHastaDisponibles = new ObservableCollection<DateTime>();
            Embarcaciones = new ObservableCollection<Embarcacion>();
            TiposServicios = new ObservableCollection<TipoServicio>();

            // Runs before Prepare. At this point _tipoCalendario holds its default and Embarcacion
            // is null, so the refresh this triggers fetches nothing.
            Fecha = DateTime.Today;
        }

        /// <summary>
        /// Stores the calendar type received through navigation and starts a refresh. No fetch
        /// happens until a boat is selected.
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
        /// Loads the boats the user can pick from. Any failure, or an empty result, ends with an
        /// alert and the screen closing.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(Strings.PleaseWait);

            try
            {
                var embarcaciones = await turnosService.ObtenerEmbarcaciones();
                Embarcaciones.AddRange(embarcaciones);
                // The dialog is hidden before the empty check so that the alert is not shown
                // behind it.
                userDialogs.HideLoading();

                // With no boats nothing can be booked, so the user is told and the screen is
                // closed.
                if (embarcaciones.Count == 0)
                {
                    await userDialogs.AlertAsync("No hay embarcaciones disponibles");
                    await navigationService.Close(this);
                }
            }
            catch (BusinessException bx)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(bx.Message);
                await navigationService.Close(this);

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
                await navigationService.Close(this);
            }
        }




        private async void ActualizarHorariosDisponibles()
        {
            // With no defined calendar type yet, nothing is cleared or fetched.
            if (!Enum.IsDefined(typeof(TipoCalendarioEnum), _tipoCalendario)) return;
            // Clearing first keeps times for the previous boat or date from showing during the
            // load. Setting HorarioDesde to null also rebuilds the end list when a start had been
            // chosen.
            HorariosDesdeDisponibles.Clear();
            HorariosHastaDisponibles.Clear();
            HorarioDesde = null;

            // The earlier times are cleared even when no boat is selected, so a deselected boat
            // never leaves stale options.
            if (Embarcacion == null)
            {
                return;
            }
            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                InfoCalendario = await turnosService.ObtenerInfoCalendario(Embarcacion.EmbarcacionId, Fecha, _tipoCalendario);
                HorariosDesdeDisponibles.AddRange(InfoCalendario.HorariosDisponibles);
                // The service types are replaced on each fetch, and the selected TipoServicio is
                // reset with them, as it may no longer be in the list.
                TiposServicios.Clear();
                TipoServicio = null;
                TiposServicios.AddRange(InfoCalendario.TipoServicios);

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
            // Example: start 09:00, TiempoMaximo 1h30, Lapso 30min gives 09:30, 10:00 and 10:30.
            // The limit is checked before each step, so with a 45min Lapso and a 1h maximum the
            // list is 09:45 and 10:30, passing the limit.
            while (horario < horarioFinal)
            {
                horario = horario.Add(InfoCalendario.Lapso);
                // Adds the span to the start's date. Spans past 24h land on the next day, so 23:00
                // plus 1h30 gives 00:30 of the following date.
                var fechaHoraCalculada = HorarioDesde.Value.Date.Add(horario);
                HorariosHastaDisponibles.Add(fechaHoraCalculada);

            }
        }

        /// <summary>
        /// Checks run in order (boat, start, end, service type). The first missing value shows its
        /// alert and returns, and no request is sent.
        /// </summary>
        async Task CrearTurno()
        {
            if (Embarcacion == null)
            {
                await userDialogs.AlertAsync("Seleccione una embarcacion");
                return;
            }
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
            if (TipoServicio == null)
            {
                await userDialogs.AlertAsync("Tipo de Servicio no valido, seleccione otro");
                return;
            }

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                // The request carries only the IDs of the boat and service type, together with the
                // two times.
                var respuesta = await turnosService.CrearTurnoMantenimiento(new CrearTurnoMantenimientoRequest
                {
                    EmbarcacionId = Embarcacion.EmbarcacionId,
                    FechaHoraDesde = HorarioDesde.Value,
                    FechaHoraHasta = HorarioHasta.Value,
                    TipoServicioId = TipoServicio.TipoServicioId
                });
                // A null response counts as a failure. The thrown Exception reaches the general
                // catch, which hides the loading dialog and shows this message.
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
