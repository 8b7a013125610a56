/*
 * Tests two objects for equality by one identifying property instead of by reference.
 */
namespace RalraVan.Gestion.Core.Models
{
    public interface IComparableByUniqueProperty
    {
        bool EqualsByUniqueProperty(IComparableByUniqueProperty compareTo);
    }
}
