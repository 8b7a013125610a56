/*
 * Backs a screen that lists the user's support pendings and lets the user narrow them by words, a
 * date range, a category and a state. Initialize loads the pendings from the support service,
 * keeps them in service order in allPendings and shows them newest first in MyPendings. The
 * category choices come from the repository, while the state choices are built from the states the
 * loaded pendings carry. ApplyFilter starts again from allPendings on each run and chains each
 * active filter onto the previous result, and ClearFilter resets the filter inputs and restores
 * the full list. The two share the isFromClean flag, so a filter run is skipped while a clear is
 * in progress.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RalraVan.Gestion.Core.Services;
using Xamarin.Essentials;
using RalraVan.Gestion.Core.Extensions;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Models.Support;
using RalraVan.Gestion.Core.Helpers;

namespace RalraVan.Gestion.Core.ViewModels
{
    public class MyPendingsViewModel : BaseViewModel
    {
        #region Properties             
        private readonly IMvxNavigationService navigationService;
        private readonly ISupportService supportService;
        private readonly ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository;
        private readonly ISupportNoveltyStateRepository supportNoveltyStateRepository;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// Unfiltered pendings in the order the service returned them; ClearPendingsFilter rebuilds
        /// MyPendings from this list, so it must be filled before any filter runs.
        /// </summary>
        private List<SupportPending> allPendings = new List<SupportPending>();
        /// <summary>
        /// What the view shows; filter steps clear and refill this same instance rather than
        /// assigning a new collection.
        /// </summary>
        private ObservableCollection<SupportPending> myPendings = new ObservableCollection<SupportPending>();
        /// <summary>
        /// True only while ClearFilter runs, including its one-second wait; ApplyFilter does
        /// nothing while it is set.
        /// </summary>
        private bool isFromClean;

        private ObservableCollection<SupportNoveltyCategory> supportCategories = new ObservableCollection<SupportNoveltyCategory>();
        private SupportNoveltyCategory supportCategorySelected;

        private ObservableCollection<SupportNoveltyState> supportStates = new ObservableCollection<SupportNoveltyState>();
        private SupportNoveltyState supportStateSelected;
        private SupportPending supportPendingSelected;

        private string descriptionDetailFilter;

        /// <summary>
        /// Starts with the current time while resets use midnight today; the filter compares only
        /// the date part, so both give the same range.
        /// </summary>
        private DateTime fromDate = DateTime.Now;
        private DateTime toDate = DateTime.Now;
        private bool hasFilter = true;
        private bool filterExtended;
        private bool filterDate;
        private bool makeMultiSelect;

        private SandboxedCommand<SupportPending> openPendingDetailsCommand;
        private SandboxedCommand applyFilterCommand;
        private SandboxedCommand clearFilterCommand;
        private UnsafeSandboxedCommand goBackCommand;
        private MvxCommand showExtendedFilterCommand;

        public MyPendingsViewModel(IMvxNavigationService navigationService,
            ISupportService supportService,
            ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository,
            ISupportNoveltyStateRepository supportNoveltyStateRepository,
            ITranslatorHelper translatorHelper,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.supportService = supportService;
            this.supportNoveltyCategoryRepository = supportNoveltyCategoryRepository;
            this.supportNoveltyStateRepository = supportNoveltyStateRepository;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        /// <summary>
        /// Creates the command objects the view binds to; each wraps one of the methods below,
        /// except GoBackCommand, which closes this view model through the navigation service.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            OpenPendingDetailsCommand = new SandboxedCommand<SupportPending>(detail => OpenPendingDetails(detail));
            ApplyFilterCommand = new SandboxedCommand(() => ApplyFilter());
            ClearFilterCommand = new SandboxedCommand(() => ClearFilter());
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            ShowExtendedFilterCommand = new MvxCommand(() => ShowExtendedFilter());
        }

        /// <summary>
        /// Loads all screen data behind a loading dialog that the finally block hides even when a
        /// service or repository call throws; the exception still reaches the caller.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            try
            {
                var myPendings = await supportService.GetSupportPendingsAsync();

                // The displayed copy is sorted newest first, while allPendings keeps the service
                // order and ClearPendingsFilter sorts again each time it restores.
                MyPendings.AddRange(myPendings.OrderByDescending(t => t.NoveltyDate));

                allPendings = myPendings;

                var supportCategoriesFromDb = await GetSupportCategoriesFromDb();

                foreach (var category in supportCategoriesFromDb)
                {
                    SupportCategories.Add(category);
                }

                // State choices come only from states present in the loaded pendings, one per
                // distinct name; if two pendings share a name with different ids, the first one
                // seen supplies NoveltyStateId and Id. Example: pendings in states Open, Open and
                // Closed give two choices.
                var supportNoveltyStates = myPendings.GroupBy(x => x.NoveltyStateName).Select(x => x.First()).Select(x => new SupportNoveltyState
                {
                    NoveltyStateId = x.NoveltyStateId,
                    NoveltyStateName = x.NoveltyStateName,
                    IdTipoNovedad = x.NoveltyTypeId,
                    Id = x.NoveltyStateId
                });

                foreach (var state in supportNoveltyStates)
                {
                    SupportStates.Add(state);
                }

                // Raised once after the loop, so bindings reread the whole state list in one step.
                await RaisePropertyChanged(() => SupportStates);
            }
            finally
            {
                userDialogs.HideLoading();
            }
        }

        #region CollectionProperties

        public ObservableCollection<SupportPending> MyPendings
        {
            get => myPendings;
            private set
            {
                if (Equals(MyPendings, value))
                    return;

                myPendings = value;
                RaisePropertyChanged(() => MyPendings);
            }
        }

        public ObservableCollection<SupportNoveltyCategory> SupportCategories
        {
            get => supportCategories;
            private set
            {
                if (Equals(SupportCategories, value))
                    return;

                supportCategories = value;
                RaisePropertyChanged(() => SupportCategories);
            }
        }

        public SupportNoveltyCategory SupportCategorySelected
        {
            get => supportCategorySelected;
            set
            {
                if (Equals(supportCategorySelected, value))
                    return;

                supportCategorySelected = value;
                RaisePropertyChanged(() => SupportCategorySelected);
            }
        }

        public ObservableCollection<SupportNoveltyState> SupportStates
        {
            get => supportStates;
            private set
            {
                if (Equals(SupportStates, value))
                    return;

                supportStates = value;
                RaisePropertyChanged(() => SupportStates);
            }
        }

        public SupportNoveltyState SupportStateSelected
        {
            get => supportStateSelected;
            set
            {
                if (Equals(supportStateSelected, value))
                    return;

                supportStateSelected = value;
                RaisePropertyChanged(() => SupportStateSelected);
            }
        }
        #endregion

        #region StringProperties
        public string DescriptionDetailFilter
        {
            get => descriptionDetailFilter;
            set
            {
                // The comparison is ordinal, so a change in letter case alone counts as a new
                // value and raises the notification.
                if (string.Equals(descriptionDetailFilter, value, StringComparison.Ordinal))
                    return;

                descriptionDetailFilter = value;
                RaisePropertyChanged(() => DescriptionDetailFilter);
            }
        }

        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                if (DateTime.Equals(fromDate, value))
                    return;

                fromDate = value;
                RaisePropertyChanged(() => FromDate);
            }
        }

        public DateTime ToDate
        {
            get => toDate;
            set
            {
                if (DateTime.Equals(toDate, value))
                    return;
                toDate = value;
                RaisePropertyChanged(() => ToDate);
            }
        }

        /// <summary>
        /// Looked up through the translator on every read.
        /// </summary>
        public string Title => translatorHelper.GetString("MyPendings");

        #endregion

        #region BooleanProperties

        public bool HasFilter
        {
            get => hasFilter;
            set
            {
                if (hasFilter == value) return;

                hasFilter = value;
                RaisePropertyChanged(() => HasFilter);
            }
        }

        public bool FilterExtended
        {
            get => filterExtended;
            set
            {
                if (filterExtended == value) return;

                filterExtended = value;
                RaisePropertyChanged(() => FilterExtended);
            }
        }

        /// <summary>
        /// Turning the date filter off also resets both bounds to today through their setters, so a
        /// later enable starts from a one-day range.
        /// </summary>
        public bool FilterDate
        {
            get => filterDate;
            set
            {
                if (filterDate == value) return;

                filterDate = value;
                RaisePropertyChanged(() => FilterDate);
                RaisePropertyChanged(() => FilterDate);
                if (!filterDate)
                {
                    FromDate = DateTime.Today;
                    ToDate = DateTime.Today;
                }
            }
        }

        public bool MakeMultiSelect
        {
            get => makeMultiSelect;
            set
            {
                if (makeMultiSelect == value) return;

                makeMultiSelect = value;
                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        /// <summary>
        /// Read from Xamarin.Essentials AppInfo on every access.
        /// </summary>
        public string VersionNumber => AppInfo.VersionString;

        public SupportPending SupportPendingSelected
        {
            get => supportPendingSelected;
            set
            {
                if (Equals(supportPendingSelected, value)) return;

                supportPendingSelected = value;
                RaisePropertyChanged(() => SupportPendingSelected);
            }
        }

        #endregion

        #region Commands

        public SandboxedCommand<SupportPending> OpenPendingDetailsCommand
        {
            get => openPendingDetailsCommand;
            private set
            {
                if (Equals(OpenPendingDetailsCommand, value))
                    return;

                openPendingDetailsCommand = value;
                RaisePropertyChanged(() => OpenPendingDetailsCommand);
            }
        }

        public SandboxedCommand ApplyFilterCommand
        {
            get => applyFilterCommand;
            private set
            {
                if (Equals(applyFilterCommand, value))
                    return;

                applyFilterCommand = value;
                RaisePropertyChanged(() => ApplyFilterCommand);
            }
        }

        public SandboxedCommand ClearFilterCommand
        {
            get => clearFilterCommand;
            private set
            {
                if (Equals(clearFilterCommand, value))
                    return;

                clearFilterCommand = value;
                RaisePropertyChanged(() => ClearFilterCommand);
            }
        }

        public UnsafeSandboxedCommand GoBackCommand
        {
            get => goBackCommand;
            private set
            {
                if (Equals(goBackCommand, value))
                    return;

                goBackCommand = value;
                RaisePropertyChanged(() => GoBackCommand);
            }
        }

        public MvxCommand ShowExtendedFilterCommand
        {
            get => showExtendedFilterCommand;
            private set
            {
                if (Equals(showExtendedFilterCommand, value))
                    return;

                showExtendedFilterCommand = value;
                RaisePropertyChanged(() => ShowExtendedFilterCommand);
            }
        }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Ignores a null item. After the navigation task completes, the selection is cleared,
        /// because the setter ignores equal values and choosing the same row again would otherwise
        /// raise no change.
        /// </summary>
        private async Task OpenPendingDetails(SupportPending detail)
        {
            if (detail == null) return;

            await navigationService.Navigate<PendingDetailsViewModel, PendingDetailsViewModelArgs>(new PendingDetailsViewModelArgs()
            {
                PendingDetails = detail
            });

            SupportPendingSelected = null;
        }

        /// <summary>
        /// Applies each active filter in this order: words, date range, category, state.
        /// lstPendingsFilter starts null; the first active filter reads MyPendings, which holds the
        /// full list at that point, and each later one narrows the previous result. Example: the
        /// word pump plus state Open keeps only pendings whose text contains pump and whose state
        /// is Open.
        /// </summary>
        private async Task ApplyFilter()
        {
            // Skipped entirely while ClearFilter is running.
            if (!isFromClean)
            {
                // Restores the full sorted list so each run filters from scratch rather than
                // narrowing the last shown result.
                ClearPendingsFilter();

                // Null until a filter step runs; a step that matched nothing leaves an empty list.
                List<SupportPending> lstPendingsFilter = null;

                if (!string.IsNullOrEmpty(DescriptionDetailFilter))
                {
                    lstPendingsFilter = MultiWordFilter(DescriptionDetailFilter);
                }

                // Example: FromDate 3 March 14:00 and ToDate 5 March 09:00 keep pendings dated 3,
                // 4 or 5 March at any time of day.
                if (FilterDate)
                {
                    if (lstPendingsFilter != null)
                    {
                        // Both bounds are inclusive and compare calendar days.
                        lstPendingsFilter = lstPendingsFilter.Where(mt => mt.NoveltyDate.Date >= FromDate.Date && mt.NoveltyDate.Date <= ToDate.Date).ToList();
                    }
                    else
                    {
                        lstPendingsFilter = MyPendings.Where(mt => mt.NoveltyDate.Date >= FromDate.Date && mt.NoveltyDate.Date <= ToDate.Date).ToList();
                    }
                }

                // A category with id 0 counts as no selection; matching is by exact category name,
                // not by id.
                if (SupportCategorySelected != null && SupportCategorySelected.NoveltyCategoryId != 0)
                {
                    if (lstPendingsFilter != null)
                    {
                        lstPendingsFilter = lstPendingsFilter.Where(sc => sc.NoveltyCategoryName == SupportCategorySelected.NoveltyCategoryName).ToList();
                    }
                    else
                    {
                        lstPendingsFilter = MyPendings.Where(sc => sc.NoveltyCategoryName == SupportCategorySelected.NoveltyCategoryName).ToList();
                    }
                }

                // The same id 0 rule applies to states; names are compared ignoring case by
                // lowering both sides.
                if (SupportStateSelected != null && SupportStateSelected.NoveltyStateId != 0)
                {
                    if (lstPendingsFilter != null)
                    {
                        lstPendingsFilter = lstPendingsFilter.Where(cs => cs.NoveltyStateName.ToLower() == SupportStateSelected.NoveltyStateName.ToLower()).ToList();
                    }
                    else
                    {
                        lstPendingsFilter = MyPendings.Where(cs => cs.NoveltyStateName.ToLower() == SupportStateSelected.NoveltyStateName.ToLower()).ToList();
                    }
                }

                // With no filter set, MyPendings keeps the full list restored above.
                if (lstPendingsFilter != null)
                {
                    // An empty filter result clears the view entirely, while a null result leaves
                    // the restored full list.
                    MyPendings.Clear();
                    MyPendings.AddRange(lstPendingsFilter.OrderByDescending(ft => ft.NoveltyDate));

                }

                // Raised even when nothing was filtered, so the view refreshes after every run.
                await RaisePropertyChanged(() => this.MyPendings);
            }

        }

        /// <summary>
        /// Sets isFromClean first so ApplyFilter stays inert while the inputs are reset. When
        /// FilterDate was true, resetting it already sets both dates to today and the explicit
        /// assignments below change nothing; when it was already false, its setter returns early
        /// and those assignments are what reset the dates.
        /// </summary>
        private async Task ClearFilter()
        {
            isFromClean = true;

            FilterDate = false;
            DescriptionDetailFilter = null;
            SupportCategorySelected = null;
            SupportStateSelected = null;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;

            ClearPendingsFilter();

            // The flag stays set for another second after the list is restored, so an ApplyFilter
            // call in that window is ignored too.
            await Task.Delay(1000);

            await RaisePropertyChanged(() => this.MyPendings);

            isFromClean = false;
        }

        /// <summary>
        /// Refills the existing MyPendings instance from allPendings, newest first, one item at a
        /// time; an empty allPendings leaves the view empty.
        /// </summary>
        private void ClearPendingsFilter()
        {
            MyPendings.Clear();

            foreach (var sp in allPendings.OrderByDescending(t => t.NoveltyDate))
            {
                MyPendings.Add(sp);
            }
        }

        /// <summary>
        /// Flips the extended filter panel flag on each call.
        /// </summary>
        private void ShowExtendedFilter()
        {
            FilterExtended = !FilterExtended;
        }

        /// <summary>
        /// Keeps the pendings in which every search word appears, ignoring case, in either
        /// Description or Remarks, and a single pending can match different words in different
        /// fields. Example: "Pump  LEAK" gives pump and leak; a pending with pump in Description
        /// and leak in Remarks matches, one with only pump does not. It reads MyPendings, so the
        /// caller restores the full list first.
        /// </summary>
        private List<SupportPending> MultiWordFilter(string wordsToSearch)
        {
            // Splitting on spaces with RemoveEmptyEntries makes repeated spaces harmless; text
            // made only of spaces gives no words, and All over no words is true, so every pending
            // passes.
            var words = wordsToSearch.ToLower().Split(separator: " ".ToCharArray(), options: StringSplitOptions.RemoveEmptyEntries);

            return MyPendings.Where(a => words.All(mt => a.Description.ToLower().Contains(mt) || a.Remarks.ToLower().Contains(mt))).ToList();
        }

        /// <summary>
        /// Returns the repository task directly without awaiting it, so the caller gets its result
        /// or exception.
        /// </summary>
        private Task<List<SupportNoveltyCategory>> GetSupportCategoriesFromDb()
        {
            return supportNoveltyCategoryRepository.GetAllSupportNoveltyCategories();
        }

        /// <summary>
        /// Passes the state repository's task through unchanged, in the same way as the category
        /// method above.
        /// </summary>
        private Task<List<SupportNoveltyState>> GetSupportNoveltyStatesFromDb()
        {
            return supportNoveltyStateRepository.GetAllNoveltyStates();
        }
        #endregion
    }
}
