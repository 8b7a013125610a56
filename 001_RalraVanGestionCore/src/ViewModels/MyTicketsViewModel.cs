/*
 * Backs a support ticket list screen with in-memory filtering. Prepare puts an id-0 "All" entry
 * into each picker, and Initialize then loads tickets from the support service and categories and
 * states from their repositories behind a loading dialog. Two lists hold tickets: allTickets keeps
 * the loaded set, and the bound MyTickets collection is rebuilt from it before every filter run
 * and on clear. ApplyFilter chains word, category, state and date stages over that rebuilt list.
 * ClearFilter resets every filter input and restores the full list, newest first. Selecting a
 * ticket navigates to the details screen with that ticket as the argument.
 */
namespace RalraVan.Gestion.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using RalraVan.Gestion.Core.Commands;
    using RalraVan.Gestion.Core.Extensions;
    using RalraVan.Gestion.Core.Helpers;
    using RalraVan.Gestion.Core.Models;
    using RalraVan.Gestion.Core.NavigationArgs;
    using RalraVan.Gestion.Core.Repositories;
    using RalraVan.Gestion.Core.Services;
    using Xamarin.Essentials;

    /// <summary>
    /// Tickets are loaded in Initialize, and every filter below works on that loaded set in memory
    /// without calling the service again.
    /// </summary>
    public class MyTicketsViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly ISupportService supportTicketsService;
        private readonly ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository;
        private readonly ISupportNoveltyStateRepository supportNoveltyStateRepository;
        private readonly ITranslatorHelper translatorHelper;
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// True only while ClearFilter runs, including its one-second delay. While it is set,
        /// ApplyFilter returns without touching the list.
        /// </summary>
        private bool isFromClean = false;

        /// <summary>
        /// Every ticket from the load, in the order the service returned them. ClearTicketsFilter
        /// copies this back into MyTickets before each filter run.
        /// </summary>
        private List<SupportTicket> allTickets = new List<SupportTicket>();
        /// <summary>
        /// The displayed tickets. The code clears and refills this collection in place rather than
        /// replacing it.
        /// </summary>
        private ObservableCollection<SupportTicket> myTickets = new ObservableCollection<SupportTicket>();
        private SupportTicket supportTicketSelected;
        private ObservableCollection<SupportNoveltyCategory> supportCategories = new ObservableCollection<SupportNoveltyCategory>();
        private SupportNoveltyCategory supportCategorySelected;
        private ObservableCollection<SupportNoveltyState> supportStates = new ObservableCollection<SupportNoveltyState>();
        private SupportNoveltyState supportStateSelected;
        private string descriptionDetailFilter;
        /// <summary>
        /// Both dates start at the current time. ClearFilter and switching FilterDate off set them
        /// to today's midnight. The filters compare only the Date part, so the time of day never
        /// matters.
        /// </summary>
        private DateTime fromDate = DateTime.Now;
        private DateTime toDate = DateTime.Now;
        private bool hasFilter = true;
        private bool filterExtended;
        private bool filterDate;
        private bool makeMultiSelect = false;
        private SandboxedCommand<SupportTicket> openTicketDetailsCommand;
        private SandboxedCommand applyFilterCommand;
        private SandboxedCommand clearFilterCommand;
        private UnsafeSandboxedCommand goBackCommand;
        private MvxCommand showExtendedFilterCommand;

        public MyTicketsViewModel(
            IMvxNavigationService navigationService,
            ISupportService supportTicketsService,
            ISupportNoveltyCategoryRepository supportNoveltyCategoryRepository,
            ISupportNoveltyStateRepository supportNoveltyStateRepository,
            ITranslatorHelper translatorHelper,
            IUserDialogs userDialogs)
        {
            this.navigationService = navigationService;
            this.supportTicketsService = supportTicketsService;
            this.supportNoveltyCategoryRepository = supportNoveltyCategoryRepository;
            this.supportNoveltyStateRepository = supportNoveltyStateRepository;
            this.translatorHelper = translatorHelper;
            this.userDialogs = userDialogs;
        }

        public ObservableCollection<SupportTicket> MyTickets
        {
            get => myTickets;

            private set
            {
                if (Equals(MyTickets, value))
                {
                    return;
                }

                myTickets = value;

                RaisePropertyChanged(() => MyTickets);
            }
        }

        public ObservableCollection<SupportNoveltyCategory> SupportCategories
        {
            get => supportCategories;

            private set
            {
                if (Equals(SupportCategories, value))
                {
                    return;
                }

                supportCategories = value;

                RaisePropertyChanged(() => SupportCategories);
            }
        }

        /// <summary>
        /// Null means ApplyFilter skips the category stage. The id-0 entry means "All", which keeps
        /// the current result.
        /// </summary>
        public SupportNoveltyCategory SupportCategorySelected
        {
            get => supportCategorySelected;

            set
            {
                if (Equals(supportCategorySelected, value))
                {
                    return;
                }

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
                {
                    return;
                }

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
                {
                    return;
                }

                supportStateSelected = value;

                RaisePropertyChanged(() => SupportStateSelected);
            }
        }

        /// <summary>
        /// Space-separated words. Each word must appear in a ticket's description or remarks for
        /// the ticket to pass.
        /// </summary>
        public string DescriptionDetailFilter
        {
            get => descriptionDetailFilter;

            set
            {
                if (string.Equals(descriptionDetailFilter, value, StringComparison.Ordinal))
                {
                    return;
                }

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
                {
                    return;
                }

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
                {
                    return;
                }

                toDate = value;

                RaisePropertyChanged(() => ToDate);
            }
        }

        /// <summary>
        /// Looked up through the translator with the key "MyTickets" on every read.
        /// </summary>
        public string Title => translatorHelper.GetString("MyTickets");

        public bool HasFilter
        {
            get => hasFilter;

            set
            {
                if (hasFilter == value)
                {
                    return;
                }

                hasFilter = value;

                RaisePropertyChanged(() => HasFilter);
            }
        }

        public bool FilterExtended
        {
            get => filterExtended;

            set
            {
                if (filterExtended == value)
                {
                    return;
                }

                filterExtended = value;

                RaisePropertyChanged(() => FilterExtended);
            }
        }

        public bool FilterDate
        {
            get => filterDate;

            set
            {
                if (filterDate == value)
                {
                    return;
                }

                filterDate = value;

                RaisePropertyChanged(() => FilterDate);
                RaisePropertyChanged(() => FilterDate);

                // Switching the date filter off resets both bounds to today, so switching it back
                // on starts from a one-day range on today.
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
                if (makeMultiSelect == value)
                {
                    return;
                }

                makeMultiSelect = value;

                RaisePropertyChanged(() => MakeMultiSelect);
            }
        }

        /// <summary>
        /// The installed app's version string, as reported by Xamarin.Essentials AppInfo.
        /// </summary>
        public string VersionNumber => AppInfo.VersionString;

        /// <summary>
        /// OpenTicketDetails sets this back to null after navigating. Because the setter ignores an
        /// equal value, this lets the same ticket be picked again.
        /// </summary>
        public SupportTicket SupportTicketSelected
        {
            get => supportTicketSelected;

            set
            {
                if (Equals(supportTicketSelected, value))
                {
                    return;
                }

                supportTicketSelected = value;

                RaisePropertyChanged(() => SupportTicketSelected);
            }
        }

        public SandboxedCommand<SupportTicket> OpenTicketDetailsCommand
        {
            get => openTicketDetailsCommand;

            private set
            {
                if (Equals(OpenTicketDetailsCommand, value))
                {
                    return;
                }

                openTicketDetailsCommand = value;

                RaisePropertyChanged(() => OpenTicketDetailsCommand);
            }
        }

        public SandboxedCommand ApplyFilterCommand
        {
            get => applyFilterCommand;

            private set
            {
                if (Equals(applyFilterCommand, value))
                {
                    return;
                }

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
                {
                    return;
                }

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
                {
                    return;
                }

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
                {
                    return;
                }

                showExtendedFilterCommand = value;

                RaisePropertyChanged(() => ShowExtendedFilterCommand);
            }
        }

        /// <summary>
        /// Each command wraps a private method of this class, except GoBackCommand, which closes
        /// this view model through the navigation service.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            OpenTicketDetailsCommand = new SandboxedCommand<SupportTicket>(async detail => await OpenTicketDetails(detail));
            ApplyFilterCommand = new SandboxedCommand(async () => await ApplyFilter());
            ClearFilterCommand = new SandboxedCommand(async () => await ClearFilter());
            GoBackCommand = new UnsafeSandboxedCommand(() => navigationService.Close(this));
            ShowExtendedFilterCommand = new MvxCommand(() => ShowExtendedFilter());
        }

        public override void Prepare()
        {
            base.Prepare();

            // These id-0 entries are added before Initialize appends the loaded ones, so "All"
            // stays first in both pickers. ApplyFilter treats id 0 as no narrowing.
            SupportCategories.Add(new SupportNoveltyCategory() { NoveltyCategoryId = 0, NoveltyCategoryName = translatorHelper.GetString("All").ToUpper() });
            SupportStates.Add(new SupportNoveltyState() { NoveltyStateId = 0, NoveltyStateName = translatorHelper.GetString("All").ToUpper() });
        }

        /// <summary>
        /// Loads tickets, then categories, then states while a loading dialog shows; the dialog is
        /// hidden even if a call throws.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            userDialogs.ShowLoading(translatorHelper.GetString("PleaseWait"));

            try
            {
                var supportTickets = await supportTicketsService.GetSupportTicketsAsync();

                // The display order is newest NoveltyDate first. allTickets keeps the service
                // order and is sorted again each time it is copied back.
                MyTickets.AddRange(supportTickets.OrderByDescending(t => t.NoveltyDate));
                allTickets = supportTickets;

                // Categories keep the repository's order, while states below are sorted by name.
                var categories = await GetSupportCategoriesFromDb();

                foreach (var category in categories)
                {
                    SupportCategories.Add(category);
                }

                var states = await GetSupportNoveltyStatesFromDb();

                foreach (var state in states.OrderBy(s => s.NoveltyStateName))
                {
                    SupportStates.Add(state);
                }

                // Raised once after the in-place adds, on top of the collection's own per-item
                // change events.
                await RaisePropertyChanged(() => SupportStates);
            }
            finally
            {
                userDialogs.HideLoading();
            }
        }

        private async Task OpenTicketDetails(SupportTicket detail)
        {
            // A null command parameter is ignored.
            if (detail == null)
            {
                return;
            }

            // Waits for the navigation to finish before clearing the selection.
            await this.navigationService.Navigate<TicketDetailsViewModel, TicketDetailsViewModelArgs>(new TicketDetailsViewModelArgs()
            {
                TicketDetails = detail
            });

            SupportTicketSelected = null;
        }

        /// <summary>
        /// Filters run in order: words, category, state, date, each narrowing the previous result.
        /// A null intermediate list means "no filter applied yet", so a stage starts from the full
        /// list only then; a filter that matched nothing leaves the later stages empty.
        /// </summary>
        private async Task ApplyFilter()
        {
            if (!isFromClean)
            {
                // Restores every ticket into MyTickets first. MultiWordFilter and the MyTickets
                // fallbacks below therefore read the full set, not the previous run's output.
                ClearTicketsFilter();

                List<SupportTicket> filteredTickets = null;

                if (!string.IsNullOrEmpty(DescriptionDetailFilter))
                {
                    // Example: "printer jam" keeps a ticket whose description holds "Printer" and
                    // whose remarks hold "jam", and drops a ticket that contains only "printer".
                    filteredTickets = MultiWordFilter(DescriptionDetailFilter);
                }

                if (SupportCategorySelected != null)
                {
                    if (SupportCategorySelected.NoveltyCategoryId == 0)
                    {
                        // "All" category keeps the word matches, or takes the full list when no
                        // words were given.
                        filteredTickets = filteredTickets == null ? MyTickets.ToList() : filteredTickets.ToList();
                    }
                    else
                    {
                        // Category names are compared exactly, case included. The state stage
                        // below ignores case.
                        filteredTickets = filteredTickets != null ? filteredTickets.Where(sc => sc.NoveltyCategoryName == SupportCategorySelected.NoveltyCategoryName).ToList() : MyTickets.Where(sc => sc.NoveltyCategoryName == SupportCategorySelected.NoveltyCategoryName).ToList();
                    }
                }

                if (SupportStateSelected != null)
                {
                    // The state "All" behaves like the category "All" above: a null result becomes
                    // the full list, and a non-null result is kept as it is.
                    if (SupportStateSelected.NoveltyStateId == 0)
                    {
                        filteredTickets = filteredTickets == null ? MyTickets.ToList() : filteredTickets.ToList();
                    }
                    else
                    {
                        // Compared case-insensitively after ToLower, so a state named "Open"
                        // matches tickets whose state name is "OPEN".
                        filteredTickets = filteredTickets != null ? filteredTickets.Where(cs => cs.NoveltyStateName.ToLower() == SupportStateSelected.NoveltyStateName.ToLower()).ToList() : MyTickets.Where(cs => cs.NoveltyStateName.ToLower() == SupportStateSelected.NoveltyStateName.ToLower()).ToList();
                    }
                }

                if (FilterDate)
                {
                    // Filters the current result when words, a category or a state were given, even
                    // if that result is empty; otherwise the full list. Bounds are inclusive by calendar
                    // day: from 3rd to 5th keeps tickets on the 3rd, 4th and 5th. If From is later
                    // than To, nothing matches.
                    filteredTickets = filteredTickets != null
                        ? FromDate.Date == ToDate.Date ? filteredTickets.Where(mt => mt.NoveltyDate.Date == FromDate.Date).ToList() : filteredTickets.Where(mt => mt.NoveltyDate.Date >= FromDate.Date && mt.NoveltyDate.Date <= ToDate.Date).ToList()
                        : FromDate.Date == ToDate.Date ? MyTickets.Where(mt => mt.NoveltyDate.Date == FromDate.Date).ToList() : MyTickets.Where(mt => mt.NoveltyDate.Date >= FromDate.Date && mt.NoveltyDate.Date <= ToDate.Date).ToList();
                }

                // With no filter set at all, the list shows every ticket.
                if (filteredTickets == null)
                {
                    filteredTickets = MyTickets.ToList();
                }

                // Clearing and refilling keeps the same collection instance that the view is bound
                // to.
                MyTickets.Clear();

                // The filtered result is shown newest NoveltyDate first, the same order as after a
                // load or a clear.
                MyTickets.AddRange(filteredTickets.OrderByDescending(ft => ft.NoveltyDate));
                await RaisePropertyChanged(() => MyTickets);
            }
        }

        private async Task ClearFilter()
        {
            // Set first, so any ApplyFilter call during the steps below, including the delay,
            // returns without changing the list.
            isFromClean = true;
            // Turning FilterDate off resets both dates through its setter. The two date lines
            // after this repeat the reset for the case where the filter was already off, because
            // the setter then returns early.
            FilterDate = false;
            DescriptionDetailFilter = null;
            // Null selections make ApplyFilter skip the category and state stages entirely, unlike
            // the "All" entries, which the stages accept.
            SupportCategorySelected = null;
            SupportStateSelected = null;
            FromDate = DateTime.Today;
            ToDate = DateTime.Today;

            ClearTicketsFilter();

            // Keeps isFromClean true for one second before releasing it.
            await Task.Delay(1000);
            await RaisePropertyChanged(() => MyTickets);

            isFromClean = false;
        }

        private void ClearTicketsFilter()
        {
            // Rebuilds the list from allTickets in newest-first order, adding one ticket at a
            // time.
            MyTickets.Clear();

            foreach (var ticket in allTickets.OrderByDescending(t => t.NoveltyDate))
            {
                MyTickets.Add(ticket);
            }
        }

        private void ShowExtendedFilter() => FilterExtended = !FilterExtended;

        private List<SupportTicket> MultiWordFilter(string wordsToSearch)
        {
            // Lowercases the input and splits it on the space character only, dropping empty
            // pieces: "  a  b " gives "a" and "b". A filter made only of spaces passes the
            // IsNullOrEmpty check but yields no words. All over no words is true, so every ticket
            // then matches.
            var words = wordsToSearch.ToLower().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

#pragma warning disable CA1310 // Specify StringComparison
            // A ticket passes only if every word is a substring of its lowercased Description or
            // of its lowercased Remarks. Each word may match either field on its own.
            return MyTickets.Where(a => words.All(mt => a.Description.ToLower().Contains(mt) || a.Remarks.ToLower().Contains(mt))).ToList();
#pragma warning restore CA1310 // Specify StringComparison
        }

        /// <summary>
        /// Returns the repository's list as it comes. Initialize appends it after the "All" entry
        /// without sorting.
        /// </summary>
        private Task<List<SupportNoveltyCategory>> GetSupportCategoriesFromDb() => supportNoveltyCategoryRepository.GetAllSupportNoveltyCategories();

        private Task<List<SupportNoveltyState>> GetSupportNoveltyStatesFromDb() => supportNoveltyStateRepository.GetAllNoveltyStates();
    }
}
