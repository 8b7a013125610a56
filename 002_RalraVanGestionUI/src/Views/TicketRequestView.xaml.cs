/*
 * Binds the page's video interaction to the view model each time it appears, so every request
 * loads the view model's video file path into the video view. The hardware back button is routed
 * to the view model's go-back command.
 */
using System;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.ViewModels;
using RalraVan.Gestion.Core.ViewModels;

namespace RalraVan.Gestion.UI.Views
{
    [MvxContentPagePresentation(WrapInNavigationPage = true)]
    public partial class TicketRequestView : BaseContentPage<TicketRequestViewModel>
    {
        IMvxInteraction showVideoInteraction;

        public IMvxInteraction ShowVideoInteraction
        {
            get => showVideoInteraction;
            set
            {
                // Detaching the previous handler keeps ShowVideo subscribed once, even though the
                // binding is re-applied each time the page appears.
                if (showVideoInteraction != null)
                    showVideoInteraction.Requested -= ShowVideo;
                showVideoInteraction = value;
                showVideoInteraction.Requested += ShowVideo;
            }
        }

        public TicketRequestView()
        {
            InitializeComponent();
        }

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The binding set is rebuilt on every appearance, which reassigns ShowVideoInteraction
            // through its setter.
            var set = this.CreateBindingSet<TicketRequestView, TicketRequestViewModel>();
            set.Bind(this).For(v => v.ShowVideoInteraction).To(vm => vm.ShowVideoInteraction);
            set.Apply();
        }

        #endregion

        void ShowVideo(object sender, EventArgs e)
        {
            videoView.Source = new FormsVideoLibrary.FileVideoSource() { File = ViewModel.VideoSourcePath };
        }

        /// <inheritdoc/>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            ViewModel.GoBackCommand.Execute(null);
            // Returning true marks the press as handled, so only GoBackCommand performs the
            // navigation.
            return true;
        }
    }
}
