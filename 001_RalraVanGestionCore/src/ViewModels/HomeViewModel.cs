/*
 * Drives the home screen by building a menu of items, each pairing an icon name and a title from
 * Strings with a command that navigates to one feature screen. It also exposes one command
 * property per destination for direct binding. The constructor fills MenuItems with eleven
 * entries, then removes the two appointment entries by title, leaving nine. Initialize shows the
 * stored username as ClientName. Every navigation goes through a private Open method that awaits
 * IMvxNavigationService, and OpenOrders first awaits a delete on the shopping items repository.
 */
using System.Collections.ObjectModel;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Refit;
using RalraVan.Gestion.Core.Commands;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.NavigationArgs;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Services;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Resources;
using System.Linq;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.ViewModels.Turnos;
using System.Collections.Generic;
using RalraVan.Gestion.Core.ViewModels.Security;

namespace RalraVan.Gestion.Core.ViewModels
{
    /// <summary>
    /// Menu entries wrap navigation in OneTapButtonCommand, while the bindable command properties
    /// use UnsafeSandboxedCommand, so the same destination can be reached through two differently
    /// wrapped commands.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IAppSettings appSettings;
        /// <summary>
        /// Used only by OpenOrders, which deletes through it before navigating to the orders
        /// screen.
        /// </summary>
        private readonly IProductShopingItemsListRepository productShopingItemsListRepository;

        /// <summary>
        /// Set once in the constructor through the private setter. Later changes happen by removing
        /// items from this same collection, which notifies through ObservableCollection rather than
        /// through the MenuItems property.
        /// </summary>
        private ObservableCollection<HomeMenuItem> menuItems;
        private string clientName;
        private SandboxedCommand syncCommand;

        /// <summary>
        /// One backing field per destination; InitializeCommands assigns each of them once.
        /// </summary>
        private UnsafeSandboxedCommand openProductsCommand;
        private UnsafeSandboxedCommand openOrdersCommand;
        private UnsafeSandboxedCommand openMyOrdersCommand;
        private UnsafeSandboxedCommand openTicketRequestCommand;
        private UnsafeSandboxedCommand openMyTicketsCommand;
        private UnsafeSandboxedCommand openMyPendingsCommand;
        private UnsafeSandboxedCommand openCurrentAccountsCommand;
        private UnsafeSandboxedCommand openPendingVouchersCommand;
        private UnsafeSandboxedCommand openConfigurationsCommand;
        private UnsafeSandboxedCommand nuevoTurnoCommand;
        private UnsafeSandboxedCommand misTurnosCommand;
        private UnsafeSandboxedCommand openSecurityCommand;

        public HomeViewModel(
          IMvxNavigationService navigationService,
          IAppSettings appSettings,
          IProductShopingItemsListRepository productShopingItemsListRepository)
        {
            this.navigationService = navigationService;
            this.appSettings = appSettings;
            this.productShopingItemsListRepository = productShopingItemsListRepository;

            // Each menu command lambda only calls a private Open method, so tapping a menu item
            // and invoking the matching Open...Command property run the same navigation code.
            MenuItems =
                new ObservableCollection<HomeMenuItem>
                {
                    new HomeMenuItem
                    {
                        Icon = "ic_request_ticket",
                        Title = Strings.NewTicket,
                        Command =
                            new OneTapButtonCommand(() => OpenTicketRequest())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_my_tickets",
                        Title = Strings.MyTickets,
                        Command =
                            new OneTapButtonCommand(() => OpenMyTickets())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_new_order",
                        Title = Strings.NewOrder,
                        Command =
                            new OneTapButtonCommand(() => OpenOrders())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_pending_vouchers",
                        Title = Strings.MyOrders,
                        Command =
                            new OneTapButtonCommand(() => OpenMyOrders())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_current_account",
                        Title = Strings.CurrentAccount,
                        Command =
                            new OneTapButtonCommand(() => OpenCurrentAccounts())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_pending_vouchers",
                        Title = Strings.PendingVouchers,
                        Command =
                            new OneTapButtonCommand(() => OpenPendingVouchers())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_products",
                        Title = Strings.Products,
                        Command =
                            new OneTapButtonCommand(() => OpenProducts())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_config",
                        Title = Strings.Config,
                        Command =
                            new OneTapButtonCommand(() => OpenConfigurations())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_my_pendings",
                        Title = Strings.MyPendings,
                        Command =
                            new OneTapButtonCommand(() => OpenMyPendings())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_allevex_nuevo_turno",
                        Title = Strings.NewAppointment,
                        Command =
                            new OneTapButtonCommand(() => OpenNuevoTurno())
                    },
                    new HomeMenuItem
                    {
                        Icon = "ic_allevex_mis_turnos",
                        Title = Strings.MyAppointments,
                        Command =
                            new OneTapButtonCommand(() => OpenMisTurnos())
                    }
                };

            // Items are matched by title rather than by command, so these strings must equal the
            // Title values set above exactly. With both matching, the menu drops from 11 entries
            // to 9.
            var itemsDisabled = new List<string>
            {
                Strings.NewAppointment,
                Strings.MyAppointments
            };

            // Has to run after MenuItems is filled above; if it ran earlier there would be nothing
            // to remove.
            RemoveItemsByConfig(itemsDisabled);
        }

        /// <summary>
        /// Builds twelve command properties, one per private navigation method. They include
        /// OpenSecurityCommand, whose target has no menu entry, and the two appointment commands,
        /// whose menu entries the constructor removed.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            OpenProductsCommand = new UnsafeSandboxedCommand(() => OpenProducts());
            OpenOrdersCommand = new UnsafeSandboxedCommand(() => OpenOrders());
            OpenMyOrdersCommand = new UnsafeSandboxedCommand(() => OpenMyOrders());
            OpenTicketRequestCommand = new UnsafeSandboxedCommand(() => OpenTicketRequest());
            OpenMyTicketsCommand = new UnsafeSandboxedCommand(() => OpenMyTickets());
            OpenMyPendingsCommand = new UnsafeSandboxedCommand(() => OpenMyPendings());
            OpenCurrentAccountsCommand = new UnsafeSandboxedCommand(() => OpenCurrentAccounts());
            OpenPendingVouchersCommand = new UnsafeSandboxedCommand(() => OpenPendingVouchers());
            OpenConfigurationsCommand = new UnsafeSandboxedCommand(() => OpenConfigurations());
            NuevoTurnoCommand = new UnsafeSandboxedCommand(() => OpenNuevoTurno());
            MisTurnosCommand = new UnsafeSandboxedCommand(() => OpenMisTurnos());
            OpenSecurityCommand = new UnsafeSandboxedCommand(() => OpenSecurity());
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Read after the base initialization finishes; until then ClientName is null.
            ClientName = appSettings.Username;
        }

        public ObservableCollection<HomeMenuItem> MenuItems
        {
            get => menuItems;
            private set
            {
                // Compares through the getter, which returns the same field, so assigning the
                // current collection again is a no-op.
                if (Equals(MenuItems, value))
                    return;

                menuItems = value;
                RaisePropertyChanged();
            }
        }

        public string ClientName
        {
            get => clientName;
            set
            {
                // Ordinal and case-sensitive: a username differing only in letter case counts as a
                // change and raises PropertyChanged.
                if (string.Equals(clientName, value, StringComparison.Ordinal))
                    return;

                clientName = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read from AppInfo on every get, with no backing field and no PropertyChanged
        /// notification.
        /// </summary>
        public string VersionNumber => AppInfo.VersionString;

        public SandboxedCommand SyncCommand
        {
            get => syncCommand;
            private set
            {
                if (Equals(syncCommand, value))
                    return;

                syncCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Every command property follows this pattern: the private setter ignores an equal value
        /// and otherwise raises PropertyChanged, so bindings pick up the new command.
        /// </summary>
        public UnsafeSandboxedCommand OpenProductsCommand
        {
            get => openProductsCommand;
            private set
            {
                if (Equals(openProductsCommand, value))
                    return;

                openProductsCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenOrdersCommand
        {
            get => openOrdersCommand;
            private set
            {
                if (Equals(openOrdersCommand, value))
                    return;

                openOrdersCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenMyOrdersCommand
        {
            get => openMyOrdersCommand;
            private set
            {
                if (Equals(openMyOrdersCommand, value))
                    return;

                openMyOrdersCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenTicketRequestCommand
        {
            get => openTicketRequestCommand;
            private set
            {
                if (Equals(openTicketRequestCommand, value))
                    return;

                openTicketRequestCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenMyTicketsCommand
        {
            get => openMyTicketsCommand;
            private set
            {
                if (Equals(openMyTicketsCommand, value))
                    return;

                openMyTicketsCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenMyPendingsCommand
        {
            get => openMyPendingsCommand;
            private set
            {
                if (Equals(openMyPendingsCommand, value))
                    return;

                openMyPendingsCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenCurrentAccountsCommand
        {
            get => openCurrentAccountsCommand;
            private set
            {
                if (Equals(openCurrentAccountsCommand, value))
                    return;

                openCurrentAccountsCommand = value;
                RaisePropertyChanged();
            }
        }

        public UnsafeSandboxedCommand OpenPendingVouchersCommand
        {
            get => openPendingVouchersCommand;
            private set
            {
                if (Equals(openPendingVouchersCommand, value))
                    return;

                openPendingVouchersCommand = value;
                RaisePropertyChanged();
            }
        }
        public UnsafeSandboxedCommand OpenConfigurationsCommand
        {
            get => openConfigurationsCommand;
            private set
            {
                if (Equals(openConfigurationsCommand, value))
                    return;

                openConfigurationsCommand = value;
                RaisePropertyChanged();
            }
        }
        public UnsafeSandboxedCommand NuevoTurnoCommand
        {
            get => nuevoTurnoCommand;
            private set
            {
                if (Equals(nuevoTurnoCommand, value))
                    return;

                nuevoTurnoCommand = value;
                RaisePropertyChanged();
            }
        }
        public UnsafeSandboxedCommand MisTurnosCommand
        {
            get => misTurnosCommand;
            private set
            {
                if (Equals(misTurnosCommand, value))
                    return;

                misTurnosCommand = value;
                RaisePropertyChanged();
            }
        }
        public UnsafeSandboxedCommand OpenSecurityCommand
        {
            get => openSecurityCommand;
            private set
            {
                if (Equals(openSecurityCommand, value))
                    return;

                openSecurityCommand = value;
                RaisePropertyChanged();
            }
        }

        private async Task OpenProducts()
        {
            await navigationService.Navigate<ProductsViewModel>();
        }

        private async Task OpenOrders()
        {
            // The delete is awaited first, so it completes before the orders screen opens. If it
            // throws, the navigation below does not run.
            await productShopingItemsListRepository.DeleteItemAsync();

            // The only navigation in this class that passes arguments; IsNew is set to true on
            // OrdersRootViewModelArgs.
            await navigationService.Navigate<OrdersRootViewModel, OrdersRootViewModelArgs>(new OrdersRootViewModelArgs
            {
                IsNew = true,
            });
        }

        private async Task OpenMyOrders()
        {
            await navigationService.Navigate<OrdersListViewModel>();
        }

        private async Task OpenTicketRequest()
        {
            await navigationService.Navigate<TicketRequestViewModel>();
        }

        private async Task OpenMyTickets()
        {
            await navigationService.Navigate<MyTicketsViewModel>();
        }

        private async Task OpenMyPendings()
        {
            await navigationService.Navigate<MyPendingsViewModel>();
        }

        private async Task OpenCurrentAccounts()
        {
            await navigationService.Navigate<CurrentAccountViewModel>();
        }

        /// <summary>
        /// Opens OpenVouchersViewModel, the destination of the menu item titled PendingVouchers.
        /// </summary>
        private async Task OpenPendingVouchers()
        {
            await navigationService.Navigate<OpenVouchersViewModel>();
        }

        /// <summary>
        /// Opens ConfigViewModel, whose Prepare loads the saved day count and the device id.
        /// </summary>
        private async Task OpenConfigurations()
        {
            await navigationService.Navigate<ConfigViewModel>();
        }

        private async Task OpenSecurity()
        {
            // Reached only through OpenSecurityCommand; no menu item calls this method.
            await navigationService.Navigate<Security.SecurityViewModel>();
        }

        private async Task OpenNuevoTurno()
        {
            // Reachable through NuevoTurnoCommand even though the constructor removes its menu
            // entry.
            await navigationService.Navigate<NuevoTurnoViewModel>();
        }
        private async Task OpenMisTurnos()
        {
            // Likewise reachable only through MisTurnosCommand once its menu entry has been
            // removed.
            await navigationService.Navigate<MisTurnosViewModel>();
        }
        /// <summary>
        /// For each title, FirstOrDefault picks the first item with exactly that title, or null if
        /// none matches. Removing null or an absent item returns false and changes nothing, so an
        /// unknown title is skipped silently. Only one item is removed per listed title, so if a
        /// title appeared twice in the menu, its later occurrence would remain.
        /// </summary>
        private void RemoveItemsByConfig(IEnumerable<string> titlesToRemove)
        {
            foreach (var title in titlesToRemove)
            {
                // Each successful Remove raises CollectionChanged on MenuItems, so a view already
                // bound to the collection would see the entry disappear.
                MenuItems.Remove(MenuItems.FirstOrDefault(mi => mi.Title == title));
            }
        }
    }
}
