/*
 * Login page for LoginViewModel, wrapped in a navigation page and kept out of back history; every
 * third tap on the endpoint control opens hidden options.
 */
using MvvmCross.Forms.Presenters.Attributes;
using RalraVan.Gestion.Core.Resources;
using RalraVan.Gestion.Core.ViewModels;
using RalraVan.Gestion.UI.Components;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true, NoHistory = true)]
    public partial class LoginView : BaseContentPage<LoginViewModel>
    {
        /// <summary>
        /// Tap tally that persists between taps and resets after each trigger.
        /// </summary>
        int count = 0;
        public LoginView()
        {
            InitializeComponent();
            companyNameLabel.Text = "Gardabex Software";
        }

        void ChangeEndpoint_Tapped(object sender, System.EventArgs e)
        {
            count++;
            // Taps one and two do nothing; tap three runs the command and resets the tally.
            if (count >= 3)
            {
                ViewModel.OpenHiddenOptionsCommand.Execute(null);
                count = 0;
            }
        }
    }
}
