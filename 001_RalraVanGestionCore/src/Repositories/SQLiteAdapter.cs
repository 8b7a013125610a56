/*
 * Opens the app's SQLite database file in the documents folder and hands the connection to the
 * migration helper, once when the adapter is built and again after the tables are dropped. The
 * constructor blocks until that first pass ends, so Connection is set before any caller gets the
 * adapter. DropTablesAsync reuses that same connection and does not open a new one.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RalraVan.Gestion.Core.Extensions;
using RalraVan.Gestion.Core.Helpers;
using RalraVan.Gestion.Core.Models;
using RalraVan.Gestion.Core.Models.Support;
using SQLite;
using Xamarin.Forms;

namespace RalraVan.Gestion.Core.Repositories
{
    public class SQLiteAdapter : ISQLiteAdapter
    {
        /// <summary>
        /// Assigned only in OpenConnectionAsync; the blocking constructor ensures it is set before
        /// the adapter is handed out.
        /// </summary>
        public SQLiteAsyncConnection Connection { get; private set; }

        private const string DATABASE_NAME = "RalraVanGestion.db3";

        private readonly ISQLiteMigrationHelper sqliteMigrationHelper;

        public SQLiteAdapter(ISQLiteMigrationHelper sqliteMigrationHelper)
        {
            this.sqliteMigrationHelper = sqliteMigrationHelper;
            // The connection is opened and its tables set up before the constructor returns, so a
            // query made right after finds them. It runs off the caller's thread, so no await in it
            // waits for a thread that is blocked here.
            Task.Run(OpenConnectionAsync).Wait();
        }

        private async Task InitializeAsync()
        {
            await this.sqliteMigrationHelper.InitializeDatabase(Connection);
        }

        /// <summary>
        /// Drops the eight model tables concurrently. Once every drop has completed, it runs the
        /// migration helper's initialization again on the same connection.
        /// </summary>
        public async Task DropTablesAsync()
        {
            await Task.WhenAll(
                Connection.DropTableAsync<SupportNoveltyCategory>(),
                Connection.DropTableAsync<SupportNoveltyState>(),
                Connection.DropTableAsync<SupportNovelty>(),
                Connection.DropTableAsync<Product>(),
                Connection.DropTableAsync<WorkItem>(),
                Connection.DropTableAsync<Order>(),
                Connection.DropTableAsync<OrdersList>(),
                Connection.DropTableAsync<CurrentAccount>()).ConfigureAwait(false);

            await InitializeAsync().ConfigureAwait(false);
        }

        private async Task OpenConnectionAsync()
        {
            // Create makes the file if it does not exist, and FullMutex opens it in serialized
            // threading mode. The final false stores DateTime values as text rather than as ticks.
            Connection = new SQLiteAsyncConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), DATABASE_NAME), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, false);

            await InitializeAsync().ConfigureAwait(false);
        }
    }
}
