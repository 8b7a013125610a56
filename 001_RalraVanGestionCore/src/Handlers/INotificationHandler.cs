/*
 * Shows notifications either with an id, default 0, that Cancel removes, or with a type.
 */
namespace RalraVan.Gestion.Core.Handlers
{
    public interface INotificationHandler
    {
        void Show(string title, string body, int id = 0);

        void Show(string title, string body, Enums.NotificationType notificationType);

        void Cancel(int id);
    }
}
