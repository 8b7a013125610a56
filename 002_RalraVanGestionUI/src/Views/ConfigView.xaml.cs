/*
 * Forms page bound to ConfigViewModel, which MvvmCross shows wrapped in a navigation page.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class ConfigView : BaseContentPage<ConfigViewModel>
    {
        public ConfigView()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
