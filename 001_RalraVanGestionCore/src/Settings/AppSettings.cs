/*
 * Persists user and app settings in Xamarin.Essentials Preferences. Each property reads and writes
 * straight through to the store on every access, with no caching. Every key is the property's own
 * name taken from nameof, so renaming a property leaves the old value behind under the former key,
 * and the renamed property reads as its default. Clear and ClearValue remove entries from the same
 * store.
 */
namespace RalraVan.Gestion.Core.Settings
{
    public class AppSettings : IAppSettings, Repositories.IUserSettings
    {
        /// <summary>
        /// Reads 0 until a value has been set.
        /// </summary>
        public long CurrentUserId
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(CurrentUserId), default(long));
            set => Xamarin.Essentials.Preferences.Set(nameof(CurrentUserId), value);
        }

        public string CurrentDeviceId
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(CurrentDeviceId), default(string));
            set => Xamarin.Essentials.Preferences.Set(nameof(CurrentDeviceId), value);
        }

        public string Username
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(Username), default(string));
            set => Xamarin.Essentials.Preferences.Set(nameof(Username), value);
        }

        public string TicketInterlocutor
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(TicketInterlocutor), default(string));
            set => Xamarin.Essentials.Preferences.Set(nameof(TicketInterlocutor), value);
        }

        public bool IsLoggedIn
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(IsLoggedIn), false);
            set => Xamarin.Essentials.Preferences.Set(nameof(IsLoggedIn), value);
        }

        public bool KeepLoggedIn
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(KeepLoggedIn), false);
            set => Xamarin.Essentials.Preferences.Set(nameof(KeepLoggedIn), value);
        }

        /// <summary>
        /// The three zipped flags and the one below read false when never set. Each write persists
        /// at once, so a flag left true stays true after a restart.
        /// </summary>
        public bool GetProductsZipped
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(GetProductsZipped), false);
            set => Xamarin.Essentials.Preferences.Set(nameof(GetProductsZipped), value);
        }

        public bool GetSupportNoveltyCategoriesZipped
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(GetSupportNoveltyCategoriesZipped), false);
            set => Xamarin.Essentials.Preferences.Set(nameof(GetSupportNoveltyCategoriesZipped), value);
        }

        public bool GetWorkItemsZipped
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(GetWorkItemsZipped), false);
            set => Xamarin.Essentials.Preferences.Set(nameof(GetWorkItemsZipped), value);
        }

        public bool ProductsAreBeingSaved
        {
            get => Xamarin.Essentials.Preferences.Get(nameof(ProductsAreBeingSaved), false);
            set => Xamarin.Essentials.Preferences.Set(nameof(ProductsAreBeingSaved), value);
        }

        // Cantidad de días que se guardarán los tickets completados
        public int AmountOfCompletedTicketsDays
        {
            // When no value was ever set, the getter returns 180 without storing it. Changing this
            // default therefore changes the value for every install that never wrote one.
            get => Xamarin.Essentials.Preferences.Get(nameof(AmountOfCompletedTicketsDays), 180);
            set => Xamarin.Essentials.Preferences.Set(nameof(AmountOfCompletedTicketsDays), value);
        }

        public void Clear()
        {
            // Wipes the whole default Preferences store, not just the keys above.
            Xamarin.Essentials.Preferences.Clear();
        }

        public void ClearValue(string key)
        {
            // Keys are property names, so ClearValue(nameof(Username)) makes Username read null
            // again.
            Xamarin.Essentials.Preferences.Remove(key);
        }
    }
}
