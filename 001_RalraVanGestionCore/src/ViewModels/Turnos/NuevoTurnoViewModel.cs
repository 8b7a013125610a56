/*
 * Lists the calendar types that the turnos service reports as enabled. When one is selected, it
 * opens the booking screen for that type and passes the type on as the navigation parameter.
 * Initialize fills TiposCalendario once, and Selected is the only code that acts on the choice.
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
    public class NuevoTurnoViewModel : TurnosBaseViewModel
    {
        private ObservableCollection<TipoCalendarioEnum> _tiposCalendario;
        private Turno _turno;

        public ObservableCollection<TipoCalendarioEnum> TiposCalendario
        {
            get { return _tiposCalendario; }
            set
            {
                if (Equals(TiposCalendario, value)) return;
                _tiposCalendario = value;
                RaisePropertyChanged();
            }
        }

        public Turno Turno
        {
            get { return _turno; }
            set
            {
                if (Equals(_turno, value)) return;
                _turno = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each read builds a new command that passes the tapped calendar type to Selected.
        /// </summary>
        public OneTapButtonCommand<TipoCalendarioEnum> SelectedCommand
        {
            get
            {
                return new OneTapButtonCommand<TipoCalendarioEnum>(Selected);
            }
        }



        public override string Title => "Nuevo Turno";

        public NuevoTurnoViewModel(IMvxNavigationService navigationService, IUserDialogs userDialogs, ITurnosService turnosService) : base(navigationService, userDialogs, turnosService)
        {
            TiposCalendario = new ObservableCollection<TipoCalendarioEnum>();
            Turno = new Turno();
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            userDialogs.ShowLoading(Strings.PleaseWait);
            // No catch here, so a failure in the service call ends Initialize, but the finally
            // still hides the loading dialog.
            try
            {
                // Each enabled CalendarioEstado adds its TipoCalendario to the list, in the order
                // the service returns them.
                List<CalendarioEstado> calendariosHabilitados = await turnosService.ObtenerCalendariosHabilitados();
                // An empty result means no screen can be opened, so the user is alerted and this
                // view is closed.
                if (calendariosHabilitados.Count == 0)
                {
                    userDialogs.HideLoading();
                    await userDialogs.AlertAsync("No hay calendarios disponibles");
                    await navigationService.Close(this);
                }
                foreach (var calendario in calendariosHabilitados)
                {
                    TiposCalendario.Add(calendario.TipoCalendario);

                }
            }
            finally
            {
                userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Routes by type: BOTADO goes to NuevoTurnoFechaHoraViewModel, MANTENIMIENTO to the
        /// boat-based maintenance screen, and RESTAURANTE and COMERCIAL share the generic screen.
        /// An undefined value, or one that matches none of these branches, opens nothing.
        /// </summary>
        private async Task Selected(TipoCalendarioEnum arg)
        {
            if (!Enum.IsDefined(typeof(TipoCalendarioEnum), arg)) return;
            if (arg == TipoCalendarioEnum.BOTADO)
            {
                await navigationService.Navigate<NuevoTurnoFechaHoraViewModel, TipoCalendarioEnum>(arg);
            }
            else if (arg == TipoCalendarioEnum.MANTENIMIENTO)
            {
                await navigationService.Navigate<NuevoTurnoMantenimientoViewModel, TipoCalendarioEnum>(arg);
            }
            else if (arg == TipoCalendarioEnum.RESTAURANTE || arg == TipoCalendarioEnum.COMERCIAL)
            {
                await navigationService.Navigate<NuevoTurnoGenericoViewModel, TipoCalendarioEnum>(arg);
            }
        }


    }
}
