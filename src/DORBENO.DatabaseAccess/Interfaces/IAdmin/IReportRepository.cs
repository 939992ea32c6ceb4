/*
 * Contract for report storage: create, read, update and delete of Atreport by id or name, plus
 * running a SQL string that returns header names and object-array rows, and a boolean SQL check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces.IAdmin;

public interface IReportRepository
{
    Task<List<Atreport>> ListAsync();

    Task<Atreport> GetByIdAsync(int id);

    Task<Atreport> GetByNameAsync(string name);

    Task AddAsync(Atreport entity);

    Task UpdateAsync(Atreport entity);

    Task DeleteAsync(Atreport entity);

    Task<(List<string> Headers, List<object[]> Rows)> ExecuteReportQueryAsync(string sql);

    Task<bool> ValidateSqlAsync(string sql);
}
