/*
 * Extends the object wrapper with a call that announces changes to the held object.
 */
namespace RalraVan.Gestion.Core.Models.UniversalObject
{
    public interface IUniversalObjectNotifyWrapperSingleton<T> : IUniversalObjectWrapperSingleton<T> where T : class
    {
        void PublishUniversalObjectChanges();
    }
}
