/*
 * Chooses between API-backed and local implementations of each provider interface by the device's
 * current network state. The constructor fills a map keyed by provider interface and connection
 * type, whose values are the interface types to resolve. Create builds that key, looks it up and
 * resolves the stored type through the MvvmCross IoC container. Connectivity is read on each
 * Create call, so repeated calls can return different implementations as the network changes.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using Xamarin.Essentials;

namespace RalraVan.Gestion.Core.Providers
{
    public class ProviderFactory : IProviderFactory
    {
        /// <summary>
        /// Each registered provider gets exactly two entries, Connected to its API interface and
        /// Disconnected to its local one. Dictionary.Add throws on a duplicate key, so registering
        /// a provider twice fails in the constructor.
        /// </summary>
        readonly Dictionary<KeyValuePair<Type, ConnectionType>, Type> providersByConnectionType
            = new Dictionary<KeyValuePair<Type, ConnectionType>, Type>();

        public ProviderFactory()
        {
            AddProviderByConnectionType<IAuthenticationProvider, IAuthenticationApiProvider, IAuthenticationLocalProvider>();
            AddProviderByConnectionType<ISupportProvider, ISupportApiProvider, ISupportLocalProvider>();
            AddProviderByConnectionType<IProductsProvider, IProductsApiProvider, IProductsLocalProvider>();
            AddProviderByConnectionType<IAccountProvider, IAccountApiProvider, IAccountLocalProvider>();
            AddProviderByConnectionType<ISecurityProvider, ISecurityApiProvider, ISecurityLocalProvider>();
            AddProviderByConnectionType<ITurnosProvider, ITurnosApiProvider, ITurnosLocalProvider>();
        }

        ConnectionType ConnectionMode
        {
            get
            {
                // Any state other than full internet access, such as ConstrainedInternet, Local or
                // None, counts as disconnected.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return ConnectionType.Disconnected;
                }

                return ConnectionType.Connected;
            }
        }

        public virtual T Create<T>(bool localProvider = false)
        {
            // Passing localProvider as true skips the connectivity check; for example
            // Create<IProductsProvider>() while offline resolves IProductsLocalProvider.
            var searchKey = new KeyValuePair<Type, ConnectionType>(typeof(T), localProvider ? ConnectionType.Disconnected : ConnectionMode);
            if (!providersByConnectionType.TryGetValue(searchKey, out var type))
            {
                // Only the six interfaces registered in the constructor have entries; any other T
                // ends up here.
                throw new KeyNotFoundException("The type " + typeof(T).FullName + " is not configured in the ProviderFactory");
            }

            // The cast throws InvalidCastException if the resolved object does not implement T.
            return (T)Mvx.IoCProvider.Resolve(type);
        }

        void AddProviderByConnectionType<TProvider, TApiProvider, TLocalProvider>()
        {
            providersByConnectionType.Add(new KeyValuePair<Type, ConnectionType>(typeof(TProvider), ConnectionType.Connected),
                typeof(TApiProvider));
            providersByConnectionType.Add(new KeyValuePair<Type, ConnectionType>(typeof(TProvider), ConnectionType.Disconnected),
                typeof(TLocalProvider));
        }
    }
}
