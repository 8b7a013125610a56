/*
 * Shows the first step of booking a turn. The user picks a date between today and 30 days ahead
 * plus a boat, sees the free start times for that pair, and holds one as a temporary reservation.
 * Prepare keeps the calendar type and Initialize loads the boats. Each change of date or boat
 * clears the chosen time and asks the service for that calendar type's times again. IniciarReserva
 * requests the hold, fills in Timonel, one passenger and the boat, and passes the turn to the
 * details view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Models.Turnos.Api;
using RalraVan.Gestion.Core.Resources;
using RalraVan.Gestion.Core.Settings;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    public class NuevoTurnoFechaHoraViewModel : TurnosBaseViewModel<TipoCalendarioEnum>
    {
        /// <summary>
        /// Read only to fill the new turn's Timonel with the current username.
        /// </summary>
        private IAppSettings _appSettings;
        private DateTime _fecha;
        private Embarcacion _embarcacion;
        private DateTime? _horario;
        private TipoCalendarioEnum _tipoCalendario;
        /// <summary>
        /// The last calendar response that arrived; besides its times, IniciarReserva takes a
        /// service type from it.
        /// </summary>
        private InfoCalendario _infoCalendario;
        private ObservableCollection<DateTime> _horariosDisponibles;
        private ObservableCollection<Embarcacion> _embarcaciones;

        public string Title => "Nuevo Turno";

        public DateTime Fecha
        {
            get => _fecha;
            set
            {
                if (Equals(_fecha, value)) return;
                SetProperty(ref _fecha, value);
                // The constructor also sets Fecha; with no boat chosen yet, this reload only
                // clears the list.
                ActualizarHorariosDisponibles();
            }
        }

        public Embarcacion Embarcacion
        {
            get => _embarcacion;
            set
            {
                if (Equals(_embarcacion, value)) return;
                SetProperty(ref _embarcacion, value);
                ActualizarHorariosDisponibles();
            }
        }

        public DateTime? Horario
        {
            get => _horario;
            set
            {
                if (Equals(Horario, value)) return;
                _horario = value;
                RaisePropertyChanged(() => Horario);
            }
        }

        /// <summary>
        /// Both bounds are worked out on every read, so they follow the current day.
        /// </summary>
        public DateTime MinFecha => DateTime.Today;

        public DateTime MaxFecha => DateTime.Today.AddDays(30);

        private InfoCalendario InfoCalendario
        {
            get => _infoCalendario;
            set
            {
                if (Equals(_infoCalendario, value)) return;
                _infoCalendario = value;
                RaisePropertyChanged(() => InfoCalendario);
            }
        }

        public ObservableCollection<DateTime> HorariosDisponibles
        {
            get => _horariosDisponibles;
            set
            {
                if (Equals(HorariosDisponibles, value)) return;
                _horariosDisponibles = value;
                RaisePropertyChanged(() => HorariosDisponibles);
            }
        }

        public ObservableCollection<Embarcacion> Embarcaciones
        {
            get => _embarcaciones;
            set
            {
                if (Equals(Embarcaciones, value)) return;
                _embarcaciones = value;
                RaisePropertyChanged(() => Embarcaciones);
            }
        }

        public OneTapButtonCommand IniciarReservaCommand =>
            new OneTapButtonCommand(IniciarReserva);
        
        public NuevoTurnoFechaHoraViewModel(IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            IAppSettings appSettings,
            ITurnosService turnosService) : base(navigationService,
            userDialogs, turnosService)
        {
            _appSettings = appSettings;
            // The collections must exist before Fecha is set, because its setter clears
            // HorariosDisponibles.
            HorariosDisponibles = new ObservableCollection<DateTime>();
            Embarcaciones = new ObservableCollection<Embarcacion>();
            Fecha = DateTime.Today;
        }

        public override void Prepare(TipoCalendarioEnum parameter)
        {
            // An undefined value closes the view, but the assignment below still runs.
            if (!Enum.IsDefined(typeof(TipoCalendarioEnum), parameter))
            {
                navigationService.Close(this);
            }

            _tipoCalendario = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                var embarcaciones = await turnosService.ObtenerEmbarcaciones();
                Embarcaciones.AddRange(embarcaciones);
                userDialogs.HideLoading();
                // An empty boat list leaves nothing to book, so the view closes; each failure path
                // below closes it too.
                if (embarcaciones.Count == 0)
                {
                    await userDialogs.AlertAsync("No hay embarcaciones disponibles");
                    await navigationService.Close(this);
                }
            }
            catch (BusinessException ex)
            {
                userDialogs.HideLoading();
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
                // Any failure other than the two above shows a fixed message instead of its text.
                userDialogs.HideLoading();
                await userDialogs.AlertAsync("Error desconocido");
                await navigationService.Close(this);
            }
        }

        /// <summary>
        /// async void: when the date and boat change close together, two loads can finish in either
        /// order. Only a load whose date and boat are still the chosen ones adds to the cleared list.
        /// </summary>
        private async void ActualizarHorariosDisponibles()
        {
            // Clearing the list and the chosen time first keeps a time from the previous date or
            // boat from being booked.
            HorariosDisponibles.Clear();
            Horario = null;
            // Captured before the await so the check after it can tell whether the choice changed
            // meanwhile.
            var fecha = Fecha;
            var embarcacion = Embarcacion;
            // With no boat there is nothing to request, and the list stays empty.
            if (Embarcacion == null) return;

            userDialogs.ShowLoading(Strings.PleaseWait);
            try
            {
                // If the date moves from the 3rd to the 4th while the 3rd's request is pending,
                // then on return fecha is the 3rd and Fecha the 4th, so those times are not added.
                InfoCalendario = await turnosService.ObtenerInfoCalendario(Embarcacion.EmbarcacionId, Fecha,
                    _tipoCalendario);
                if (fecha == Fecha && embarcacion == Embarcacion)
                    HorariosDisponibles.AddRange(InfoCalendario.HorariosDisponibles);
                userDialogs.HideLoading();
            }
            catch (NoInternetException)
            {
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(Strings.NoConnectionPleaseTryAgainLater);
            }
            catch (Exception ex)
            {
                // Failures only alert, and the list stays empty until the date or boat changes
                // again.
                userDialogs.HideLoading();
                await userDialogs.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// Needs a boat and a time. The service type is the first one in the last calendar
        /// response, or null if it lists none.
        /// </summary>
        private async Task IniciarReserva()
        {
            if (Embarcacion == null)
            {
                await userDialogs.AlertAsync("Seleccione una embarcacion");
                return;
            }

            if (!Horario.HasValue)
            {
                await userDialogs.AlertAsync("Horario no valido, seleccione otro");
                return;
            }

            userDialogs.ShowLoading(Strings.PleaseWait);

            try
            {
                var turno = await turnosService.CrearReservaTemporal(new CrearReservaTemporalRequest()
                {
                    EmbarcacionId = Embarcacion.EmbarcacionId,
                    FechaHoraDesde = Horario.Value,
                    TipoCalendario = _tipoCalendario,
                    TipoServicioId = InfoCalendario.TipoServicios.FirstOrDefault()?.TipoServicioId
                });

                // A null result becomes an exception so the general catch below shows its message.
                if (turno == null)
                {
                    throw new Exception("Hubo un error al intentar reservar el horario, pruebe nuevamente");
                }

                // These are the defaults the details view starts from: one is the lowest passenger
                // count it accepts, and it rejects a turn with no boat.
                turno.Timonel = _appSettings.Username;
                turno.NumeroPasajeros = 1;
                turno.Embarcacion = Embarcacion;

                await navigationService.Navigate<NuevoTurnoDetallesViewModel, Turno>(turno);
                // The loading indicator stays up until the navigation call returns.
                userDialogs.HideLoading();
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
    }
}
