/*
 * Reads all folder field definitions and groups them by process id into lists of DTOs. Callers get
 * a per-process map of field names, data types and field ids from a single query on a context that
 * is created and disposed within the call.
 */
using DORBENO.DatabaseAccess.Interfaces.Importer;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.Importer.Abstractions.DTO;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DORBENO.DatabaseAccess.Repositories.Importer
{
    public class FolderFieldRepository : IFolderFieldRepository
    {

        private readonly IDbContextFactory<GalveVik2015Context> _contextFactory;

        public FolderFieldRepository(IDbContextFactory<GalveVik2015Context> contextFactory)
        {
            _contextFactory = contextFactory;
        }


        public async Task<Dictionary<int, List<FolderFieldDto>>> GetFolderFieldsAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();

            // Every DTO repeats its group's process id, and FieldId is copied into Id; processes
            // without field definitions are absent from the dictionary.
            return await context.AtfieldDefinitions
                .GroupBy(f => f.ProcessId)
                .ToDictionaryAsync(g => g.Key, g => g.Select(f => new FolderFieldDto
                {

                    ProcessId = g.Key,
                    FieldName = f.FieldName,
                    DataType = f.DataType,
                    Id = f.FieldId
                }).ToList());
        }
    }
}
