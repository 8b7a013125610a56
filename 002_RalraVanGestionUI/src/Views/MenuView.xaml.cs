/*
 * Serves as the master (menu) pane of a master-detail layout and lets the view model open or close
 * the drawer. Each time the page appears, it binds its drawer interaction to the view model's, and
 * the setter subscribes ShowHideDrawer to that interaction's requests. Taps on the endpoint
 * element are counted, and every third tap runs the hidden-options command.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Binding.BindingContext;
using Xamarin.Essentials;

namespace RalraVan.Gestion.UI.Views
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Master)]
    public partial class MenuView : BaseContentPage<MenuViewModel>
    {
        /// <summary>
        /// Taps counted toward the hidden-options gesture; reset to zero whenever the command runs.
        /// </summary>
        int count;
        IMvxInteraction openCloseDrawerInteraction;
        public IMvxInteraction OpenCloseDrawerInteraction
        {
            get => openCloseDrawerInteraction;
            set
            {
                // Detaching from the replaced interaction stops it from still toggling the drawer.
                if (openCloseDrawerInteraction != null)
                    openCloseDrawerInteraction.Requested -= ShowHideDrawer;

                openCloseDrawerInteraction = value;
                openCloseDrawerInteraction.Requested += ShowHideDrawer;
            }
        }


        public MenuView()
        {
            InitializeComponent();
            companyNameLabel.Text = "Contoso Labs";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var set = this.CreateBindingSet<MenuView, MenuViewModel>();
            set.Bind(this).For(v => v.OpenCloseDrawerInteraction).To(vm => vm.OpenCloseDrawerInteraction);
            set.Apply();
        }

        void ShowHideDrawer(object sender, EventArgs e)
        {
            // The toggle acts only when the main page is a NavigationPage whose current page is a
            // MasterDetailPage; otherwise the request does nothing.
            var mainNavigation = Application.Current.MainPage as NavigationPage;
            if (mainNavigation != null)
            {
                var masterDetailPage = mainNavigation.CurrentPage as MasterDetailPage;
                if (masterDetailPage != null)
                    masterDetailPage.IsPresented = !masterDetailPage.IsPresented;
            }
        }
        void ChangeEndpoint_Tapped(object sender, EventArgs e)
        {
            count++;
            // Taps one and two only count; tap three runs the command and restarts the count.
            if (count >= 3)
            {
                ViewModel.OpenHiddenOptionsCommand.Execute(null);
                count = 0;
            }
        }
    }
}
