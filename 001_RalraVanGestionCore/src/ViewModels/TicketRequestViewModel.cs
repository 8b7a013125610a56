/*
 * Backs the new-support-ticket screen. It restores the last interlocutor from app settings, loads
 * novelty categories from the repository, and collects a category, a description, a remark, up to
 * five image paths and one video path from the view. On save it checks the category and the two
 * text fields, then posts the ticket through the support service. It then stores the interlocutor
 * back into settings, navigates to the tickets list, removes itself from the presentation stack,
 * and uploads the attachments against the letter and novelty id returned by the post. Dialog text
 * comes from the translator helper, and the save command sends its failures to HandleException,
 * which hides the loading indicator.
 */
using Acr.UserDialogs;
using Xamarin.Essentials;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using Plugin.Media.Abstractions;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Enums;
using RalraVan.Gestion.Core.Exceptions;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Handlers;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Services;
using RalraVan.Gestion.Core.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.ViewModels
{
    /// <summary>
    /// Holds one ticket draft. Apart from Interlocutor, which is also written to app settings,
    /// every field value and attachment path lives only in this instance until CreateTicket posts
    /// it or GoBack discards it.
    /// </summary>
    public class TicketRequestViewModel : BaseViewModel
    {
        #region Variables
        private readonly IMvxNavigationService navigationService;
        private readonly ISupportService supportTicketsService;
        private readonly INotificationHandler notificationHandler;
        private readonly ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository;
        private readonly IMediaHelper mediaHelper;
        private readonly ITranslatorHelper translatorHelper;
        /// <summary>
        /// The only state this screen shares with later visits: its TicketInterlocutor is read in
        /// Initialize and written back on save and on a confirmed discard.
        /// </summary>
        private readonly IAppSettings appSettings;
        private readonly IUserDialogs userDialogs;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores its dependencies; the settings read and the category load happen in
        /// Initialize.
        /// </summary>
        public TicketRequestViewModel(IMvxNavigationService navigationService,
                                      ISupportService supportTicketsService,
                                      INotificationHandler notificationHandler,
                                      ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository,
                                      IMediaHelper mediaHelper,
                                      ITranslatorHelper translatorHelper,
                                      IAppSettings appSettings,
                                      IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.supportTicketsService = supportTicketsService;
            this.notificationHandler = notificationHandler;
            this.supportNoveltyCategoryRepository = supportNoveltyCategoryRepository;
            this.mediaHelper = mediaHelper;
            this.translatorHelper = translatorHelper;
            this.appSettings = appSettings;
            this.userDialogs = userDialogs;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Runs the base setup first, then builds the five commands. Only SaveCommand gets a
        /// can-execute predicate, computed from the command's own NotifyTask through
        /// CanExecuteTaskCompletion, and an error handler. The lambda reads this.SaveCommand when
        /// it is evaluated, not when it is built, so the self-reference finds the assigned command.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            this.SaveCommand = new SandboxedCommand(() => this.CreateTicket(), () => this.SaveCommand.NotifyTask.CanExecuteTaskCompletion(), HandleException);
            // The media and navigation commands pass no error handler, so their failures are left
            // to SandboxedCommand's own handling.
            this.TakePhotoCommand = new SandboxedCommand(() => this.TakePhoto());
            this.PickFromGalleryCommand = new SandboxedCommand(() => this.PickFromGallery());
            this.RecordVideoCommand = new SandboxedCommand(() => this.RecordVideo());
            this.GoBackCommand = new SandboxedCommand(() => this.GoBack());
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows a loading dialog while the categories load. The interlocutor is prefilled from
        /// settings, so a user who posted or discarded a ticket earlier sees the value they last
        /// typed.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            this.userDialogs.ShowLoading(this.translatorHelper.GetString("PleaseWait"));
            this.Interlocutor = this.appSettings.TicketInterlocutor;

            var categories = await this.GetSupportNoveltyCategoriesFromDb();
            // AddRange appends to the existing collection rather than replacing it, so the bound
            // list keeps the same instance; a second Initialize call would list every category
            // twice.
            this.Categories.AddRange(categories);

            this.userDialogs.HideLoading();
        }

        /// <summary>
        /// Checks the category, then Description, then TicketDetails, and stops at the first
        /// missing one with a single alert. A form with nothing filled in therefore reports only
        /// the missing category.
        /// </summary>
        private async Task CreateTicket()
        {
            if (this.CategorySelected is null)
            {
                this.userDialogs.Alert(this.translatorHelper.GetString("YouMustSelectACategory"),
                                            this.translatorHelper.GetString("ApplicationName"),
                                              this.translatorHelper.GetString("Ok"));
                return;
            }

            if (string.IsNullOrEmpty(this.Description))
            {
                this.userDialogs.Alert(this.translatorHelper.GetString("YouMustProvideADescription"),
                                             this.translatorHelper.GetString("ApplicationName"),
                                                this.translatorHelper.GetString("Ok"));
                return;
            }

            if (string.IsNullOrEmpty(this.TicketDetails))
            {
                this.userDialogs.Alert(this.translatorHelper.GetString("YouMustProvideARemark"),
                                             this.translatorHelper.GetString("ApplicationName"),
                                                this.translatorHelper.GetString("Ok"));
                return;
            }

            // From here on, an exception from the post or from an upload reaches HandleException
            // through SaveCommand, which hides this loading dialog.
            this.userDialogs.ShowLoading(this.translatorHelper.GetString("PleaseWait"));

            // The request carries the form fields plus the selected category's NoveltyCategoryId;
            // Letter is set to the fixed value "M".
            var request = new SupportModelRequest
            {
                Letter = "M",
                Description = this.Description,
                NoveltyCategoryId = this.CategorySelected.NoveltyCategoryId,
                Remark = this.TicketDetails,
                Interlocutor = this.Interlocutor
            };

            // The returned ticket supplies the Letter and NoveltyId that every later upload is
            // keyed on, so no upload can start before this call completes.
            var ticketPosted = await this.supportTicketsService.PostSupportTicketAsync(request);

            // Written only after the post returns, so a post that throws leaves the previously
            // saved interlocutor in settings.
            this.appSettings.TicketInterlocutor = this.Interlocutor;

            this.userDialogs.HideLoading();

            // Navigation happens before the uploads. The user lands on MyTicketsViewModel and this
            // view is removed from the stack, while this method keeps running the uploads; their
            // outcome is reported only through notifications.
            await this.navigationService.Navigate<MyTicketsViewModel>();
            await this.navigationService.ChangePresentation(new MvxRemovePresentationHint(typeof(TicketRequestViewModel)));

            // Images go up one at a time in the order they were added. An upload that returns
            // false shows nothing, and the loop moves on to the next path.
            if (this.ImagesPaths.Count > 0)
            {
                foreach (var imagePath in this.ImagesPaths)
                {
                    if (await this.supportTicketsService.UploadSupportTicketFileAsync(ticketPosted.Letter,
                                                                                     ticketPosted.NoveltyId.ToString(),
                                                                                     imagePath,
                                                                                     FileType.Imagen))
                    {
                        // The message template receives the enum name in lower case, e.g.
                        // FileType.Imagen becomes "imagen".
                        this.notificationHandler.Show(this.translatorHelper.GetString("UploadCompleted"),
                                                string.Format(this.translatorHelper.GetString("YourXHasBeenUploadedCorrectly"), FileType.Imagen.ToString().ToLower()),
                                                    NotificationType.Info);
                        // Waits 1.5 seconds after each successful image before the next upload
                        // starts; failed uploads add no delay.
                        await Task.Delay(1500);
                    }
                }
            }

            // At most one video exists, since RecordVideo refuses a second. It is uploaded after
            // all images, with no delay afterwards.
            if (!string.IsNullOrEmpty(this.VideoSourcePath))
            {
                if (await this.supportTicketsService.UploadSupportTicketFileAsync(ticketPosted.Letter,
                                                                                    ticketPosted.NoveltyId.ToString(),
                                                                                        this.VideoSourcePath,
                                                                                            FileType.Video))
                {
                    this.notificationHandler.Show(this.translatorHelper.GetString("UploadCompleted"),
                                            string.Format(this.translatorHelper.GetString("YourXHasBeenUploadedCorrectly"), FileType.Video.ToString().ToLower()),
                                                NotificationType.Info);
                }
            }
        }

        /// <summary>
        /// Five images is the cap shared with PickFromGallery. With 4 paths stored a fifth capture
        /// is allowed; with 5 the alert is shown and the camera is not opened.
        /// </summary>
        private async Task TakePhoto()
        {
            if (this.ImagesPaths.Count >= 5)
            {
                this.userDialogs.Alert(this.translatorHelper.GetString("OnlyFivePicturesMaxAvaliable"),
                                            this.translatorHelper.GetString("ApplicationName"),
                                                this.translatorHelper.GetString("Ok"));
                return;
            }

            // The image- prefix plus a new GUID gives every camera file a distinct name.
            var file = await this.mediaHelper.LoadImageFromSourceAsync(ImageSource.Camera, $"image-{Guid.NewGuid()}");

            // A null file means no image came back, and the method ends without an alert.
            if (file is null)
            {
                return;
            }

            this.mediaHelper.FixImageOrientationIfNeeded(file);

            this.ImagesPaths.Add(file.Path);
            // ImagesPaths already raises collection-change events on Add; this also raises a
            // property change for the collection as a whole.
            await RaisePropertyChanged(() => this.ImagesPaths);
        }

        private async Task PickFromGallery()
        {
            if (this.ImagesPaths.Count >= 5)
            {
                this.userDialogs.Alert(this.translatorHelper.GetString("OnlyFivePicturesMaxAvaliable"),
                                            this.translatorHelper.GetString("ApplicationName"),
                                                this.translatorHelper.GetString("Ok"));
                return;
            }

            // Gallery picks are named by a bare GUID, without the image- prefix used for camera
            // shots.
            var file = await this.mediaHelper.LoadImageFromSourceAsync(ImageSource.Gallery, $"{Guid.NewGuid()}");

            if (file is null)
            {
                return;
            }

            this.mediaHelper.FixImageOrientationIfNeeded(file);

            this.ImagesPaths.Add(file.Path);
            await RaisePropertyChanged(() => this.ImagesPaths);
        }

        /// <summary>
        /// Allows one video only. Once VideoSourcePath is set, this shows an alert and never opens
        /// the recorder.
        /// </summary>
        private async Task RecordVideo()
        {
            if (!string.IsNullOrEmpty(this.VideoSourcePath))
            {
                this.userDialogs.Alert(this.translatorHelper.GetString("OnlyOneVideoAllowed"),
                                            this.translatorHelper.GetString("ApplicationName"),
                                                this.translatorHelper.GetString("Ok"));
                return;
            }

            var fileName = $"{Guid.NewGuid()}";
            // The helper is given a 20-second TimeSpan along with the new GUID file name.
            var file = await this.mediaHelper.RecordVideoAsync(fileName, TimeSpan.FromSeconds(20));

            if (file is null)
            {
                return;
            }

            // Joins the returned path to the documents folder. Path.Combine returns file.Path
            // unchanged when it is already absolute.
            this.VideoSourcePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), file.Path);
            await RaisePropertyChanged(() => this.VideoSourcePath);
            // Notifies any view subscribed to ShowVideoInteraction, after VideoSourcePath has been
            // set and announced.
            this.showVideoInteraction.Raise();
        }

        /// <summary>
        /// Receives the exceptions thrown inside SaveCommand. Every exception hides the loading
        /// dialog, but only CustomIgnoreSandboxException leads to an alert, whose message puts
        /// ErrorMessage and the ErrorCode on two lines. Any other type gets no alert here.
        /// </summary>
        private void HandleException(Exception exception)
        {
            this.userDialogs.HideLoading();

            if (exception is CustomIgnoreSandboxException ignoreException)
            {
                var alertConfig = new AlertConfig()
                                            .SetTitle(this.translatorHelper.GetString("Error"))
                                                .SetMessage($"{ignoreException.ErrorMessage}\n{this.translatorHelper.GetString("ErrorCode")}: {ignoreException.ErrorCode}")
                                                    .SetOkText(this.translatorHelper.GetString("Ok"));
                this.userDialogs.Alert(alertConfig);
            }
        }

        /// <summary>
        /// Returns the repository's list of all categories; Initialize appends that list to
        /// Categories.
        /// </summary>
        private Task<List<SupportNoveltyCategory>> GetSupportNoveltyCategoriesFromDb() => this.supportNoveltyCategoryRepository.GetAllSupportNoveltyCategories();

        /// <summary>
        /// Asks for confirmation first, and cancelling leaves the screen and its draft untouched.
        /// On confirm only the interlocutor is kept, in app settings; the text, images and video
        /// are not saved anywhere before the view closes.
        /// </summary>
        private async Task GoBack()
        {
            var confirmDiscard = new ConfirmConfig()
                                        .SetMessage(this.translatorHelper.GetString("DidYouWantToDiscardYourTicket"))
                                            .SetOkText(this.translatorHelper.GetString("Discard"))
                                                .SetCancelText(this.translatorHelper.GetString("Cancel"));

            if (!await this.userDialogs.ConfirmAsync(confirmDiscard))
            {
                return;
            }

            this.appSettings.TicketInterlocutor = this.Interlocutor;

            await this.navigationService.Close(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Categories and ImagesPaths have private setters, so views can change the collections'
        /// contents but not replace the instances. The setters skip equal values, so no redundant
        /// change event is raised.
        /// </summary>
        public ObservableCollection<SupportNoveltyCategory> Categories
        {
            get => this.categories;
            private set
            {
                if (Equals(this.Categories, value))
                {
                    return;
                }

                this.categories = value;
                RaisePropertyChanged(() => this.Categories);
            }
        }

        private ObservableCollection<SupportNoveltyCategory> categories = new ObservableCollection<SupportNoveltyCategory>();

        public ObservableCollection<string> ImagesPaths
        {
            get => this.imagesPaths;
            private set
            {
                if (Equals(this.ImagesPaths, value))
                {
                    return;
                }

                this.imagesPaths = value;
                RaisePropertyChanged(() => this.ImagesPaths);
            }
        }

        private ObservableCollection<string> imagesPaths = new ObservableCollection<string>();

        /// <summary>
        /// Exposed as the read-only IMvxInteraction, so the view can subscribe while only this
        /// class raises it, from RecordVideo.
        /// </summary>
        public IMvxInteraction ShowVideoInteraction { get { return this.showVideoInteraction; } }
        private MvxInteraction showVideoInteraction = new MvxInteraction();


        /// <summary>
        /// CreateTicket refuses to post while this is null, and otherwise reads its
        /// NoveltyCategoryId.
        /// </summary>
        public SupportNoveltyCategory CategorySelected
        {
            get => this.categorySelected;
            set
            {
                if (Equals(this.categorySelected, value))
                {
                    return;
                }

                this.categorySelected = value;
                RaisePropertyChanged(() => this.CategorySelected);
            }
        }

        private SupportNoveltyCategory categorySelected;

        public int DefaultCategorySelected
        {
            get => this.defaultCategorySelected;
            set
            {
                if (this.defaultCategorySelected == value)
                {
                    return;
                }

                this.defaultCategorySelected = value;
                RaisePropertyChanged(() => this.DefaultCategorySelected);
            }
        }

        private int defaultCategorySelected;

        /// <summary>
        /// The string properties compare ordinally, so any character difference, including letter
        /// case, raises PropertyChanged, while an identical value raises nothing.
        /// </summary>
        public string Description
        {
            get => this.description;
            set
            {
                if (string.Equals(this.description, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.description = value;
                RaisePropertyChanged(() => this.Description);
            }
        }

        private string description;

        /// <summary>
        /// Initialize seeds it from app settings, and CreateTicket and a confirmed GoBack write it
        /// back, so it carries over between tickets.
        /// </summary>
        public string Interlocutor
        {
            get => this.interlocutor;
            set
            {
                if (string.Equals(this.interlocutor, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.interlocutor = value;
                RaisePropertyChanged(() => this.Interlocutor);
            }
        }

        private string interlocutor;

        public string TicketDetails
        {
            get => this.ticketDetails;
            set
            {
                if (string.Equals(this.ticketDetails, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.ticketDetails = value;
                RaisePropertyChanged(() => this.TicketDetails);
            }
        }

        private string ticketDetails;

        /// <summary>
        /// Set by RecordVideo. A non-empty value both blocks further recordings and makes
        /// CreateTicket upload the file.
        /// </summary>
        public string VideoSourcePath
        {
            get => this.videoSourcePath;
            set
            {
                if (string.Equals(this.videoSourcePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.videoSourcePath = value;
                RaisePropertyChanged(() => this.VideoSourcePath);
            }
        }

        private string videoSourcePath;

        public string AudioSourcePath
        {
            get => this.audioSourcePath;
            set
            {
                if (string.Equals(this.audioSourcePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.audioSourcePath = value;
                RaisePropertyChanged(() => this.AudioSourcePath);
            }
        }

        private string audioSourcePath;

        /// <summary>
        /// Looked up through the translator on every read, not cached.
        /// </summary>
        public string Title { get { return this.translatorHelper.GetString("NewTicket"); } }

        /// <summary>
        /// Read from Xamarin.Essentials AppInfo, which gives the installed app's version string.
        /// </summary>
        public string VersionNumber { get { return AppInfo.VersionString; } }

        public bool HasFilter
        {
            get => this.hasFilter;
            set
            {
                if (this.hasFilter == value)
                {
                    return;
                }

                this.hasFilter = value;
                RaisePropertyChanged(() => this.HasFilter);
            }
        }

        private bool hasFilter;

        public bool FilterExtended
        {
            get => this.filterExtended;
            set
            {
                if (this.filterExtended == value)
                {
                    return;
                }

                this.filterExtended = value;
                RaisePropertyChanged(() => this.FilterExtended);
            }
        }

        private bool filterExtended;

        public bool MakeMultiSelect
        {
            get => this.makeMultiSelect;
            set
            {
                if (this.makeMultiSelect == value)
                {
                    return;
                }

                this.makeMultiSelect = value;
                RaisePropertyChanged(() => this.MakeMultiSelect);
            }
        }

        private bool makeMultiSelect;

        /// <summary>
        /// The command properties are assigned once, in InitializeCommands; their private setters
        /// raise PropertyChanged only when a different instance is set.
        /// </summary>
        public SandboxedCommand SaveCommand
        {
            get => this.saveCommand;

            private set
            {
                if (Equals(this.saveCommand, value))
                {
                    return;
                }

                this.saveCommand = value;
                RaisePropertyChanged(() => this.SaveCommand);
            }
        }

        private SandboxedCommand saveCommand;

        public SandboxedCommand TakePhotoCommand
        {
            get => this.takePhotoCommand;

            private set
            {
                if (Equals(this.takePhotoCommand, value))
                {
                    return;
                }

                this.takePhotoCommand = value;
                RaisePropertyChanged(() => this.TakePhotoCommand);
            }
        }

        private SandboxedCommand takePhotoCommand;

        public SandboxedCommand PickFromGalleryCommand
        {
            get => this.pickFromGalleryCommand;

            private set
            {
                if (Equals(this.pickFromGalleryCommand, value))
                {
                    return;
                }

                this.pickFromGalleryCommand = value;
                RaisePropertyChanged(() => this.PickFromGalleryCommand);
            }
        }

        private SandboxedCommand pickFromGalleryCommand;

        public SandboxedCommand RecordVideoCommand
        {
            get => this.recordVideoCommand;

            private set
            {
                if (Equals(this.recordVideoCommand, value))
                {
                    return;
                }

                this.recordVideoCommand = value;
                RaisePropertyChanged(() => this.RecordVideoCommand);
            }
        }

        private SandboxedCommand recordVideoCommand;

        public SandboxedCommand GoBackCommand
        {
            get => this.goBackCommand;
            private set
            {
                if (Equals(this.goBackCommand, value))
                {
                    return;
                }

                this.goBackCommand = value;
                RaisePropertyChanged(() => this.GoBackCommand);
            }
        }

        private SandboxedCommand goBackCommand;
        #endregion
    }
}
