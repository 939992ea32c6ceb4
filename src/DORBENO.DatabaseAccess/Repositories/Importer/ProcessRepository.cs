/*
 * Reads process definitions into ProcessDto objects, either as the full list or as a single
 * process chosen by name and an optional version. Each method opens its own context from the
 * factory and disposes it after the query. All three queries build the same projection, so a field
 * added to ProcessDto has to be mapped in every Select block.
 */
using DORBENO.Core.DTO;
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Repositories.Importer
{
    public class ProcessRepository : IProcessRepository
    {
        private readonly IDbContextFactory<GalveVik2015Context> _contextFactory;

        public ProcessRepository(IDbContextFactory<GalveVik2015Context> contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public async Task<List<ProcessDto>> GetProcessesAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Returns every definition, including each version of the same process, in whatever
            // order the database yields.
            return await context.AtprocessDefinitions
                .Select(p => new ProcessDto
                {
                    ProcessName = p.ProcessName,
                    ProcessID = p.ProcessId,
                    ProcessVersion = p.ProcessVersion,
                    DefaultDocTemplate = p.DefaultDocTemplate,
                    Status = p.Status
                })
                .ToListAsync();
        }

        public async Task<ProcessDto?> GetProcessByNameAndVersionAsync(string processName, int? version = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // The name filter runs in the database, so its case sensitivity follows the column's
            // collation.
            var query = context.AtprocessDefinitions
                .Where(p => p.ProcessName == processName);

            // With a version, only that exact version matches and a missing one gives null;
            // without a version the highest wins. For example, with versions 1, 2 and 3 stored, no
            // version returns 3 and a request for version 5 returns null.
            if (version.HasValue)
            {
                return await query
                    .Where(p => p.ProcessVersion == version.Value)
                    .Select(p => new ProcessDto
                    {
                        ProcessName = p.ProcessName,
                        ProcessID = p.ProcessId,
                        ProcessVersion = p.ProcessVersion,
                        DefaultDocTemplate = p.DefaultDocTemplate,
                        Status = p.Status
                    })
                    .FirstOrDefaultAsync();
            }
            else
            {
                return await query
                    .OrderByDescending(p => p.ProcessVersion)
                    .Select(p => new ProcessDto
                    {
                        ProcessName = p.ProcessName,
                        ProcessID = p.ProcessId,
                        ProcessVersion = p.ProcessVersion,
                        DefaultDocTemplate = p.DefaultDocTemplate,
                        Status = p.Status
                    })
                    .FirstOrDefaultAsync();
            }
        }
    }
}
