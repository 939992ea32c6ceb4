/*
 * Stores document templates ("cabinets") and their field definitions through the EF Core context,
 * and keeps a physical table for each template in step with that metadata. The read methods
 * project entities into new objects that carry only selected columns. Create and update run inside
 * one database transaction. The metadata rows are saved first; then MigrationBuilder operations
 * are built, turned into SQL by the provider's IMigrationsSqlGenerator and run as raw SQL. Both
 * paths share CreateAddColumnOperations, so a field gets the same column shape either way, and
 * both derive table names from the template name through DocumentTemplateTableConstants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORBENO.Core.Constants;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage;
using Serilog;

namespace DORBENO.DatabaseAccess.Repositories;

/// <summary>
/// The same context instance is passed to the base repository and kept in _context, so queries and
/// saves made here work on the same change tracker as the base class.
/// </summary>
public class DocumentCabinetRepository(GalveVik2015Context context, ILogger logger)
    : FENVOZORepository<AtdocumentCabinet>(context), Interfaces.IDocumentCabinetRepository
{
    private GalveVik2015Context _context = context;
    private ILogger _logger = logger;

    /// <summary>
    /// Returns every cabinet with no filter. The Include has no effect on the result because the
    /// Select builds new objects. The template type name is read through the navigation inside the
    /// projection, and field definitions are not loaded.
    /// </summary>
    public async Task<AtdocumentCabinet[]> GetProcessDefaultDocumentTemplate()
    {
        return await _context
            .AtdocumentCabinets
            .Include(cabinet => cabinet.TemplateType)
            .Select(template => new AtdocumentCabinet
            {
                CabinetId = template.CabinetId,
                CabinetName = template.CabinetName,
                CabinetDescription = template.CabinetDescription,
                TemplateTypeId = template.TemplateTypeId,
                TemplateType = new AttemplateType
                {
                    Name = template.TemplateType.Name
                },
                CreateDate = template.CreateDate,
                ModifyDate = template.ModifyDate,
                ObjectId = template.ObjectId
            })
            .ToArrayAsync();
    }

    /// <summary>
    /// Finds the process by id and returns its default template, built from the process's
    /// DefaultDocTemplateNavigation together with that template's field definitions. For example,
    /// processId 7 yields the template that process 7 points to. FirstOrDefaultAsync gives null
    /// when no process has that id.
    /// </summary>
    public async Task<AtdocumentCabinet> GetProcessDefaultDocumentTemplate(int processId)
    {
        return await _context
            .AtprocessDefinitions
            .Include(process => process.DefaultDocTemplateNavigation)
            .ThenInclude(template => template.AtdocumentCabinetDefs)
            .Where(process => process.ProcessId == processId)
            .Select(process => new AtdocumentCabinet
            {
                CabinetId = process.DefaultDocTemplateNavigation.CabinetId,
                ObjectId = process.DefaultDocTemplateNavigation.ObjectId,
                CabinetName = process.DefaultDocTemplateNavigation.CabinetName,
                CabinetDescription = process.DefaultDocTemplateNavigation.CabinetDescription,
                TemplateTypeId = process.DefaultDocTemplateNavigation.TemplateTypeId,
                TemplateType = new AttemplateType
                {
                    Name = process.DefaultDocTemplateNavigation.TemplateType.Name
                },
                CreateDate = process.DefaultDocTemplateNavigation.CreateDate,
                ModifyDate = process.DefaultDocTemplateNavigation.ModifyDate,
                AtdocumentCabinetDefs = (process.DefaultDocTemplateNavigation.AtdocumentCabinetDefs.Select(
                    templateDef => new AtdocumentCabinetDef
                    {
                        FieldId = templateDef.FieldId,
                        FieldName = templateDef.FieldName,
                        FieldDescription = templateDef.FieldDescription,
                        FieldDataTypeId = templateDef.FieldDataTypeId,
                        FieldDataType = templateDef.FieldDataType,
                        FieldSize = templateDef.FieldSize,
                        DefaultValue = templateDef.DefaultValue,
                        Display = templateDef.Display,
                        ObjectId = templateDef.ObjectId
                    })).ToArray()
            }).FirstOrDefaultAsync();
    }

    public async Task<AtdocumentCabinet?> GetAllowedTemplateFields(string userName, int templateId)
    {
        // This stays an unexecuted IQueryable. Used in the Contains below, it becomes a subquery
        // of the single SQL statement. Rights are collected from the entities in the user's
        // Parents collection, not from the user row. They are limited to document-field rights
        // that grant either view or edit, and the query yields their object GUIDs.
        var rights = _context
            .Atusers
            .Where(user => user.UserName == userName)
            .SelectMany(user => user.Parents)
            .SelectMany(parent => parent.Atrights)
            .Where(right => right.ObjectType == (int)ObjectType.DocumentField
                            && (right.AllowRights == (int)ATRightAllowRight.ViewDocField || right.AllowRights == (int)ATRightAllowRight.EditDocField))
            .Select(right => right.ObjectGuid);
        
        
        // Keeps only those field definitions whose ObjectId appears among the user's granted
        // GUIDs. A template the user has no field rights on still comes back, with an empty field
        // list.
        var query = _context
                .AtdocumentCabinets
                .Include(cabinet => cabinet.AtdocumentCabinetDefs)
                .Where(cabinet => cabinet.CabinetId == templateId)
            .Select(cabinet => new AtdocumentCabinet
            {
                CabinetId = cabinet.CabinetId,
                CabinetName = cabinet.CabinetName,
                AtdocumentCabinetDefs = cabinet.AtdocumentCabinetDefs
                    .Where(def => rights.Contains(def.ObjectId))
                    .Select(def => new AtdocumentCabinetDef()
                    {
                        FieldId = def.FieldId,
                        FieldName = def.FieldName,
                        FieldDataTypeId = def.FieldDataTypeId.Value,
                        FieldDataType = def.FieldDataType,
                        FieldSize = def.FieldSize,
                        DefaultValue = def.DefaultValue,
                        Display = def.Display,
                        ObjectId = def.ObjectId
                    }).ToList()
            });

        _logger.Information("Successfully retrieved allowed fields for template {TemplateId} for user {UserName}", 
            templateId, userName);

        // ToQueryString renders the SQL text without running it; the query is executed only by the
        // await below.
        _logger.Information("used query: {Query}", query.ToQueryString());
        
        // Returns null when no cabinet has the given templateId.
        return await query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// Loads full cabinet entities with their definitions untracked. The Contains on the array
    /// becomes an IN filter, so an empty array gives an empty list. The reshaping into slim objects
    /// happens in memory, after ToListAsync. Each result keeps only name and ObjectId, and each
    /// field keeps only FieldId, ObjectId and FieldName.
    /// </summary>
    public async Task<List<AtdocumentCabinet>> GetDocumentTemplatesByIds(Guid[] objectIds)
    {
        return (await _context
            .AtdocumentCabinets
            .AsNoTracking()
            .Include(template => template.AtdocumentCabinetDefs)
            .Where(template => objectIds.Contains(template.ObjectId))
            .ToListAsync())
            .Select(queryItem => new AtdocumentCabinet()
            {
                CabinetName = queryItem.CabinetName,
                ObjectId = queryItem.ObjectId,
                AtdocumentCabinetDefs = queryItem.AtdocumentCabinetDefs
                    .Select(templateDef => new AtdocumentCabinetDef
                    {
                        FieldId = templateDef.FieldId,
                        ObjectId = templateDef.ObjectId,
                        FieldName = templateDef.FieldName
                    }).ToList()
            }).ToList();
    }

    /// <summary>
    /// The predicate in FirstOrDefaultAsync is applied to the projected CabinetId. That value maps
    /// straight to the column, so the filter still runs in SQL. The field definitions here leave
    /// out FieldDataTypeId and ObjectId. The method returns null when no template matches.
    /// </summary>
    public async Task<AtdocumentCabinet> GetDocumentTemplateById(int templateId)
    {
        return await _context
            .AtdocumentCabinets
            .Include(template => template.TemplateType)
            .Include(template => template.AtdocumentCabinetDefs)
            .Select(template => new AtdocumentCabinet
            {
                CabinetId = template.CabinetId,
                CabinetName = template.CabinetName,
                TemplateTypeId = template.TemplateTypeId,
                TemplateType = new AttemplateType
                {
                    Name = template.TemplateType.Name
                },
                CabinetDescription = template.CabinetDescription,
                DbConnectionId = template.DbConnectionId,
                DbName = template.DbName,
                AtdocumentCabinetDefs = (template.AtdocumentCabinetDefs.Select(
                    templateDef => new AtdocumentCabinetDef
                    {
                        FieldId = templateDef.FieldId,
                        FieldName = templateDef.FieldName,
                        FieldDescription = templateDef.FieldDescription,
                        FieldDataType = templateDef.FieldDataType,
                        FieldSize = templateDef.FieldSize,
                        DefaultValue = templateDef.DefaultValue,
                        Display = templateDef.Display
                    })).ToArray()
            }).FirstOrDefaultAsync(template => template.CabinetId == templateId);
    }

    /// <summary>
    /// The transaction covers the metadata inserts and the DDL that creates the template's table.
    /// Any failure rolls all of it back before the exception is rethrown.
    /// </summary>
    public async Task CreateDocumentTemplate(CreateDocumentTemplateRequest request)
    {
        using var transaction = _context.Database.BeginTransaction();

        try
        {
            _logger.Information("Starting to create document template: {TemplateName}", request.TemplateName);

            var atDocumentConfig = new AtdocumentCabinet
            {
                CabinetName = request.TemplateName,
                CabinetDescription = request.Description,
                DbConnectionId = request.DataConnectionId,
                DbName = request.DatabaseName
            };
            _logger.Information("Created AtdocumentCabinet object for template: {TemplateName}", request.TemplateName);

            _context.AtdocumentCabinets.Add(atDocumentConfig);
            // This first save is needed so that atDocumentConfig.CabinetId holds the generated key
            // before the field rows below refer to it.
            _context.SaveChanges();

            _logger.Information("Created AtdocumentCabinetDef objects for template: {TemplateName}", request.TemplateName);
            // FieldDataType stores the enum member's name, while FieldDataTypeId stores its
            // numeric value. A null Size is stored as 0 here, although the column itself is
            // created with the null MaxLength.
            foreach (var field in request.Fields)
            {
                var atDocumentConfigDef = new AtdocumentCabinetDef
                {
                    FieldName = field.Name,
                    CabinetId = atDocumentConfig.CabinetId,
                    FieldDescription = field.Description,
                    FieldDataType = field.FieldType.ToString(),
                    FieldDataTypeId = (int)field.FieldType,
                    FieldSize = field.Size ?? 0,
                    DefaultValue = field.DefaultValue,
                    Display = field.Display
                };
                _context.AtdocumentCabinetDefs.Add(atDocumentConfigDef);
            }

            _logger.Information("Added AtdocumentCabinet and AtdocumentCabinetDef objects to context for template: {TemplateName}", request.TemplateName);

            _context.SaveChanges();
            _logger.Information("Saved changes to context for template: {TemplateName}", request.TemplateName);

            // The raw SQL runs on the context's connection while the transaction is open, so it
            // takes part in the same transaction as the saves above.
            await CreateTemplateRelatedTable(atDocumentConfig, request.Fields);
            _logger.Information("Created related table for template: {TemplateName}", request.TemplateName);

            await transaction.CommitAsync();
            _logger.Information("Transaction committed for template: {TemplateName}", request.TemplateName);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error creating document template: {TemplateName}", request.TemplateName);
            // Rollback comes before the rethrow, so the caller receives the original exception
            // with no partial rows committed.
            transaction.Rollback();
            throw;
        }
    }

    /// <summary>
    /// The update reconciles metadata by field name, then applies a rename, added columns and
    /// dropped columns to the template's table in one SQL batch, all under one transaction.
    /// </summary>
    public async Task UpdateDocumentTemplate(UpdateDocumentTemplateRequest request)
    {
        using var transaction = _context.Database.BeginTransaction();

        try
        {
            _logger.Information("Starting to update document template: {TemplateId}", request.TemplateId);

            var atDocumentConfig = await _context.AtdocumentCabinets
                .Include(cabinet => cabinet.AtdocumentCabinetDefs)
                .FirstOrDefaultAsync(cabinet => cabinet.CabinetId == request.TemplateId);

            // A missing template throws inside the try block. The catch below therefore logs it a
            // second time, rolls back and rethrows.
            if (atDocumentConfig == null)
            {
                _logger.Error("Document template with ID {TemplateId} not found.", request.TemplateId);
                throw new InvalidOperationException($"Document template with ID {request.TemplateId} not found.");
            }

            // The template's table is named after its stored name
            var storedTableName = DocumentTemplateTableConstants.GetDocumentTemplateTableName(atDocumentConfig.CabinetName);

            // Update the properties of AtdocumentCabinet
            atDocumentConfig.CabinetName = request.TemplateName;
            // storedTableName was taken from the name before the overwrite above; the rename check
            // further down compares against it.
            atDocumentConfig.CabinetDescription = request.Description;
            atDocumentConfig.DbConnectionId = request.DataConnectionId;
            atDocumentConfig.DbName = request.DatabaseName;

            _logger.Information("Updated properties for document template: {TemplateId}", request.TemplateId);

            // Determine which fields to add and which to remove
            var existingFields = atDocumentConfig.AtdocumentCabinetDefs;
            var requestFields = request.Fields;

            // Fields are matched only by name. A field present on both sides whose type or size
            // changed is neither added nor removed, so its definition row and column stay
            // unchanged. Example: existing {A, B} and request {B, C} give add C and remove A,
            // while B is left as it was.
            var fieldsToAdd = requestFields
                .Where(requestField => !existingFields.Any(existingField => existingField.FieldName == requestField.Name)).ToArray();
            
            var fieldsToRemove = existingFields
                .Where(existingField => !requestFields.Any(requestField => requestField.Name == existingField.FieldName))
                .ToList();

            _logger.Information("Identified {FieldsToAddCount} fields to add and {FieldsToRemoveCount} fields to remove for template: {TemplateId}", 
                fieldsToAdd.Count(), fieldsToRemove.Count, request.TemplateId);

            var processedFields = new List<AtdocumentCabinetDef>();

            // Add new fields
            foreach (var field in fieldsToAdd)
            {
                // CabinetId uses request.TemplateId, which equals the loaded cabinet's key because
                // the lookup above matched on it.
                var atDocumentConfigDef = new AtdocumentCabinetDef
                {
                    FieldName = field.Name,
                    CabinetId = request.TemplateId,
                    FieldDescription = field.Description,
                    FieldDataType = field.FieldType.ToString(),
                    FieldDataTypeId = (int)field.FieldType,
                    FieldSize = field.Size ?? 0,
                    DefaultValue = field.DefaultValue,
                    Display = field.Display
                };

                processedFields.Add(atDocumentConfigDef);
                
                _context.AtdocumentCabinetDefs.Add(atDocumentConfigDef);
            }

            _logger.Information("Added {FieldsToAddCount} new fields to context for template: {TemplateId}", 
                fieldsToAdd.Length, request.TemplateId);

            // Remove fields that are not in the request
            _context.AtdocumentCabinetDefs.RemoveRange(fieldsToRemove);
            _logger.Information("Removed {FieldsToRemoveCount} fields from context for template: {TemplateId}", 
                fieldsToRemove.Count, request.TemplateId);

            // One save writes the changed cabinet properties, the new field rows and the deletions
            // together.
            _context.SaveChanges();
            _logger.Information("Saved changes to context for template: {TemplateId}", request.TemplateId);

            // Rename the table with the template, then create column operations for new fields
            var migrationBuilder = new MigrationBuilder(_context.Database.ProviderName);
            // A rename is emitted only when the derived table name changes. The column operations
            // below target the new name, so the rename must stay first in Operations. Example:
            // renaming "Invoices" to "Bills" renames the table, then adds columns to the Bills
            // table.
            var tableName = DocumentTemplateTableConstants.GetDocumentTemplateTableName(request.TemplateName);
            if (tableName != storedTableName)
                migrationBuilder.RenameTable(storedTableName, newName: tableName);

            var addColumnOperations = CreateAddColumnOperations(tableName, fieldsToAdd);
            migrationBuilder.Operations.AddRange(addColumnOperations);

            // Drop operations name the "dbo" schema explicitly, whereas the add operations carry
            // no schema.
            var dropColumnOperations = CreateDropColumnOperations(tableName, fieldsToRemove.Select(field => field.FieldName).ToArray());
            migrationBuilder.Operations.AddRange(dropColumnOperations);

            var migrationCommands = _context.GetService<IMigrationsSqlGenerator>()
                .Generate(migrationBuilder.Operations, _context.Model);

            // All generated commands are joined with spaces and sent to the server as one batch.
            var sql = string.Join(" ", migrationCommands.Select(c => c.CommandText));
            _logger.Information("Generated SQL query: {sql}", sql);

            _logger.Information("Executing SQL to update table: {TableName}", tableName);
            // With no rename and no field changes there are no operations, so the SQL is empty and
            // execution is skipped.
            if (!string.IsNullOrWhiteSpace(sql))
                await _context.Database.ExecuteSqlRawAsync(sql);

            await transaction.CommitAsync();
            _logger.Information("Transaction committed for template: {TemplateId}", request.TemplateId);
        }
        catch (Exception e)
        {
            _logger.Error(e, "Error updating document template: {TemplateId}", request.TemplateId);
            transaction.Rollback();
            throw;
        }
    }

    /// <summary>
    /// Builds the table with an identity InstanceId primary key (seed 1, step 1 through the
    /// SqlServer annotation) and a DocumentId column. DocumentId has a foreign key to
    /// ATDocument.DocumentId with no action on update or delete. One add-column operation per field
    /// follows the create.
    /// </summary>
    private async Task CreateTemplateRelatedTable(AtdocumentCabinet cabinet, DocumentTemplateField[] fields)
    {
        _logger.Information("Starting to create related table for cabinet: {CabinetName}", cabinet.CabinetName);

        var migrationBuilder = new MigrationBuilder(_context.Database.ProviderName);

        var tableName = DocumentTemplateTableConstants.GetDocumentTemplateTableName(cabinet.CabinetName);
        
        _logger.Information("Creating table: {TableName}", tableName);
        
        migrationBuilder.CreateTable(tableName, table => new
            {
                InstanceId = table.Column<int>(nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                DocumentId = table.Column<int>(nullable: false),
            },
            constraints: table =>
            {
                // The constraint names use the raw cabinet name, not the derived table name. A
                // cabinet named "Invoices" gets PK_Invoices and FK_Invoices_Document.
                table.PrimaryKey("PK_" + cabinet.CabinetName, x => x.InstanceId);

                table.ForeignKey(
                    name: "FK_" + cabinet.CabinetName + "_Document",
                    column: x => x.DocumentId,
                    principalTable: "ATDocument",
                    principalColumn: "DocumentId",
                    onUpdate: ReferentialAction.NoAction,
                    onDelete: ReferentialAction.NoAction);
            });

        _logger.Information("Adding columns to table: {TableName}", tableName);

        var addColumnOperations = CreateAddColumnOperations(tableName, fields);
        migrationBuilder.Operations.AddRange(addColumnOperations);

        var migrationCommands = _context.GetService<IMigrationsSqlGenerator>()
            .Generate(migrationBuilder.Operations, _context.Model);

        var sql = string.Join(" ", migrationCommands.Select(c => c.CommandText));
        _logger.Information("Generated query: {sql}", sql);

        _logger.Information("Executing SQL to create table: {TableName}", tableName);
        // The SQL always contains at least the CREATE TABLE, so it is not checked for emptiness as
        // the update path does.
        await _context.Database.ExecuteSqlRawAsync(sql);

        _logger.Information("Successfully created related table: {TableName} for cabinet: {CabinetName}", tableName, cabinet.CabinetName);
    }
    
    /// <summary>
    /// Maps each field to a column. TypeHelpers supplies the CLR type and the SQL type from
    /// FieldType, and parses the default value text into that type. Size becomes MaxLength as
    /// given, including null.
    /// </summary>
    private List<AddColumnOperation> CreateAddColumnOperations(string tableName, DocumentTemplateField[] fields)
    {
        var addColumnOperations = new List<AddColumnOperation>();

        foreach (var field in fields)
        {
            var addColumnOperation = new AddColumnOperation
            {
                Name = field.Name,
                Table = tableName,
                ClrType = TypeHelpers.GetClrType(field.FieldType),
                ColumnType = TypeHelpers.GetSqlType(field.FieldType),
                MaxLength = field.Size,
                IsNullable = field.IsNullable,
                DefaultValue = TypeHelpers.ParseValue(field.FieldType, field.DefaultValue)
            };

            addColumnOperations.Add(addColumnOperation);
        }

        return addColumnOperations;
    }
    
    /// <summary>
    /// Builds one drop operation for each field name against the dbo-qualified table; an empty
    /// array gives an empty list.
    /// </summary>
    private List<DropColumnOperation> CreateDropColumnOperations(string tableName, string[] fields)
    {
        return fields.Select(field => new DropColumnOperation
        {
            Name = field,
            Schema = "dbo",
            Table = tableName
        }).ToList();
    }
}
