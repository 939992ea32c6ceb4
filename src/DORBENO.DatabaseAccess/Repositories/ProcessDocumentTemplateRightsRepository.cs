/*
 * Synchronises a process's allowed document templates with a requested list inside one
 * transaction. Templates missing from the request are removed together with the rights rows
 * reached through their cabinets and cabinet definitions, requested templates not yet stored are
 * inserted with the ProcessUseTemplate right, and the net change in count is returned. Any failure
 * rolls back every step, including the rights deleted directly in the database.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request.Process;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories;

public partial class ProcessDocumentTemplateRightsRepository : FENVOZORepository<AtprocessDocumentTemplateRight>, IProcessDocumentTemplateRightsRepository
{
    private GalveVik2015Context _context;
    private ILogger _logger;

    public ProcessDocumentTemplateRightsRepository(GalveVik2015Context context, ILogger logger) : base(context)
    {
        _context = context;
        _logger = logger;
    }

    public async Task<int> UpdateLimitTemplate(List<UpdateProcessDefaultTemplateRequest> request)
    {
        _logger.Information("Updating limit template for {Count} items", request.Count);
        
        // The transaction spans both the immediate ExecuteDeleteAsync below and the staged changes
        // saved later, so a failure in either undoes both.
        using var transaction = _context.Database.BeginTransaction();
        try
        {
            // The request must be non-empty; every item is treated as belonging to the first
            // item's process.
            Guid processId = request[0].ProcessId;
            
            var existingTemplates = await _context.AtprocessDocumentTemplateRights
                .Where(template => template.ProcessObjectId == processId)
                .ToListAsync();

            var requestTemplateTypeIds = request
                .Select(r => r.DocumentTemplateTypeId)
                .ToHashSet();

            // Set difference by template id: stored templates whose id the request no longer
            // lists.
            var templatesToDelete = existingTemplates
                .Where(existing => !requestTemplateTypeIds.Contains(existing.DocumentTemplateObjectid))
                .ToList();

            if (templatesToDelete.Any())
            {
                var docCabinetObjectIds = templatesToDelete.Select(template => template.DocumentTemplateObjectid).ToList();
                if (docCabinetObjectIds.Any())
                {
                    // Walks from the removed template ids to their cabinets, then to the cabinet
                    // definitions, whose object ids key the rights rows to delete.
                    var docCabinetIds = await _context.AtdocumentCabinets
                        .Where(template => docCabinetObjectIds.Contains(template.ObjectId))
                        .Select(cab => cab.CabinetId)
                        .ToListAsync();

                    if (docCabinetIds.Any())
                    {
                        var fieldsObjectIds = await _context.AtdocumentCabinetDefs
                            .Where(cab => docCabinetIds.Contains(cab.CabinetId))
                            .Select(cab => cab.ObjectId)
                            .ToListAsync();

                        if (fieldsObjectIds.Any())
                        {
                            // Runs as a direct DELETE now, not through the change tracker.
                            var deletedFieldsCount = await _context.Atrights
                                .Where(field => fieldsObjectIds.Contains(field.ObjectGuid))
                                .ExecuteDeleteAsync();
                            
                            _logger.Information("Deleted {Count} fields from the database for templates: {Templates}", 
                                deletedFieldsCount, string.Join(", ", docCabinetObjectIds));
                        }
                    }
                }

                _context.AtprocessDocumentTemplateRights.RemoveRange(templatesToDelete);
                _logger.Information("Deleted {Count} templates from the database", templatesToDelete.Count);
            }

            var existingTemplateTypeIds = existingTemplates
                .Select(existing => existing.DocumentTemplateObjectid)
                .ToHashSet();

            // Requested ids not already stored become new rows; repeated ids within the request
            // are not collapsed here, so each repeat adds a row.
            var templatesToAdd = request
                .Where(req => !existingTemplateTypeIds.Contains(req.DocumentTemplateTypeId))
                .Select(req => new AtprocessDocumentTemplateRight
                {
                    ProcessObjectId = req.ProcessId,
                    DocumentTemplateObjectid = req.DocumentTemplateTypeId,
                    AllowRights = (int)ATRightAllowRight.ProcessUseTemplate
                })
                .ToList();

            if (templatesToAdd.Any())
            {
                await _context.AtprocessDocumentTemplateRights.AddRangeAsync(templatesToAdd);
                _logger.Information("Added {Count} new templates to the database", templatesToAdd.Count);
            }

            await _context.SaveChangesAsync();
            await transaction.CommitAsync();
            
            _logger.Information("Successfully updated limit template for process {ProcessId}", processId);
            // Net change, e.g. stored {A, B} and requested {B, C, D} remove A and add C and D,
            // returning 2 - 1 = 1.
            return templatesToAdd.Count - templatesToDelete.Count;
        }
        catch (Exception ex)
        {
            // Rolls back and rethrows, so callers see the original exception and nothing persists.
            await transaction.RollbackAsync();
            _logger.Error(ex, "Error occurred while updating limit template");
            throw;
        }
    }
}
