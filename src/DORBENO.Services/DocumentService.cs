/*
 * Applies lock and permission checks before handing document reads and writes to the repositories,
 * and maps the stored document entities to DTOs. Each public method loads the document or its
 * process, asks the work item reference repository whether the work item is locked for the user,
 * and asks the rights repository for the matching right. Only after those checks does it call the
 * document repository and pass the entity through the private mapper. GetDocument,
 * ListDocumentFields, UpdateDocumentFields, DeleteDocument and AddDocument signal refusal by
 * throwing. RenameDocument and UpdateDocumentContent instead return a CodeResponse carrying
 * Forbidden or BadRequest.
 */
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.Services;

public class DocumentService : IDocumentService
{
    /// <summary>
    /// Used only by UpdateDocumentFields, to load the target template together with its field
    /// definitions.
    /// </summary>
    private readonly IDocumentCabinetRepository _documentCabinetRepository;
    private readonly IDocumentRepository _documentRepository;
    private readonly IRightsRepository _rightsRepository;
    private readonly IWorkItemReferenceRepository _workItemReferenceRepository;
    private readonly IProcessRepository _processRepository;
    /// <summary>
    /// Applied only in UpdateDocumentFields, after the lock check and before any rights lookup.
    /// </summary>
    private readonly IValidator<UpdateDocumentFieldListRequest> _updateDocumentFieldsRequestValidator;
    private readonly ILogger _logger;
    public DocumentService(IDocumentCabinetRepository documentCabinetRepository, IDocumentRepository documentRepository, IRightsRepository rightsRepository, IWorkItemReferenceRepository workItemReferenceRepository, IProcessRepository processRepository, IValidator<UpdateDocumentFieldListRequest> updateDocumentFieldsRequestValidator, ILogger logger)
    {
        _documentCabinetRepository = documentCabinetRepository;
        _documentRepository = documentRepository;
        _rightsRepository = rightsRepository;
        _workItemReferenceRepository = workItemReferenceRepository;
        _processRepository = processRepository;
        _updateDocumentFieldsRequestValidator = updateDocumentFieldsRequestValidator;
        _logger = logger;
    }

    /// <summary>
    /// Loads the document by id, refuses it if its work item is locked for the requesting user, and
    /// returns the content Base64-encoded. Every exception is logged by the catch and rethrown, so
    /// a lock refusal is logged once at the throw and again with its exception.
    /// </summary>
    public async Task<Response<DocumentDTO>> GetDocument(DocumentRequest documentRequest)
    {
        _logger.Information("Starting document retrieval for DocumentId {DocumentId} requested by User {UserName}", documentRequest.DocumentId, documentRequest.UserName);

        try
        {
            // Access the repository
            var dataResponse = await _documentRepository.FindAsync(document => document.DocumentId == documentRequest.DocumentId);

            _logger.Information("Successfully retrieved document data for DocumentId {DocumentId}", documentRequest.DocumentId);

            // The lock check needs the WorkItemId from the loaded document, so it can only run
            // after the fetch; content is encoded only once the check passes.
            if (await _workItemReferenceRepository.IsLockedForUserByWorkItemId(dataResponse.WorkItemId, documentRequest.UserName))
            {
                _logger.Error("User {UserName} is not allowed to view document for WorkItemId {WorkItemId} because it is locked", documentRequest.UserName, dataResponse.WorkItemId);
                throw new InvalidOperationException($"User {documentRequest.UserName} is not allowed to view document for WorkItemId {dataResponse.WorkItemId} because it is locked");
            }

            // Create Document Response
            var responseData = new DocumentDTO(
                dataResponse.DocumentId,
                dataResponse.DocumentName,
                Convert.ToBase64String(dataResponse.Document),
                dataResponse.DisplayOrder );

            // Create and return the successful response
            var response = new Response<DocumentDTO>(
                success: true,
                data: responseData);

            return response;
        }
        catch (Exception ex)
        {
            // Log the error with Serilog
            _logger.Error(ex, "Error occurred while retrieving document for DocumentId {DocumentId} requested by User {UserName}", documentRequest.DocumentId, documentRequest.UserName);

            // Rethrow the exception
            throw;
        }
    }

    /// <summary>
    /// Lists the documents of a work item reference and fills in each template field's current
    /// value and whether the user may edit it. Values are read with one template-data query per
    /// distinct template name.
    /// </summary>
    public async Task<Response<List<DocumentListItemDTO>>> ListDocumentFields(DocumentsRequest documentRequest)
    {
        // Any result other than an explicit false from the lock check ends in a throw, because
        // every exception from the check propagates.
        var isLockedForUser = true;

        try
        {
            isLockedForUser = await _workItemReferenceRepository.IsLockedForUserByWorkItemReferenceId(documentRequest.WorkItemReferenceId, documentRequest.UserName);
        }
        catch (NotFoundException ex)
        {
            // Only NotFoundException is logged here before being rethrown; other exceptions from
            // the lock check propagate without this log entry.
            _logger.Error(ex.Message);
            throw;
        }

        if (isLockedForUser)
        {
            _logger.Error("User {UserName} is not allowed to view document fields values for WorkItemReferenceId {WorkItemReferenceId} because it is locked", documentRequest.UserName, documentRequest.WorkItemReferenceId);
            throw new InvalidOperationException($"User {documentRequest.UserName} is not allowed to view document fields values for WorkItemId {documentRequest.WorkItemReferenceId} because it is locked");
        }

        // No object filter is passed, so this returns the user's EditDocField rights across all
        // document fields. Their ObjectGuid values are later matched against each field's ObjectId
        // to set IsEditable.
        var rights = await _rightsRepository.ListUserRelatedRights(documentRequest.UserName, ObjectType.DocumentField, ATRightAllowRight.EditDocField);
        var idsAllowedToEdit = rights.Select(right => right.ObjectGuid).ToList();

        var dataResponse = await _documentRepository.ListDocumentsByWorkItemReference(documentRequest);

        // The mapper reads Cabinet and its field definitions, so the repository's entities must
        // carry them.
        var documents = DocumentListItemDtos(dataResponse, idsAllowedToEdit);

        // GetTemplateDataAsync takes a template name, so documents are grouped by that name to
        // issue one query per template.
        var groupedDocuments = documents.GroupBy(x => x.DocumentTemplateName);

        foreach (var documentGroup in groupedDocuments)
        {
            // The field names become the requested columns. DocumentId is appended so each
            // returned row can be matched back to its document.
            List<string> columns = documentGroup.SelectMany(x => x.DocumentTemplateFields).Select(x => x.FieldName).ToList();
            columns.Add("DocumentId");
            columns.Add("InstanceId");

            // Limits the template query to the documents in this group.
            int[] documentIds = documentGroup.Select(x => x.DocumentId).ToArray();

            var result = await _documentRepository.GetTemplateDataAsync(documentGroup.Key, columns, documentIds);

            foreach (var data in result)
            {
                // The row is indexed by column name, and the DocumentId value is cast to int to
                // find the DTO it belongs to.
                var documentId = (int)data["DocumentId"];
                var document = documents.FirstOrDefault(x => x.DocumentId == documentId);
                foreach (var field in document.DocumentTemplateFields)
                {
                    // The DTO objects in documents are filled in place, so the list built before
                    // the loop is returned with the values set. Each value is the string form of
                    // the row column named like the field.
                    field.FieldValue = data[field.FieldName].ToString();
                }
            }
        }

        var response = new Response<List<DocumentListItemDTO>>(
            success: true,
            data: documents);

        return response;
    }

    /// <summary>
    /// Gives every document the same editable-id list, since field rights do not depend on the
    /// document.
    /// </summary>
    private static List<DocumentListItemDTO> DocumentListItemDtos(List<Atdocument> dataResponse, List<Guid> idsAllowedToEdit)
    {
        return dataResponse.Select(document => MapAtDocumentToDocumentListItemDTO(document, idsAllowedToEdit)).ToList();
    }

    /// <summary>
    /// Renames a document while keeping its stored extension. For example, if the stored name is
    /// "report.pdf", the new name "summary" becomes "summary.pdf", while "summary.pdf" is rejected
    /// with BadRequest. A stored name without a dot yields an empty extension, and the new name is
    /// used as given.
    /// </summary>
    public async Task<CodeResponse<DocumentListItemDTO>> RenameDocument(string userName, RenameDocumentRequest renameDocumentRequest)
    {
        var data = await _documentRepository.FindAsync(document => document.DocumentId == renameDocumentRequest.DocumentId);
        // Takes the text after the last dot; "a.tar.gz" gives ".gz".
        var extension = data.DocumentName?.Contains('.') == true ? $".{data.DocumentName.Split('.').Last()}" : string.Empty;
        if (extension.Length > 0 && renameDocumentRequest.NewName.EndsWith(extension))
        {
            _logger.Error("The new document name should not include the extension {Extension} because it will be appended to the new name upon rename.", extension);
            return new CodeResponse<DocumentListItemDTO>(ResponseCode.BadRequest, $"The new document name should not include the extension {extension} because it will be appended to the new name upon rename.", null);
        }

        // Changes the caller's request object, so RenameDocumentAsync receives the name with the
        // extension appended.
        renameDocumentRequest.NewName += extension;
        
        var isLockedForUser = await _workItemReferenceRepository.IsLockedForUserByWorkItemId(data.WorkItemId, userName);
        
        if(isLockedForUser) 
        {
            _logger.Error("User {UserName} is not allowed to edit document for WorkItemId {WorkItemId} because it is locked", userName, data.WorkItemId);
            return new CodeResponse<DocumentListItemDTO>(ResponseCode.Forbidden, $"User {userName} is not allowed to edit document for WorkItemId {data.WorkItemId} because it is locked", null);
        }

        // The process is found through the work item that owns the document. The EditDocument
        // right is then checked against that process's ObjectId, and an empty result means the
        // user lacks it.
        var process = await _processRepository.FindAsync(process => process.AtworkItems.Any(workItem => workItem.WorkItemId == data.WorkItemId));

        var rights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.Process, ATRightAllowRight.EditDocument, process.ObjectId);

        if (rights.Count == 0)
        {
            _logger.Error("User {UserName} is not allowed to edit documents", userName);
            return new CodeResponse<DocumentListItemDTO>(ResponseCode.Forbidden, "User " + userName + " is not allowed to edit documents", null);
        }

        var response = await _documentRepository.RenameDocumentAsync(userName, renameDocumentRequest);

        // No editable-id list is passed, so every field in the returned DTO has IsEditable false.
        var result = MapAtDocumentToDocumentListItemDTO(response);

        var codeResponse = new CodeResponse<DocumentListItemDTO>(ResponseCode.OK, data: result);

        return codeResponse;
    }

    /// <summary>
    /// Replaces a document's content. The EditDocument right on the owning process is checked
    /// first, then the work item lock; either failure returns Forbidden rather than throwing.
    /// </summary>
    public async Task<CodeResponse<DocumentListItemDTO>> UpdateDocumentContent(string userName, UpdateDocumentContentRequest updateDocumentContentRequest)
    {
        // Finds the process whose work items contain the document, since only the document id is
        // known here.
        var process = await _processRepository.FindAsync(process => process.AtworkItems.Any(workItem => workItem.Atdocuments.Any(document => document.DocumentId == updateDocumentContentRequest.DocumentId)));

        var rights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.Process, ATRightAllowRight.EditDocument, process.ObjectId);

        if (rights.Count == 0)
        {
            _logger.Error("User {UserName} is not allowed to edit documents", userName);
            return new CodeResponse<DocumentListItemDTO>(ResponseCode.Forbidden, "User " + userName + " is not allowed to edit documents", null);
        }

        var data = await _documentRepository.FindAsync(document => document.DocumentId == updateDocumentContentRequest.DocumentId);

        var isLockedForUser = await _workItemReferenceRepository.IsLockedForUserByWorkItemId(data.WorkItemId, userName);

        if(isLockedForUser)
        {
            _logger.Error("User {UserName} is not allowed to edit document for WorkItemId {WorkItemId} because it is locked", userName, data.WorkItemId);
            return new CodeResponse<DocumentListItemDTO>(ResponseCode.Forbidden, $"User {userName} is not allowed to edit document for WorkItemId {data.WorkItemId} because it is locked", null);
        }
        
        var response = await _documentRepository.UpdateDocumentContentAsync(userName, updateDocumentContentRequest);

        // As with rename, the mapper gets no editable-id list, so all fields come back not
        // editable.
        var result = MapAtDocumentToDocumentListItemDTO(response);

        var codeResponse = new CodeResponse<DocumentListItemDTO>(ResponseCode.OK, data: result);

        return codeResponse;
    }

    /// <summary>
    /// Updates field values, or switches the document to another template, after checks on the
    /// lock, the request validator and per-field rights. Any failure throws.
    /// </summary>
    public async Task UpdateDocumentFields(string userName, UpdateDocumentFieldListRequest updateDocumentFieldListRequest)
    {
        // Cabinet is included because the template-change branch needs the current template's
        // name.
        var data = await _documentRepository.FindAsync(document => document.DocumentId == updateDocumentFieldListRequest.DocumentId, document => document.Cabinet);

        var isLockedForUser = await _workItemReferenceRepository.IsLockedForUserByWorkItemId(data.WorkItemId, userName);

        if(isLockedForUser)
        {
            _logger.Error("User {UserName} is not allowed to view document for WorkItemId {WorkItemId} because it is locked", userName, data.WorkItemId);
            throw new InvalidOperationException($"User {userName} is not allowed to view document for WorkItemId {data.WorkItemId} because it is locked");
        }

        // ValidateAndThrowAsync throws a ValidationException when the request fails validation, so
        // nothing after this runs for an invalid request.
        await _updateDocumentFieldsRequestValidator.ValidateAndThrowAsync(updateDocumentFieldListRequest);

        var rights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.DocumentField, ATRightAllowRight.EditDocField);

        //List of DocumentTemplateField that the user is allowed to edit
        var cabinet = await _documentCabinetRepository.FindAsync(cabinet => cabinet.CabinetId == updateDocumentFieldListRequest.DocumentTemplateId, cabinet => cabinet.AtdocumentCabinetDefs);

        // Keeps the names of those template fields whose ObjectId matches a right the user holds.
        var allowedToEditDocumentFields = cabinet.AtdocumentCabinetDefs.Where(field => rights.Any(right => right.ObjectGuid == field.ObjectId))
                                                                       .Select(field => field.FieldName);

        // A requested name missing from the allowed list is rejected, including a name the
        // template does not define. For example, with template fields Amount and Date and a right
        // only on Amount, a request for both throws listing "Date".
        var fieldsWithoutAccess = updateDocumentFieldListRequest.FieldsToUpdate
                                                                .Where(field => !allowedToEditDocumentFields.Contains(field.FieldName))
                                                                .Select(field => field.FieldName)
                                                                .ToList();

        if (fieldsWithoutAccess.Count != 0)
        {
            var fieldsWithoutAccessString = string.Join(", ", fieldsWithoutAccess);
            throw new ForbiddenAccessException($"The following fields are not allowed to be edited: {fieldsWithoutAccessString}");
        }

        // if it is the same template for the document keep going
        if (data.CabinetId == updateDocumentFieldListRequest.DocumentTemplateId)
        {
            await _documentRepository.UpdateDocumentFields(userName, updateDocumentFieldListRequest);
            return;
        }

        await _documentRepository.ChangeTemplateForDocument(userName, data.Cabinet.CabinetName, updateDocumentFieldListRequest);
    }

    /// <summary>
    /// Deletes a document, permanently or by marking it deleted, after checking the DeleteDocument
    /// right on the owning process and the work item's lock.
    /// </summary>
    public async Task<Response<string>> DeleteDocument(string userName, int documentId, bool permanently)
    {
        AtprocessDefinition process;
        // Only read after the try block has finished, by which point it has been assigned.
        List<Atright> rights = null;
        
        try
        {
            var document = await _documentRepository.FindAsync(d => d.DocumentId == documentId);
            // The NotFoundException thrown here is caught below, logged with the stack trace, and
            // rethrown.
            if (document == null)
            {
                _logger.Warning("Document with ID {DocumentId} could not be found or deleted.", documentId);
                throw new NotFoundException($"Document with ID {documentId} does not exist.");
            }
            
            // The work item reference is loaded with its WorkItem to reach the ProcessId that
            // locates the process.
            var workItem = await _workItemReferenceRepository.FindAsync(wReference => wReference.WorkItemId == document.WorkItemId,
                                                                        wRef => wRef.WorkItem);
            
            process = await _processRepository.FindAsync(process => process.ProcessId == workItem.WorkItem.ProcessId);
            
            rights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.Process, ATRightAllowRight.DeleteDocument, process.ObjectId);
        }
        catch (Exception ex)
        {
            _logger.Error($"Error occurred while checking user rights for document deletion {documentId} with error: {ex.Message}");
            _logger.Error($"Full stackTrace: {ex.StackTrace}");
            throw;
        }
        
        if (rights.Count == 0)
        {
            _logger.Error("User " + userName + " is not allowed to delete documents");
            throw new ForbiddenAccessException("User " + userName + " is not allowed to delete documents");
        }
        
        _logger.Information("User {UserName} requested to delete document ID {DocumentId} (Permanently: {Permanently}).", userName, documentId, permanently);

        // Reloaded with WorkItem so LockedBy can be read. An empty LockedBy, or one equal to the
        // user, allows the delete; any other user blocks it.
        var data = await _documentRepository.FindAsync(document => document.DocumentId == documentId, doc => doc.WorkItem);
        
        if (!string.IsNullOrEmpty(data.WorkItem.LockedBy) && data.WorkItem.LockedBy != userName)
        {
            _logger.Error("User {UserName} is not allowed to delete document for WorkItemId {WorkItemId} because it is locked", userName, data.WorkItemId);
            throw new InvalidOperationException($"User {userName} is not allowed to delete document for WorkItemId {data.WorkItemId} because it is locked");
        }

        // A false result is not thrown; it is logged as a warning and carried as Success in the
        // response.
        var result = await _documentRepository.DeleteDocumentAsync(documentId, permanently);

        if (!result)
        {
            _logger.Warning("Document with ID {DocumentId} could not be found or deleted.", documentId);
        }

        // The message reads "permanently deleted" when permanently is true and "marked as deleted"
        // otherwise.
        return new Response<string>(
            data: $"Document with ID {documentId} {(permanently ? "permanently deleted" : "marked as deleted")}",
            success: result);
    }

    /// <summary>
    /// Attaches a new document to a process after checking the AttachDocument right. The result is
    /// returned with IsEditable set from the user's field rights on the new document's template.
    /// </summary>
    public async Task<Response<DocumentListItemDTO>> AddDocument(string userName, AddDocumentRequest documentRequest)
    {
        var process = await _processRepository.FindAsync(process => process.ProcessId == documentRequest.ProcessId);

        var processRights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.Process, ATRightAllowRight.AttachDocument, process.ObjectId);

        if (processRights.Count == 0)
        {
            _logger.Error("User {UserName} is not allowed to add documents", userName);
            throw new ForbiddenAccessException("User " + userName + " is not allowed to add documents");
        }

        var dataResponse = await _documentRepository.AddDocumentAsync(userName, documentRequest);

        // Collects the ObjectIds of the new document's template fields, so the rights lookup is
        // limited to those fields.
        var selectedTemplateFields = dataResponse.Cabinet.AtdocumentCabinetDefs.Select(field => field.ObjectId).ToArray(); 

        var editDocumentFieldRights = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.DocumentField, ATRightAllowRight.EditDocField, selectedTemplateFields);

        // Keeps the template field ids that have at least one matching right, with duplicates
        // removed.
        var editableFieldsIds = dataResponse.Cabinet.AtdocumentCabinetDefs.Where(field => editDocumentFieldRights.Any(right => right.ObjectGuid == field.ObjectId)).Select(field => field.ObjectId).Distinct().ToList();

        var result = MapAtDocumentToDocumentListItemDTO(dataResponse, editableFieldsIds);

        return new Response<DocumentListItemDTO>(
            data: result,
            success: true);
    }

    /// <summary>
    /// Builds the list DTO from a document entity and its template. PopulatingContent is true when
    /// the content bytes are not null. FieldType casts the stored numeric data type id to the enum.
    /// IsEditable is true only when an id list is given and contains the field's ObjectId.
    /// </summary>
    private static DocumentListItemDTO MapAtDocumentToDocumentListItemDTO(Atdocument document, List<Guid> idsAllowedToEdit = null)
    {
        return new DocumentListItemDTO
        {
            PopulatingContent = document.Document != null,
            DocumentId = document.DocumentId,
            DocumentName = document.DocumentName,
            DisplayOrder = document.DisplayOrder,
            DocumentTemplateId = document.CabinetId,
            DocumentTemplateName = document.Cabinet?.CabinetName,
            DocumentSize = document.DocumentSize,
            UserName = document.UserName,
            LastModified = document.LastModified,
            DocumentTemplateFields = document.Cabinet.AtdocumentCabinetDefs.Select(field => new CabinetFieldDto
            {
                FieldId = field.FieldId,
                FieldName = field.FieldName,
                FieldType = (ATDocumentFieldType)field.FieldDataTypeId,
                FieldTypeName = field.FieldDataType,
                IsEditable = idsAllowedToEdit?.Contains(field.ObjectId) ?? false
            }).ToList()
        };
    }
}
