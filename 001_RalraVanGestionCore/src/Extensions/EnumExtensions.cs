/*
 * Gives an enum value's DescriptionAttribute text, LocalizedName included, or else the value's
 * name.
 */
using System;
using System.ComponentModel;

namespace RalraVan.Gestion.Core.Extensions
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            // An undefined value or a combined flags value has no matching field, so this line
            // throws.
            DescriptionAttribute[] attributes =
                (DescriptionAttribute[])value.GetType().GetField(value.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;

            return value.ToString();
        }
    }
}
