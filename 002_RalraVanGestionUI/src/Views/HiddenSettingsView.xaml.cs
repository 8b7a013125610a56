/*
 * Xamarin.Forms page whose base class is typed by the hidden settings view model, with its XAML
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HiddenSettingsView : BaseContentPage<Core.ViewModels.HiddenSettingsViewModel>
	{
		public HiddenSettingsView ()
		{
			// Builds the controls declared in the paired XAML, so they exist only after this call.
			InitializeComponent ();
		}
	}
}
