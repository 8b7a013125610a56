/*
 * Provides generic SQLite persistence for any entity type with a parameterless constructor,
 * through the async connection exposed by the injected adapter. Reads fetch the matching rows
 * first and then load each row's relationships recursively, one entity at a time. Every write or
 * delete runs as one synchronous operation inside a transaction, so an exception thrown inside it
 * rolls back the whole batch. The entity-specific repositories derive from this class and add
 * their own queries on the same adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;

namespace RalraVan.Gestion.Core.Repositories
{
    public class BaseSQLiteRepository<T> : ISQLiteRepository<T>
        where T : class, new()
    {
        /// <summary>
        /// Shared adapter whose Connection serves every query and transaction in this class.
        /// </summary>
        readonly ISQLiteAdapter sqliteAdapter;

        public BaseSQLiteRepository(ISQLiteAdapter sqliteAdapter)
        {
            this.sqliteAdapter = sqliteAdapter;
        }

        public async Task<List<T>> GetAllAsync(Expression<Func<T, bool>> wherePredicate = null, CancellationToken cancellationToken = default)
        {
            // Cancellation is checked only before the query and after it returns; the row fetch
            // itself is not interrupted.
            cancellationToken.ThrowIfCancellationRequested();
            // A null predicate reads the whole table; otherwise the predicate is translated into a
            // SQL WHERE clause.
            var entities = wherePredicate is null
                ? await sqliteAdapter.Connection.Table<T>().ToListAsync().ConfigureAwait(false)
                : await sqliteAdapter.Connection.Table<T>().Where(wherePredicate).ToListAsync().ConfigureAwait(false);
            
            cancellationToken.ThrowIfCancellationRequested();
            // Each entity triggers its own recursive child load, so N rows cause N further
            // relationship reads.
            foreach (var entity in entities)
                await sqliteAdapter.Connection.GetChildrenAsync(entity, true, cancellationToken).ConfigureAwait(false);
            return entities;
        }

        /// <summary>
        /// Filtering and ordering are both applied in SQL before the rows are materialized, for
        /// example orderBy x =&gt; x.Id with orderByAscending false returns the highest Id first.
        /// </summary>
        public async Task<List<T>> GetAllAsync<TOrderValue>(Expression<Func<T, bool>> wherePredicate = null, Expression<Func<T, TOrderValue>> orderBy = null, bool orderByAscending = true, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var query = sqliteAdapter.Connection.Table<T>();
            if (wherePredicate != null)
                query = query.Where(wherePredicate);
            if (orderBy != null)
                query = orderByAscending ? query.OrderBy(orderBy) : query.OrderByDescending(orderBy);
            var entities = await query.ToListAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var entity in entities)
                await sqliteAdapter.Connection.GetChildrenAsync(entity, true, cancellationToken).ConfigureAwait(false);
            return entities;
        }

        /// <summary>
        /// Looks up by primary key and loads the entity's relationships recursively in the same
        /// call.
        /// </summary>
        public Task<T> GetAsync(object id, CancellationToken cancellationToken = default)
            => sqliteAdapter.Connection.FindWithChildrenAsync<T>(id, true, cancellationToken);

        public async Task SaveAllAsync(IEnumerable<T> entities)
        {
            await sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                // Every entity is inserted with its children recursively, and a failure on any one
                // of them rolls back all of them.
                conn.InsertAllWithChildren(entities, true);
            });
        }

        public Task SaveAsync(T entity)
        {
            return sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                // An existing row with the same primary key is replaced instead of causing a
                // failure, and the children are written recursively.
                conn.InsertOrReplaceWithChildren(entity, true);
            });
        }

        public Task DeleteAllAsync(IEnumerable<T> entities)
        {
            return sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                // The recursive flag also removes related rows that are marked for cascade
                // deletion.
                conn.DeleteAll(entities, true);
            });
        }

        public Task DeleteAsync(T entity)
        {
            return sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                // Deletes only this entity's row by primary key, without the recursive flag, so
                // related rows stay.
                conn.Delete(entity);
            });
        }

        public Task DeleteAsync(object id)
        {
            return sqliteAdapter.Connection.RunInTransactionAsync(conn =>
            {
                // The entity is loaded with its children first so the recursive delete knows which
                // related rows to remove.
                var entity = conn.FindWithChildren<T>(id, true);
                // An unknown id ends the transaction quietly, with no error.
                if (entity is null)
                    return;
                conn.Delete(entity, true);
            });
        }
    }
}
