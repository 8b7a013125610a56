using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsPellator : ResourceDictionary
	{
		public ColorsPellator()
		{
			// Loads the ColorsPellator.xaml keys; GrayTextColor is absent and DrawerTextColor is
			// black.
			InitializeComponent();
		}
	}
}
