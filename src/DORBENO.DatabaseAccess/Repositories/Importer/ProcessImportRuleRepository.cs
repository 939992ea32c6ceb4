/*
 * Looks up the import rule for one process and turns it into a DTO, parsing the
 * semicolon-separated do-not-convert text into a list of normalised entries. A process with no
 * rule yields null.
 */
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Importer.Abstractions.DTO;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Repositories.Importer
{
    public class ProcessImportRuleRepository : IProcessImportRuleRepository
    {
        private readonly IDbContextFactory<GalveVik2015Context> _contextFactory;

        public ProcessImportRuleRepository(IDbContextFactory<GalveVik2015Context> contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public async Task<ProcessImportRuleDto?> GetProcessImportRuleAsync(int processId)
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // No ordering is applied, so if several rules share a process id the database decides
            // which one is used.
            var rule = await context.AtprocessImportRules
                .FirstOrDefaultAsync(r => r.ProcessId == processId);

            if (rule == null)
                return null;

            // DoNotConvert is split on ';', empty pieces are dropped, and each remaining piece is
            // trimmed and lowercased with the invariant culture, so "PDF; Tif ;;" becomes pdf and
            // tif.
            return new ProcessImportRuleDto
            {
                ProcessId = rule.ProcessId,
                DoNotConvert = rule.DoNotConvert
                                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                                .Select(x => x.Trim().ToLowerInvariant())
                                .ToList(),
                MergeDocuments = rule.MergeDocuments,
                ConvertToFormatId = rule.ConvertToFormatId,
                RenameWhenMerged = rule.RenameWhenMerged
            };

           
        }
    }
}
