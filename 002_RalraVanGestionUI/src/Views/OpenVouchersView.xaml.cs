/*
 * Code-behind for an MvvmCross Forms page bound to OpenVouchersViewModel, presented inside a
 * navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class OpenVouchersView : BaseContentPage<OpenVouchersViewModel>
    {
        public OpenVouchersView()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
