using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsPritaNor : ResourceDictionary
	{
		public ColorsPritaNor()
		{
			// Loads the ColorsPritaNor.xaml keys, including GrayTextColor, which several palettes
			// omit.
			InitializeComponent();
		}
	}
}
