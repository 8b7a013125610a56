/*
 * Exposes the async SQLite connection and a call that drops the tables.
 */
using SQLite;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    public interface ISQLiteAdapter
    {
        SQLiteAsyncConnection Connection { get; }
        Task DropTablesAsync();
    }
}
