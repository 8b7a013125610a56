/*
 * Prepares the database on a given async SQLite connection.
 */
using SQLite;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Helpers
{
    public interface ISQLiteMigrationHelper
    {
        Task InitializeDatabase(SQLiteAsyncConnection connection);
    }
}
