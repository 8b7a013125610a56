/*
 * Holds one replaceable shared object of reference type T.
 */
namespace RalraVan.Gestion.Core.Models.UniversalObject
{
    public interface IUniversalObjectWrapperSingleton<T> where T : class
    {
        T UniversalObject { get; set; }
    }
}
