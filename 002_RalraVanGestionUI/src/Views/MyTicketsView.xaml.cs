/*
 * Page bound to MyTicketsViewModel, shown by MvvmCross inside a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class MyTicketsView : BaseContentPage<MyTicketsViewModel>
	{
		public MyTicketsView()
		{
			// Builds the controls declared in the paired XAML.
			InitializeComponent();
		}
	}
}
