/*
 * Code-behind that builds a XAML-compiled resource dictionary from Colors.xaml.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Colors : ResourceDictionary
	{
		public Colors()
		{
			// Adds the entries declared in the paired XAML to this dictionary.
			InitializeComponent();
		}
	}
}
