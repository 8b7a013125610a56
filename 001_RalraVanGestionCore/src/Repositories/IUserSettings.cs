/*
 * Keeps the current user's id as a settable long.
 */
namespace RalraVan.Gestion.Core.Repositories
{
    public interface IUserSettings
    {
        long CurrentUserId { get; set; }
    }
}
