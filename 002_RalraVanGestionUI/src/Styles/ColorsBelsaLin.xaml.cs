using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsBelsaLin : ResourceDictionary
	{
		public ColorsBelsaLin()
		{
			// Loads the ColorsBelsaLin.xaml keys; this palette leaves GrayTextColor undefined.
			InitializeComponent();
		}
	}
}
