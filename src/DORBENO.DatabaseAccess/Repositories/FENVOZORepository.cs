/*
 * Generic Entity Framework Core repository that subclasses build over one shared context, working
 * on the DbSet for type T. Reads run without change tracking, so entities they return must be
 * reattached through UpdateAsync or UpdateRange before edits persist. Add and remove calls only
 * stage changes until SaveChangesAsync runs, while UpdateAsync saves at once.
 */
using System;
using System.Linq.Expressions;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories;

public class FENVOZORepository<T> : IIWSRepository<T> where T : class
{
    private readonly GalveVik2015Context _context;
    private readonly DbSet<T> _dbSet;

    /// <summary>
    /// Protected, so only derived repositories construct it; they pass the same context they keep
    /// for their own queries.
    /// </summary>
    protected FENVOZORepository(GalveVik2015Context context)
    {
        _context = context;
        _dbSet = context.Set<T>();
    }

    public async Task<bool> AnyAsync(Expression<Func<T, bool>> predicate) =>
        await _dbSet.AsNoTracking().AnyAsync(predicate);

    public async Task<List<T>> ListAsync(
        Expression<Func<T, bool>> predicate = null,
        params Expression<Func<T, object>>[] includes
    )
    {
        IQueryable<T> query = _dbSet.AsNoTracking();

        if (includes.Any())
        {
            // Chains one Include per expression, so two includes yield query.Include(a).Include(b)
            // before any filter.
            query = includes.Aggregate(query, (current, include) => current.Include(include));
        }

        if (predicate != null)
        {
            query = query.Where(predicate);
        }

        return await query.ToListAsync();
    }

    public async Task<T> FindAsync(
        Expression<Func<T, bool>> predicate = null,
        params Expression<Func<T, object>>[] includes
    )
    {
        IQueryable<T> query = _dbSet.AsNoTracking();

        if (includes.Any())
        {
            query = includes.Aggregate(query, (current, include) => current.Include(include));
        }

        if (predicate != null)
        {
            return await query.FirstOrDefaultAsync(predicate);
        }

        // Returns null when nothing matches; without a predicate the first row comes back in
        // whatever order the database yields.
        return await query.FirstOrDefaultAsync();
    }

    public async Task AddAsync(T entity) =>
        await _dbSet.AddAsync(entity);

    public virtual async Task AddRangeAsync(IEnumerable<T> entities) =>
        await _dbSet.AddRangeAsync(entities);

    public async Task RemoveAsync(T entity)
    {
        // Only marks the entity Deleted in the change tracker; the row stays until
        // SaveChangesAsync.
        _dbSet.Remove(entity);
        await Task.CompletedTask;
    }

    public async Task RemoveRangeAsync(IEnumerable<T> entities)
    {
        _dbSet.RemoveRange(entities);
        await Task.CompletedTask;
    }

    public async Task UpdateAsync(T entity)
    {
        _context.Update(entity);
        await _context.SaveChangesAsync();
    }

    public async Task SaveChangesAsync() => await _context.SaveChangesAsync();
    public void UpdateRange(IEnumerable<T> entities) => _context.UpdateRange(entities);
}
