/*
 * Adds to the generic repository a lookup of document cabinet definitions for a list of template
 * Guid identifiers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    public interface IDocumentCabinetDefinitionRepository : IIWSRepository<AtdocumentCabinetDef>
    {
        Task<List<AtdocumentCabinetDef>> GetDocumentCabinetDefinitions(List<Guid> templateIds);
    }
}
