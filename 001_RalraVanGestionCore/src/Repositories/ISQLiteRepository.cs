using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace RalraVan.Gestion.Core.Repositories
{
    /// <summary>
    /// Repository interface for model objects.
    /// </summary>
    /// <typeparam name="T">The model object type.</typeparam>
    public interface ISQLiteRepository<T> where T : class, new()
    {
        /// <summary>
        /// Gets all objects in the repository as an asynchronous operation.
        /// </summary>
        Task<List<T>> GetAllAsync(Expression<System.Func<T, bool>> wherePredicate = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Overload with ordering; a null orderBy keeps storage order and a null predicate returns
        /// every row.
        /// </summary>
        Task<List<T>> GetAllAsync<TOrderValue>(
            Expression<System.Func<T, bool>> wherePredicate = null,
            Expression<System.Func<T, TOrderValue>> orderBy = null,
            bool orderByAscending = true,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets an object by ID in the repository as an asynchronous operation.
        /// </summary>
        /// <param name="id">The object ID to search for.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        Task<T> GetAsync(object id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Saves an object in the repository as an asynchronous operation.
        /// This operation is performed transactionally.
        /// </summary>
        /// <param name="entities">The list of objects to save in the repository.</param>
        Task SaveAllAsync(IEnumerable<T> entities);

        /// <summary>
        /// Saves a single object.
        /// </summary>
        Task SaveAsync(T entity);

        /// <summary>
        /// Deletes objects from the repository as an asynchronous operation.
        /// This operation is performed transactionally.
        /// </summary>
        /// <param name="entities">The list of objects to delete from the repository.</param>
        Task DeleteAllAsync(IEnumerable<T> entities);

        /// <summary>
        /// Deletes by object instance; the object overload below takes only the primary key.
        /// </summary>
        Task DeleteAsync(T entity);
        Task DeleteAsync(object id);
    }
}
