using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    ///     Represents an abstraction of an FENVOZO repository, providing basic CRUD operations.
    /// </summary>
    public interface IIWSRepository<T> where T : class
    {

        /// <summary>
        /// Determines whether any entity in the database satisfies the specified condition.
        /// </summary>
        /// <param name="predicate">A function to test each entity for a condition.</param>
        /// <returns>A task representing the asynchronous operation with a boolean indicating
        /// whether any entity meets the condition.</returns>
        Task<bool> AnyAsync(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Both the filter and the include list are optional. Each include expression names a
        /// navigation of T to load along with the results.
        /// </summary>
        Task<List<T>> ListAsync(Expression<Func<T, bool>> predicate = null, params Expression<Func<T, object>>[] includeEntities);

        /// <summary>
        /// Takes the same optional filter and include list as ListAsync but yields a single entity.
        /// </summary>
        Task<T> FindAsync(Expression<Func<T, bool>> predicate = null, params Expression<Func<T, object>>[] includeEntities);

        Task AddAsync(T entity);

        Task AddRangeAsync(IEnumerable<T> entities);

        Task RemoveAsync(T entity);

        Task RemoveRangeAsync(IEnumerable<T> entities);

        Task UpdateAsync(T entity);

        Task SaveChangesAsync();
        
        /// <summary>
        /// This is the only synchronous member of the interface.
        /// </summary>
        void UpdateRange(IEnumerable<T> entities);
    }
}
