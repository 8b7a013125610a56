/*
 * Notification kinds; Info, the only member, is also the default value.
 */
namespace RalraVan.Gestion.Core.Enums
{
    public enum NotificationType
    {
        Info
    }
}
