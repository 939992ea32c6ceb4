/*
 * Reads, as untracked entities, the document cabinet definitions whose cabinet's ObjectId is among
 * the given ids.
 */
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories;

public class DocumentCabinetDefinitionRepository : FENVOZORepository<AtdocumentCabinetDef>, IDocumentCabinetDefinitionRepository
{
    private readonly GalveVik2015Context _context;

    public DocumentCabinetDefinitionRepository(GalveVik2015Context context) : base(context)
    {
        _context = context;
    }

    public async Task<List<AtdocumentCabinetDef>> GetDocumentCabinetDefinitions(List<Guid> templateIds)
    {
        // Contains becomes an SQL IN on the cabinet's ObjectId, reached through the Cabinet
        // navigation.
        return await _context.AtdocumentCabinetDefs
            .AsNoTracking()
            .Where(definition => templateIds.Contains(definition.Cabinet.ObjectId))
            .ToListAsync();
    }
}
