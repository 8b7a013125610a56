using MvvmCross.Forms.Core;
using MvvmCross.IoC;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.UI;
using RalraVan.Gestion.UI.Handlers;

namespace RalraVan.Gestion.App
{
    /// <summary>
    /// The MvvmCross setup of the phone head: Core's App and the UI's Forms application, with the
    /// platform handlers that Core and the UI resolve.
    /// </summary>
    public class Setup : MvxFormsSetup<Core.App, FormsApp>
    {
        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeFirstChance(iocProvider);
            iocProvider.LazyConstructAndRegisterSingleton<IDeviceInfoHandler, DeviceInfoHandler>();
            iocProvider.LazyConstructAndRegisterSingleton<IDownloadHandler, DownloadHandler>();
            iocProvider.LazyConstructAndRegisterSingleton<INotificationHandler, NotificationHandler>();
            iocProvider.LazyConstructAndRegisterSingleton<IImageHandler, ImageHandler>();
            iocProvider.LazyConstructAndRegisterSingleton<IForceKeyboardDismissalHandler, ForceKeyboardDismissalHandler>();
        }
    }
}
