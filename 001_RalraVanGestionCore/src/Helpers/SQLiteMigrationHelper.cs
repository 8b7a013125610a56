using RalraVan.Gestion.Core.Models;
using SQLite;
using System;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Helpers
{
    public class SQLiteMigrationHelper : ISQLiteMigrationHelper
    {
        /// <summary>
        /// Current schema version. A new database reads user_version as 0, so the first run stamps
        /// it with 1.
        /// </summary>
        const int LAST_DATABASE_VERSION = 1;

        public async Task InitializeDatabase(SQLiteAsyncConnection connection)
        {
            // AutoIncPK makes integer primary keys auto-increment for every listed table.
            await connection.CreateTablesAsync(CreateFlags.AutoIncPK, typeof(SupportNoveltyCategory), typeof(SupportNoveltyState), typeof(Models.Support.SupportNovelty), typeof(Product), typeof(WorkItem), typeof(Order), typeof(OrdersList), typeof(CurrentAccount), typeof(ProductShopingItemsList)).ConfigureAwait(false);
            // SQLite turns foreign key enforcement off by default and the setting holds per
            // connection, so it is set on every open, outside a transaction, where SQLite would
            // ignore it.
            await connection.ExecuteAsync("PRAGMA foreign_keys = ON");
            await UpgradeDatabaseIfNecessary(connection);
        }

        public async Task UpgradeDatabaseIfNecessary(SQLiteAsyncConnection connection)
        {
            var dbVersion = await GetDatabaseVersion(connection);
            // Writes only when the stored version is lower. No schema steps run here; the version
            // number is simply raised to the latest value.
            if (dbVersion < LAST_DATABASE_VERSION)
            {
                await SetDatabaseToVersion(connection, LAST_DATABASE_VERSION);
            }
        }

        private async Task<int> GetDatabaseVersion(SQLiteAsyncConnection connection)
        {
            var dbVersion = 0;

            await connection.RunInTransactionAsync(conn =>
            {
                dbVersion = conn.ExecuteScalar<int>("PRAGMA user_version");
            });

            return dbVersion;
        }

        public async Task SetDatabaseToVersion(SQLiteAsyncConnection connection, int version)
        {
            await connection.RunInTransactionAsync(conn =>
            {
                // version is an int, so the concatenated statement contains only its digits.
                conn.Execute("PRAGMA user_version = " + version);
            });
        }

        private Task UpgradeFrom1To2(SQLiteAsyncConnection connection)
        {
            return Task.CompletedTask;
        }
    }
}
