/*
 * Resource dictionary populated from its compiled XAML; without InitializeComponent it would stay
 * empty.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NavigationAutopartes : ResourceDictionary
	{
		public NavigationAutopartes()
		{
			InitializeComponent();
		}
	}
}
