/*
 * Serves folder fields three ways: the fields of one work item with their stored values, blank
 * field templates for a process, and a batch save of edited values. Each path first gates access,
 * through a lock check on the work item and per-field rights from the rights repository, and only
 * then reads or writes through the field definition repository. Rights come back as records whose
 * AllowRights holds either the View or the Edit flag, and their ObjectGuid values are gathered
 * into sets that are tested against each definition's ObjectId. Option fields also load their
 * selectable choices by passing the definition's InitialValue to a repository query. Most outcomes
 * are returned as a CodeResponse with a ResponseCode, though validation failures and unknown
 * instance types throw.
 */
using System.ComponentModel.DataAnnotations;
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Serilog;

namespace DORBENO.Services;

public class FolderFieldService(
    IWorkItemReferenceRepository workItemReferenceRepository,
    IRightsRepository rightsRepository,
    IFieldDefinitionRepository fieldDefinitionRepository,
    IValidator<UpdateFieldListOfValuesRequest> updateFieldListOfValuesRequestValidator,
    ILogger logger) : IFolderFieldService
{
    private IWorkItemReferenceRepository _workItemReferenceRepository = workItemReferenceRepository;
    private IRightsRepository _rightsRepository = rightsRepository;
    private IFieldDefinitionRepository _fieldDefinitionRepository = fieldDefinitionRepository;
    private IValidator<UpdateFieldListOfValuesRequest> _updateFieldListOfValuesRequestValidator = updateFieldListOfValuesRequestValidator;
    private readonly ILogger _logger = logger;

    /// <summary>
    /// Checks run in a fixed order before any field data is read: a zero id returns BadRequest, a
    /// failing lock lookup returns NotFound, and a locked item returns Forbidden.
    /// </summary>
    public async Task<CodeResponse<FolderFieldListDTO>> ListFolderFieldItems(FolderFieldRequest folderFieldRequest)
    {
        _logger.Information("Starting ListFolderFieldItems for User {UserName}", folderFieldRequest.UserName);

        if (folderFieldRequest.WorkItemReferenceId == 0)
        {
            _logger.Error("WorkItemReferenceId cannot be 0");
            return new CodeResponse<FolderFieldListDTO>(
                responseCode: ResponseCode.BadRequest,
                message: "WorkItemReferenceId cannot be 0",
                data: null);
        }

        // Starts as true so the variable is definitely assigned; the try block either overwrites
        // it or returns.
        bool isLockedForUser = true;
        try
        {
            isLockedForUser = await _workItemReferenceRepository.IsLockedForUserByWorkItemReferenceId(folderFieldRequest.WorkItemReferenceId, folderFieldRequest.UserName);
        }
        catch (Exception e)
        {
            _logger.Error(e.Message);
            return new CodeResponse<FolderFieldListDTO>(
                responseCode: ResponseCode.NotFound,
                message: e.Message,
                data: null);
        }

        if (isLockedForUser)
        {
            var message = $"User {folderFieldRequest.UserName} is not allowed to view field values for WorkItemReferenceId {folderFieldRequest.WorkItemReferenceId} because it is locked";
            _logger.Error(message);
            return new CodeResponse<FolderFieldListDTO>(
                responseCode: ResponseCode.Forbidden,
                message: message,
                data: null);
        }

        // Get fields for this work item
        List<AtfieldDefinition> fieldDefinitions = await _fieldDefinitionRepository
            .ListFieldDefinitionsAndInstancesByWorkItemReferenceIdAsync(folderFieldRequest.WorkItemReferenceId,
                folderFieldRequest.UserName);
        
        // Both View and Edit rights are fetched, but only Edit entries are kept here, so a field
        // is marked editable only when its ObjectId has an Edit right.
        var allowedRightsToEditFields = await _rightsRepository.ListUserRelatedRights(folderFieldRequest.UserName, ObjectType.FolderField, ATRightAllowRight.ViewFolderField, ATRightAllowRight.EditFolderField);
        HashSet<Guid> allowedToEditFields = allowedRightsToEditFields
            .Where(right => right.AllowRights == (int)ATRightAllowRight.EditFolderField)
            .Select(right => right.ObjectGuid)
            .ToHashSet();

        // Task.WhenAll runs the per-definition lambdas together and returns their results in the
        // same order as fieldDefinitions. Only Option definitions await a repository call; the
        // others complete without awaiting.
        FolderFieldItem[] fieldList = await Task.WhenAll(fieldDefinitions.Select(async fDefinition =>
        {
            // Only the first instance in the collection that matches the data type is used. With
            // no instance, or with a data type outside the four cases, the id is null.
            int? fieldInstanceId =
                fDefinition.DataType switch
                {
                    FieldDataType.Date => fDefinition.AtfieldInstanceDates.FirstOrDefault()?.FieldInstanceId,
                    FieldDataType.Number => fDefinition.AtfieldInstanceNumbers.FirstOrDefault()?.FieldInstanceId,
                    FieldDataType.String => fDefinition.AtfieldInstanceStrings.FirstOrDefault()?.FieldInstanceId,
                    FieldDataType.Option => fDefinition.AtfieldInstanceOptions.FirstOrDefault()?.FieldInstanceId,
                    _ => null
                };

            // Values are turned into text with ToString, so dates and numbers are formatted by the
            // current culture. With no instance the value is null.
            string? fieldValue =
                fDefinition.DataType switch
                {
                    FieldDataType.Date => fDefinition.AtfieldInstanceDates.FirstOrDefault()?.FieldValue.ToString(),
                    FieldDataType.Number => fDefinition.AtfieldInstanceNumbers.FirstOrDefault()?.FieldValue
                        .ToString(),
                    FieldDataType.String => fDefinition.AtfieldInstanceStrings.FirstOrDefault()?.FieldValue.ToString(),
                    FieldDataType.Option => fDefinition.AtfieldInstanceOptions.FirstOrDefault()?.FieldValue.ToString(),
                    _ => null
                };

            List<string>? fieldOptions = null;
            
            // For Option fields InitialValue is the source of the choices query, so it is replaced
            // by the loaded choices and left null in the returned item.
            if (fDefinition.DataType == FieldDataType.Option)
            {
                fieldOptions = await _fieldDefinitionRepository.ListFieldOptionsByInitialValueSqlAsync(fDefinition.InitialValue);
            }
            
            // The InstanceType cast relies on FieldInstanceType and FieldDataType sharing the same
            // numeric values.
            return new FolderFieldItem()
            {
                FieldId = fDefinition.FieldId,
                FieldProcessId = fDefinition.ProcessId,
                FieldInstanceId = fieldInstanceId,
                FieldName = fDefinition.FieldName,
                InstanceType = (FieldInstanceType)fDefinition.DataType,
                FieldValue = fieldValue,
                DataType = fDefinition.DataType,
                Index = fDefinition.Index,
                Alias = fDefinition.Alias,
                InitialValue = fDefinition.DataType != FieldDataType.Option ? fDefinition.InitialValue : null,
                FieldOptions = fieldOptions,
                EditAllowed = allowedToEditFields.Contains(fDefinition.ObjectId)
            };
        }));

        var folderFieldListDto = new FolderFieldListDTO()
        {
            WorkItemReferenceId = folderFieldRequest.WorkItemReferenceId,
            FieldList = fieldList
        };

        _logger.Information("Successfully retrieved {Count} folder field items for User {UserName}",
            folderFieldListDto.FieldList.Length, folderFieldRequest.UserName);

        return new CodeResponse<FolderFieldListDTO>(
            responseCode: ResponseCode.OK,
            message: "",
            data: folderFieldListDto);
    }

    /// <summary>
    /// Returns empty templates for every displayed field of a process: no work item is involved, so
    /// there is no lock check, FieldInstanceId is 0 and FieldValue is empty.
    /// </summary>
    public async Task<CodeResponse<List<FolderFieldItem>>> ListFolderFieldItems(FolderFieldsByProcessIdRequest request)
    {
        _logger.Information("Starting ListFolderFieldItems for User {UserName} with ProcessId {ProcessId}", request.UserName, request.ProcessId);

        var rightsToView = await _rightsRepository.ListUserRelatedRights(request.UserName, ObjectType.FolderField, ATRightAllowRight.ViewFolderField, ATRightAllowRight.EditFolderField);
        // Visibility depends only on a View right. With rights (G1, View) and (G2, Edit), the
        // field with ObjectId G1 is listed with EditAllowed false, and the field with G2 is left
        // out even though it could be edited.
        HashSet<Guid> allowedToViewFields = rightsToView
            .Where(right => right.AllowRights == (int)ATRightAllowRight.ViewFolderField)
            .Select(right => right.ObjectGuid)
            .ToHashSet();
        HashSet<Guid> allowedToEditFields = rightsToView
            .Where(right => right.AllowRights == (int)ATRightAllowRight.EditFolderField)
            .Select(right => right.ObjectGuid)
            .ToHashSet();
        
        _logger.Information("Retrieved {Count} rights for User {UserName}", rightsToView.Count, request.UserName);

        // Only definitions of the requested process that have Display set are considered.
        List<AtfieldDefinition> fieldDefinitions = await _fieldDefinitionRepository.ListAsync(
            fieldDefinition => fieldDefinition.ProcessId == request.ProcessId
                               && fieldDefinition.Display);

        _logger.Information("Retrieved {Count} fields for ProcessId {ProcessId}", fieldDefinitions.Count, request.ProcessId);

        // Choices are fetched one at a time for every Option definition, including those later
        // removed by the view filter. Because each is keyed by FieldId, the lookup in the
        // projection finds an entry for every Option field; Add throws if two definitions share a
        // FieldId.
        Dictionary<int, List<string>> fieldOptions = new Dictionary<int, List<string>>();
        foreach (var def in fieldDefinitions.Where(def => def.DataType == FieldDataType.Option))
        {
            var options = await _fieldDefinitionRepository.ListFieldOptionsByInitialValueSqlAsync(def.InitialValue);
            fieldOptions.Add(def.FieldId, options);
        }

        // Items are sorted by Index, falling back to FieldId when Index is null; a field with no
        // Index and FieldId 7 sorts as if its Index were 7.
        var folderFieldItems = fieldDefinitions
            .Where(fDefinition => allowedToViewFields.Contains(fDefinition.ObjectId))
            .Select(fieldDef => new FolderFieldItem()
            {
                FieldId = fieldDef.FieldId,
                FieldInstanceId = 0,
                FieldProcessId = fieldDef.ProcessId,
                DataType = fieldDef.DataType,
                InstanceType = (FieldInstanceType)fieldDef.DataType,
                FieldName = fieldDef.FieldName,
                FieldValue = string.Empty,
                Index = fieldDef.Index,
                Alias = fieldDef.Alias,
                InitialValue = fieldDef.DataType != FieldDataType.Option ? fieldDef.InitialValue : null,
                FieldOptions = fieldDef.DataType == FieldDataType.Option ? fieldOptions[fieldDef.FieldId] : null,
                EditAllowed = allowedToEditFields.Contains(fieldDef.ObjectId)
            })
            .OrderBy(fields => fields.Index ?? fields.FieldId)
            .ToList();

        
        _logger.Information("Successfully retrieved {Count} folder field items for User {UserName}",
            folderFieldItems.Count, request.UserName);

        return new CodeResponse<List<FolderFieldItem>>(
            responseCode: ResponseCode.OK,
            message: "",
            data: folderFieldItems);
    }

    /// <summary>
    /// Saves a batch of edited values for one work item in this order: lock check, request
    /// validation, edit-right check for every referenced definition, grouping by type, and then a
    /// single repository write.
    /// </summary>
    public async Task<CodeResponse<string>> UpdateFieldListOfValues(string userName, UpdateFieldListOfValuesRequest updateFieldListOfValuesRequest)
    {
        // The lock check comes before validation, so a locked item returns Forbidden even for a
        // malformed request. Exceptions from this lookup are not caught here.
        if (await _workItemReferenceRepository.IsLockedForUserByWorkItemId(updateFieldListOfValuesRequest.WorkItemId,userName))
        {
            var message = $"User {userName} is not allowed to edit field values for WorkItemId {updateFieldListOfValuesRequest.WorkItemId} because it is locked";
            _logger.Error(message);
            return new CodeResponse<string>(
                responseCode: ResponseCode.Forbidden,
                message: null,
                errorMessage: message);
        }

        // A failed validation throws a ValidationException rather than returning a CodeResponse.
        await _updateFieldListOfValuesRequestValidator.ValidateAndThrowAsync(updateFieldListOfValuesRequest);

        var dateFields = new List<UpdateFolderFieldValueRequest>();
        var numberFields = new List<UpdateFolderFieldValueRequest>();
        var stringFields = new List<UpdateFolderFieldValueRequest>();
        var optionFields = new List<UpdateFolderFieldValueRequest>();
        
        // Definitions are found by the requested FieldIds. An id that matches no definition is not
        // listed in the result, so it is not rejected by the rights check below.
        var fieldIds = updateFieldListOfValuesRequest.UpdatedFields.Select(f => f.FieldId).ToArray();
        var fieldDefinitions =
            await _fieldDefinitionRepository.ListAsync(fieldDefinition => fieldIds.Contains(fieldDefinition.FieldId));
        
        // Edit rights are requested only for the ObjectIds of the loaded definitions. A definition
        // whose ObjectId has no such right blocks the whole batch, for example with the message
        // ending in "4, 9", and nothing is written.
        var rightsOfFieldDefinitions = await _rightsRepository.ListUserRelatedRights(userName, ObjectType.FolderField, ATRightAllowRight.EditFolderField, fieldDefinitions.Select(f => f.ObjectId).ToArray());
        var rightIds = rightsOfFieldDefinitions.Select(right => right.ObjectGuid).Distinct().ToArray();
        var defsWithoutRights = fieldDefinitions.Where(fieldDefinition => !rightIds.Contains(fieldDefinition.ObjectId)).ToList();

        if (defsWithoutRights.Any())
        {
            var message = $"User {userName} does not have rights to update the following field definitions: {string.Join(", ", defsWithoutRights.Select(f => f.FieldId))}";
            _logger.Error(message);
            return new CodeResponse<string>(
                responseCode: ResponseCode.Forbidden,
                message: null,
                errorMessage: message);
        }
        
        // Updates are grouped by the InstanceType sent in the request, not by the stored
        // definition's DataType.
        foreach (var updateFolderFieldValueRequest in updateFieldListOfValuesRequest.UpdatedFields)
        {
            switch (updateFolderFieldValueRequest.InstanceType)
            {
                case FieldInstanceType.Date:
                    dateFields.Add(updateFolderFieldValueRequest);
                    break;
                case FieldInstanceType.Number:
                    numberFields.Add(updateFolderFieldValueRequest);
                    break;
                case FieldInstanceType.String:
                    stringFields.Add(updateFolderFieldValueRequest);
                    break;
                case FieldInstanceType.Option:
                    optionFields.Add(updateFolderFieldValueRequest);
                    break;
                default:
                    // An InstanceType outside the four known cases aborts the whole batch before
                    // anything is written.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
            // All four groups go to the repository in a single call together with the WorkItemId.
            // Its result is placed in the success message as the number of updated values.
            var result = await _fieldDefinitionRepository.UpdateFieldListOfValues(dateFields, numberFields, stringFields, optionFields, 
            updateFieldListOfValuesRequest.WorkItemId);

        var successMessage = $"Successfully updated {result} field values for WorkItemId {updateFieldListOfValuesRequest.WorkItemId}";
        _logger.Information(successMessage);
        return new CodeResponse<string>(
            responseCode: ResponseCode.OK,
            message: null,
            additionalData: successMessage);
    }
}
