/*
 * Returns the localized text stored under a key.
 */
namespace RalraVan.Gestion.Core.Helpers
{
    public interface ITranslatorHelper
    {
        string GetString(string key);
    }
}
