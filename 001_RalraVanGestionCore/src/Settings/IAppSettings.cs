/*
 * Declares read-write access to locally stored user, device, login and data-download settings,
 * plus Clear, and ClearValue, which removes a value by its string key.
 */
namespace RalraVan.Gestion.Core.Settings
{
    /// <summary>
    ///     Anti-corruption layer for local storage settings
    /// </summary>
    public interface IAppSettings
    {
        long CurrentUserId { get; set; }
        string CurrentDeviceId { get; set; }

        /// <summary>
        ///     Login
        /// </summary>
        string Username { get; set; }
        string TicketInterlocutor { get; set; }
        bool IsLoggedIn { get; set; }
        bool KeepLoggedIn { get; set; }

        /// <summary>
        /// There is one flag per data set, so each can be fetched zipped or not independently.
        /// </summary>
        bool GetProductsZipped { get; set; }
        bool GetSupportNoveltyCategoriesZipped { get; set; }
        bool GetWorkItemsZipped { get; set; }

        bool ProductsAreBeingSaved { get; set; }
        int AmountOfCompletedTicketsDays { get; set; }

        void Clear();
        void ClearValue(string key);
    }
}
