/*
 * Looks up a localized string by key in this assembly's Strings resource, for the current UI
 * culture; an unknown key returns null.
 */
using System.Reflection;
using System.Resources;

namespace RalraVan.Gestion.Core.Helpers
{
    public class TranslatorHelper : ITranslatorHelper
    {
        public string GetString(string key)
        {
            var assembly = typeof(TranslatorHelper).GetTypeInfo().Assembly;
            ResourceManager resources = new ResourceManager("RalraVan.Gestion.Core.Resources.Strings", assembly);

            return resources.GetString(key);
        }
    }
}
