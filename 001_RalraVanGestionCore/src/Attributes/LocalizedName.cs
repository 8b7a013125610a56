/*
 * Supplies a DescriptionAttribute text that is looked up in a resource file on each access, so
 * EnumExtensions.GetDescription returns the localized name. A missing or empty entry for key
 * "Save" shows as "[[Save]]".
 */
using System.ComponentModel;
using System.Resources;

namespace RalraVan.Gestion.Core.Attributes
{
    public class LocalizedName : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;

        public LocalizedName(string resourceKey, System.Type resourceType)
        {
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                string displayName = _resource.GetString(_resourceKey);
                return string.IsNullOrEmpty(displayName)
                    ? string.Format("[[{0}]]", _resourceKey)
                    : displayName;
            }
        }
    }
}
