/*
 * Sets up the core's dependency container at startup and names the class that picks the first
 * screen. A scan first registers types whose names end in one of the convention suffixes against
 * their interfaces. Chosen services are then registered by hand: most as lazy singletons, the two
 * HTTP clients built on the spot, and the SQLite repositories as a fresh instance per resolve.
 * Finally AppStart is set as the start object.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Json;
using RalraVan.Gestion.Core.Settings;
using RalraVan.Gestion.Core.ApiClients;
using RalraVan.Gestion.Core.SecureRepository;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Repositories;
using RalraVan.Gestion.Core.Providers;
using RalraVan.Gestion.Core.Models.Support;
using RalraVan.Gestion.Core.Sandbox;

namespace RalraVan.Gestion.Core
{
    public class App : MvxApplication
    {
        /// <summary>
        /// Name suffixes for the scan: a creatable class FooService implementing IFooService would
        /// be registered as a lazy singleton under IFooService.
        /// </summary>
        readonly List<string> conventionTags = new List<string>
        {
            "Helper", "Settings", "Repository", "Provider", "Service"
        };

        public override void Initialize()
        {
            var creatableTypes = CreatableTypes();

            conventionTags.ForEach(conv =>
             {
                 creatableTypes.EndingWith(conv).AsInterfaces().RegisterAsLazySingleton();
             });

            // Lazy singletons are built on first resolve and then shared by every consumer.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppSettings, AppSettings>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IApiExceptionManager, ApiExceptionManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IErrorCodesManager, ErrorCodesManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IProviderFactory, ProviderFactory>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IServiceSandbox, ServiceSandBox>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISecureStorageRepository, SecureStorageRepository>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ISQLiteAdapter, SQLiteAdapter>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxJsonConverter, MvxJsonConverter>();

            // These two are constructed here rather than on first resolve, so their constructor
            // dependencies must already be resolvable at this point.
            Mvx.IoCProvider.ConstructAndRegisterSingleton(typeof(AppHttpClient));
            Mvx.IoCProvider.ConstructAndRegisterSingleton(typeof(TurnosHttpClient));

            // RegisterType hands out a new BaseSQLiteRepository for each resolve, so no repository
            // instance is shared between consumers.
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<SupportNoveltyCategory>, BaseSQLiteRepository<SupportNoveltyCategory>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<SupportNoveltyState>, BaseSQLiteRepository<SupportNoveltyState>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<SupportNovelty>, BaseSQLiteRepository<SupportNovelty>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<Product>, BaseSQLiteRepository<Product>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<WorkItem>, BaseSQLiteRepository<WorkItem>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<Order>, BaseSQLiteRepository<Order>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<OrdersList>, BaseSQLiteRepository<OrdersList>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<CurrentAccount>, BaseSQLiteRepository<CurrentAccount>>();
            Mvx.IoCProvider.RegisterType<ISQLiteRepository<ProductShopingItemsList>, BaseSQLiteRepository<ProductShopingItemsList>>();
            
            // The factory defers reading UserDialogs.Instance until IUserDialogs is first
            // resolved.
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            RegisterCustomAppStart<AppStart>();
        }
    }
}
