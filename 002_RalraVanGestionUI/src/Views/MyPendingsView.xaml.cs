/*
 * An MvvmCross page for MyPendingsViewModel, shown wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class MyPendingsView : BaseContentPage<Core.ViewModels.MyPendingsViewModel>
    {
        public MyPendingsView()
        {
            // Builds the layout declared in the page's XAML.
            InitializeComponent();
        }
    }
}
