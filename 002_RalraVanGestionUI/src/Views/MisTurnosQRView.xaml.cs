/*
 * Xamarin.Forms page for MisTurnosQRViewModel, which MvvmCross shows wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels.Turnos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class MisTurnosQRView : BaseContentPage<MisTurnosQRViewModel>
	{
		public MisTurnosQRView ()
		{
			// Loads the XAML markup; its declared controls exist only after this call.
			InitializeComponent ();
		}
    }
}
