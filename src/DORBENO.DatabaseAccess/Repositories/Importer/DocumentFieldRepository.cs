/*
 * Reads all document cabinet field definitions in one query and groups them by cabinet id, so
 * callers can look up a cabinet's field names and data types without further database trips. Each
 * call opens and disposes its own context from the factory.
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
    public class DocumentFieldRepository : IDocumentFieldRepository
    {

        private readonly IDbContextFactory<GalveVik2015Context> _contextFactory;

        public DocumentFieldRepository(IDbContextFactory<GalveVik2015Context> contextFactory)
        {
            _contextFactory = contextFactory;
        }

      

        public async  Task<Dictionary<int, List<DocumentFieldDto>>> GetDocumentFieldsAsync() { 
         
            using var context = await _contextFactory.CreateDbContextAsync();

            // Cabinets with no field definitions get no key in the result, so callers should look
            // them up with TryGetValue; AsNoTracking skips change tracking because the rows are
            // only projected into DTOs.
            return await context.AtdocumentCabinetDefs
                .AsNoTracking() // optional for performance
                .GroupBy(d => d.CabinetId)
                .ToDictionaryAsync(g => g.Key, g => g.Select(d => new DocumentFieldDto
                {
                    CabinetId = g.Key,
                    FieldName = d.FieldName,
                    FieldDataType = d.FieldDataType
                }).ToList());
        }


    }
}
