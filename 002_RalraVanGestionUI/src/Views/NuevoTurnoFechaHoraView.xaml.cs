/*
 * A page bound to NuevoTurnoFechaHoraViewModel, which MvvmCross shows wrapped in a navigation
 * page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels.Turnos;

namespace RalraVan.Gestion.UI.Views
{
	[MvxContentPagePresentationAttribute(WrapInNavigationPage = true)]
    public partial class NuevoTurnoFechaHoraView : BaseContentPage<NuevoTurnoFechaHoraViewModel>
    {
		public NuevoTurnoFechaHoraView()
		{
			// Loads the controls declared in the page's XAML markup.
			InitializeComponent();
		}

	}
}
