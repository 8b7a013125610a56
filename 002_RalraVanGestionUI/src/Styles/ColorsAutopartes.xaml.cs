/*
 * Code-behind that builds a XAML-compiled resource dictionary from ColorsAutopartes.xaml.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ColorsAutopartes : ResourceDictionary
	{
		public ColorsAutopartes()
		{
			// Without this call the dictionary would stay empty.
			InitializeComponent();
		}
	}
}
