/*
 * Serves document-template data. It lists the process default templates, returns one template with
 * its field definitions, builds per-group view and edit flags for the templates linked to a
 * process, and returns a user's allowed fields marked as editable or not. Reads go through the
 * cabinet repository and are projected into response DTOs, wrapped in Response objects with a
 * success flag and an optional message. Rights come from the rights repository and are matched to
 * fields by comparing a right's ObjectGuid with a field's ObjectId. Create and update run
 * FluentValidation first, so the repository is reached only when the request passes.
 */
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using DORBENO.DatabaseAccess.Interfaces;
using Serilog;


namespace DORBENO.Services
{
    public class DocumentTemplateService : IDocumentTemplateService
    {
        /// <summary>
        /// Injected collaborators, set once in the constructor; the class keeps no other state
        /// between calls.
        /// </summary>
        private readonly IRightsRepository _rightsRepository;
        private readonly IDocumentCabinetRepository _documentCabinetRepository;
        private readonly IProcessDocumentTemplateRightsService _processDocumentTemplateRightsService;
        private readonly IValidator<CreateDocumentTemplateRequest> _createDocumentTemplateRequestValidator;
        private readonly IValidator<UpdateDocumentTemplateRequest> _updateDocumentTemplateRequestValidator;
        private readonly ILogger _logger;

        public DocumentTemplateService(
            IRightsRepository rightsRepository,
            IDocumentCabinetRepository documentCabinetRepository,
            IProcessDocumentTemplateRightsService processDocumentTemplateRightsService,
            IValidator<CreateDocumentTemplateRequest> createDocumentTemplateRequestValidator,
            IValidator<UpdateDocumentTemplateRequest> updateDocumentTemplateRequestValidator,
            ILogger logger)
        {
            _rightsRepository = rightsRepository;
            _documentCabinetRepository = documentCabinetRepository;
            _processDocumentTemplateRightsService = processDocumentTemplateRightsService;
            _createDocumentTemplateRequestValidator = createDocumentTemplateRequestValidator;
            _updateDocumentTemplateRequestValidator = updateDocumentTemplateRequestValidator;
            _logger = logger;
        }

        /// <summary>
        /// The only response built here reports success; an empty repository result gives an empty
        /// collection with the flag still true.
        /// </summary>
        public async Task<Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>> ListDocumentTemplates(BaseRequest request)
        {
            _logger.Information("Starting ListDocumentTemplates for User {UserName}", request.UserName);

            var documentTemplateData = await _documentCabinetRepository.GetProcessDefaultDocumentTemplate();

            // The numeric TemplateTypeId is cast straight to the enum without a range check.
            // ToList().AsReadOnly() wraps the list so callers cannot add or remove items through
            // the returned collection.
            var documentTemplates = documentTemplateData
                .Select(template => new DocumentTemplateListItemResponseDTO(
                    template.CabinetId,
                    template.CabinetName,
                    template.CabinetDescription,
                    (Core.Enums.ATTemplateType)template.TemplateTypeId,
                    template.TemplateType.Name,
                    template.CreateDate,
                    template.ModifyDate))
                .ToList()
                .AsReadOnly();

            _logger.Information("Successfully retrieved {DocumentTemplatesCount} document templates for User {UserName}",
                documentTemplates.Count, request.UserName);

            return new Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>
               (documentTemplates, true);

        }

        /// <summary>
        /// Works in three steps: the template links for the process, the document-field rights held
        /// by the group, then the templates those links point to. Each field of each template then
        /// gets a view flag and an edit flag.
        /// </summary>
        public async Task<Response<List<DocumentTemplateLimitResponseDTO>>> GetLimitDocumentTemplatesDataById(GetDocumentLimitTemplatesRequest request)
        {
            _logger.Information("Retrieving all limit document templates");
            var limitTemplatesData = await _processDocumentTemplateRightsService.ListProcessLimitTemplate(request.ProcessId);

            _logger.Information("Retrieving all rights for document fields");
            // Filters on UserGuid equal to the request's GroupId, so only rights assigned to that
            // group are loaded, and only those for document fields.
            var rights = await _rightsRepository
                .ListAsync(right => ((right.UserGuid == request.GroupId) && (right.ObjectType == (int)Core.Enums.ObjectType.DocumentField)));

            _logger.Information("Retrieving all rights for document fields");
            // The ids come from each link's DocumentTemplateObjectId and are passed in link order,
            // duplicates included.
            var result = await _documentCabinetRepository
                .GetDocumentTemplatesByIds(limitTemplatesData.Select(t => t.DocumentTemplateObjectId).ToArray());

            _logger.Information("Processing allowed templates specific logic");
            // A field's view flag is true when any loaded right has ObjectGuid equal to the
            // field's ObjectId and AllowRights equal to ViewDocField. The edit flag uses the same
            // test with EditDocField. Example: with one right {field A, ViewDocField}, field A
            // gets (true, false) and field B gets (false, false). Each flag scans the whole rights
            // list.
            var documentTemplatesData = result
                .Select(template => new DocumentTemplateLimitResponseDTO
                {
                    TemplateId = template.ObjectId,
                    TemplateName = template.CabinetName,
                    Fields = template.AtdocumentCabinetDefs
                        .Select(cabinetDef => new ProcessFieldPermissionsDTO(
                            cabinetDef.FieldId,
                            cabinetDef.ObjectId,
                            cabinetDef.FieldName,
                            rights.Any(right => right.ObjectType == (int)Core.Enums.ObjectType.DocumentField && right.ObjectGuid == cabinetDef.ObjectId && right.AllowRights == (int)Core.Enums.ATRightAllowRight.ViewDocField),
                            rights.Any(right => right.ObjectType == (int)Core.Enums.ObjectType.DocumentField && right.ObjectGuid == cabinetDef.ObjectId && right.AllowRights == (int)Core.Enums.ATRightAllowRight.EditDocField)
                        )).ToArray()
                })
                .ToList();

            _logger.Information("Successfully retrieved {DocumentTemplatesCount} document templates for User {UserName}",documentTemplatesData.Count, request.UserName);

            if (documentTemplatesData == null)
            {
                _logger.Error("No limit document template were found");
                return new Response<List<DocumentTemplateLimitResponseDTO>>
                    (null, false, "Limit document templates were not found.");
            }

            return new Response<List<DocumentTemplateLimitResponseDTO>>
                (documentTemplatesData, true);
        }

        /// <summary>
        /// A null result from the repository produces a failure response with a message instead of
        /// an exception. Otherwise the template's fields are mapped in the order the repository
        /// returns them.
        /// </summary>
        public async Task<Response<DocumentTemplateResponseDTO>> GetDocumentTemplateDataById(GetDocumentTemplateRequest request)
        {
            _logger.Information("Starting GetDocumentTemplateDataById for User {UserName}", request.UserName);

            var documentTemplateData = await _documentCabinetRepository.GetDocumentTemplateById(request.TemplateId);

            if (documentTemplateData == null)
            {
                _logger.Error("No document template was found by {templateId} for User {UserName}", request.TemplateId, request.UserName);
                return new Response<DocumentTemplateResponseDTO>
                    (null, false, "Document template not found.");
            }

            // The DTO constructor is positional. Here the type enum and type name come before the
            // description, unlike the list-item DTO, so the argument order must match this
            // constructor exactly.
            var documentTemplateResponse = new DocumentTemplateResponseDTO(
                documentTemplateData.CabinetId,
                documentTemplateData.CabinetName,
                (Core.Enums.ATTemplateType)documentTemplateData.TemplateTypeId,
                documentTemplateData.TemplateType.Name,
                documentTemplateData.CabinetDescription,
                documentTemplateData.DbConnectionId,
                documentTemplateData.DbName,
                documentTemplateData.AtdocumentCabinetDefs.Select(templateDef => new DocumentTemplateFieldListItemDTO(
                        templateDef.FieldId,
                        templateDef.FieldName,
                        templateDef.FieldDescription,
                        templateDef.FieldDataType,
                        templateDef.FieldSize,
                        templateDef.DefaultValue,
                        templateDef.Display
                    )).ToArray()
            );

            // The whole DTO is passed as a Serilog property. Without the @ destructuring operator
            // it is rendered through its ToString.
            _logger.Information("Successfully retrieved {DocumentTemplate} document template for User {UserName} by template Id {templateId}", documentTemplateResponse, request.UserName, request.TemplateId);

            return new Response<DocumentTemplateResponseDTO>
                (documentTemplateResponse, true);
        }

        /// <summary>
        /// The repository picks the fields the user may see. Edit rights are then fetched only for
        /// those fields, and a field is editable when its ObjectId appears among the returned
        /// rights' ObjectGuid values.
        /// </summary>
        public async Task<Response<DocumentTemplateFieldListResponseDTO>> GetDocumentTemplateFieldsById(GetDocumentTemplateRequest request)
        {
            _logger.Information("Starting GetDocumentTemplateFieldsById for User {UserName} and TemplateId {TemplateId}",request.UserName, request.TemplateId);

            _logger.Information("Retrieving allowed template fields for User {UserName} and TemplateId {TemplateId}",request.UserName, request.TemplateId);
            var cabinet = await _documentCabinetRepository.GetAllowedTemplateFields(
                request.UserName, 
                request.TemplateId);

            // Collecting these ids limits the rights query to the fields of this one template
            // instead of all of the user's document-field rights.
            var requestedFieldObjectIds = cabinet.AtdocumentCabinetDefs
                .Select(cabinetDef => cabinetDef.ObjectId).ToArray();

            _logger.Information("Retrieved allowed template fields for TemplateId {TemplateId}", request.TemplateId);

            _logger.Information("Retrieving edit rights for User {UserName}", request.UserName);
            var editRights = await _rightsRepository.ListUserRelatedRights(
                request.UserName,
                objectType: Core.Enums.ObjectType.DocumentField,
                allowRight: Core.Enums.ATRightAllowRight.EditDocField,
                objectIds: requestedFieldObjectIds);

            // Only the ObjectGuid of each right is needed for the per-field Contains check below.
            var fieldsAvailableToEdit = editRights.Select(right => right.ObjectGuid).ToArray();
            _logger.Information("Retrieved {EditRightsCount} edit rights for User {UserName}", editRights.Count, request.UserName);

            _logger.Information("Processing template fields for TemplateId {TemplateId}", request.TemplateId);
            // Each field must carry a FieldDataTypeId, because reading .Value on an empty nullable
            // throws InvalidOperationException. FieldTypeName is the enum member's name, or the
            // number as text when no member matches. A null DefaultValue becomes an empty string,
            // so FieldValue is always a string.
            var responseDto = new DocumentTemplateFieldListResponseDTO
            {
                TemplateId = cabinet.CabinetId,
                TemplateName = cabinet.CabinetName,
                Fields = cabinet.AtdocumentCabinetDefs
                    .Select(cabinetDef => new CabinetFieldDto
                    {
                        FieldId = cabinetDef.FieldId,
                        FieldName = cabinetDef.FieldName,
                        FieldType = (Core.Enums.ATDocumentFieldType)(cabinetDef.FieldDataTypeId.Value),
                        FieldTypeName = ((Core.Enums.ATDocumentFieldType)cabinetDef.FieldDataTypeId.Value).ToString(),
                        FieldSize = cabinetDef.FieldSize,
                        FieldValue = cabinetDef.DefaultValue ?? string.Empty,
                        IsEditable = fieldsAvailableToEdit.Contains(cabinetDef.ObjectId)
                    }).ToArray()
            };

            _logger.Information("Processed {FieldsCount} fields for TemplateId {TemplateId}", responseDto.Fields.Length, request.TemplateId);

            _logger.Information("Successfully completed GetDocumentTemplateFieldsById for User {UserName} and TemplateId {TemplateId}", request.UserName, request.TemplateId);

            return new Response<DocumentTemplateFieldListResponseDTO>
                (responseDto, true);
        }

        /// <summary>
        /// ValidateAndThrowAsync throws FluentValidation's ValidationException, carrying the
        /// failures, when the request is invalid. The repository call is then skipped and the
        /// exception reaches the caller. Nothing is returned on success.
        /// </summary>
        public async Task CreateDocumentTemplate(CreateDocumentTemplateRequest request)
        {
            await _createDocumentTemplateRequestValidator.ValidateAndThrowAsync(request);

            await _documentCabinetRepository.CreateDocumentTemplate(request);
        }

        /// <summary>
        /// Same validate-then-persist order as creation, using the update validator before the
        /// repository's UpdateDocumentTemplate.
        /// </summary>
        public async Task UpdateDocumentCabinet(UpdateDocumentTemplateRequest request)
        {
            await _updateDocumentTemplateRequestValidator.ValidateAndThrowAsync(request);

            await _documentCabinetRepository.UpdateDocumentTemplate(request);
        }
    }
}
