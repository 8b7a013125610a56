/*
 * Code-behind for a XAML resource dictionary; creating an instance loads its compiled entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Navigation : ResourceDictionary
	{
		public Navigation()
		{
			InitializeComponent();
		}
	}
}
