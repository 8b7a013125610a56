/*
 * Turns one appointment into QR code text. Prepare stores the Turno passed in, and Initialize,
 * behind a loading dialog, serializes an object holding only its TurnoId to JSON and assigns the
 * result to QRCode for the view.
 */
using Acr.UserDialogs;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using RalraVan.Gestion.Core.Models.Turnos;
using RalraVan.Gestion.Core.Services;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.ViewModels.Turnos
{
    public class MisTurnosQRViewModel : TurnosBaseViewModel<Turno>
    {
        /// <summary>
        /// Only TurnoId is serialized, so an id of "42" yields {"TurnoId":"42"}.
        /// </summary>
        public class QRTurno
        {
            public string TurnoId { get; set; }
        }

        #region Variables
        /// <summary>
        /// Holds the Turno given to Prepare; Initialize reads it, so it must be set first.
        /// </summary>
        Turno turno;
        #endregion

        #region Properties
        private string qrCode;
        public string QRCode
        {
            get
            {
                return this.qrCode;
            }
            set
            {
                if (string.Equals(this.qrCode, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.qrCode = value;
                RaisePropertyChanged(() => this.QRCode);
            }
        }
        #endregion

        #region Constructors

        public MisTurnosQRViewModel(
            IMvxNavigationService navigationService,
            IUserDialogs userDialogs,
            ITurnosService turnosService) : base(navigationService, userDialogs, turnosService)
        {
        }



        #endregion

        /// <summary>
        /// Prepare runs before Initialize, so turno is set by the time the QR is built.
        /// </summary>
        public override void Prepare(Turno parameter)
        {
            turno = parameter;
        }

        public override async Task Initialize()
        {
            userDialogs.ShowLoading();

            // Generate QRCode
            await Task.Delay(1000);
            QRTurno qrTurno = new QRTurno
            {
                TurnoId = turno.TurnoId
            };
            // Setting QRCode raises PropertyChanged only when the JSON differs from the current
            // value.
            QRCode = JsonConvert.SerializeObject(qrTurno);

            userDialogs.HideLoading();
        }
    }
}
