/*
 * Root master-detail page, kept out of navigation history, that runs its view model's
 * initialization command once, the first time a view model is attached.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxMasterDetailPagePresentation(Position = MasterDetailPosition.Root, NoHistory = true)]
    public partial class MainView : BaseMasterDetailPage<MainViewModel>
    {
        /// <summary>
        /// Cleared after the first run, so later calls to OnViewModelSet skip the command.
        /// </summary>
        bool firstTime = true;
        public MainView()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // the method cannot be called from the constructor, since we need a ViewModel first
            if (firstTime)
            {
                ViewModel.InitializeViewModelsCommand.Execute(null);

                firstTime = false;
            }
        }
    }
}
