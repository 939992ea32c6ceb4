using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.DatabaseAccess;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.Core.Services;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using Serilog;

namespace DORBENO.Services
{
    /// <summary>
    /// Provides services related to rights management.
    /// </summary>
    public class RightsService : IRightsService
    {
        private IRightsRepository RightsRepository;
        private IButtonRepository ButtonRepository;
        private IQueueRepository QueueRepository;
        private IFieldDefinitionRepository FieldDefinitionRepository;
        private IDocumentCabinetRepository DocumentCabinetRepository;
        private IProcessRepository ProcessRepository;
        private IUserRepository UserRepository;
        private readonly ILogger Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RightsService"/> class.
        /// </summary>
        /// <param name="rightsRepository">The rights repository.</param>
        /// <param name="buttonRepository">The button repository.</param>
        public RightsService(
            IRightsRepository rightsRepository,
            IButtonRepository buttonRepository,
            IQueueRepository queueRepository,
            IFieldDefinitionRepository fieldDefinitionRepository,
            IDocumentCabinetRepository documentCabinetRepository,
            IProcessRepository processRepository,
            IUserRepository userRepository,
            ILogger logger)
        {
            RightsRepository  = rightsRepository;
            ButtonRepository = buttonRepository;
            QueueRepository = queueRepository;
            this.FieldDefinitionRepository = fieldDefinitionRepository;
            DocumentCabinetRepository = documentCabinetRepository;
            ProcessRepository = processRepository;
            UserRepository = userRepository;
            Logger = logger;
        }

        /// <summary>
        /// Updates the rights based on the provided update request.
        /// </summary>
        /// <param name="request">The update right request.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task UpdateRights(UpdateRightRequest request)
        {
            Logger.Information("Starting updating permissions by User {UserName}", request.UserName);
            var updatedRightsCount = await this.RightsRepository.UpdateRight(request.UpdateRequestItem.ToList());
            Logger.Information("{count} rights updated by user {userName}", updatedRightsCount, request.UserName);
        }

        /// <summary>
        /// Lists the process rights corresponding to the provided request.
        /// </summary>
        /// <param name="request">The <see cref="ListProcessRightsRequest"/> containing the request parameters.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation, containing the <see cref="Response{ProcessPermissionsDTO}"/> with the list of process permissions.</returns>
        public async Task<Response<ProcessPermissionsDTO>> ListProcessRights(ListProcessRightsRequest request)
        {
            Logger.Information("Starting to list process rights for ProcessId {ProcessId} and GroupId {GroupId} by User {UserName}",
                    request.ProcessId, request.GroupId, request.UserName);

            // Retrieve rights for the specific group
            Logger.Information("Retrieving rights for GroupId {GroupId}", request.GroupId);
            // One query loads every right held by the group. All later filtering runs in memory
            // over this list.
            var rights = await this.RightsRepository.ListAsync(right => right.UserGuid == request.GroupId);

            // Retrieve process details
            Logger.Information("Retrieving process details for ProcessId {ProcessId}", request.ProcessId);
            var process = await this.ProcessRepository.FindAsync(process => process.ProcessId == request.ProcessId);

            // Retrieve fields within folder containing the process
            Logger.Information("Retrieving folder fields for ProcessId {ProcessId}", request.ProcessId);
            var fields = await this.FieldDefinitionRepository.ListAsync(field => field.ProcessId == request.ProcessId);

            // Retrieve all document templates 
            Logger.Information("Retrieving all document templates");
            // Every document template is loaded, whatever the process. Only the default flag
            // depends on the process.
            var templates = await this.DocumentCabinetRepository.ListAsync();

            // Retrieve default template for the process
            Logger.Information("Retrieving default document template for ProcessId {ProcessId}", request.ProcessId);
            // Document field permissions below come only from this default template's field
            // definitions.
            var defaultTemplate = await this.DocumentCabinetRepository.GetProcessDefaultDocumentTemplate(request.ProcessId);

            // Process rights specific logic
            Logger.Information("Processing rights specific logic");
            // Rights are matched on the process ObjectId guid. Each matching row adds one entry,
            // so repeated rows give repeated values.
            var processRights = rights
                .Where(right =>
                    right.ObjectType == (int)ObjectType.Process &&
                    right.ObjectGuid == process.ObjectId
                )
                .Select(right => (ATRightAllowRight)right.AllowRights) //This service is expecting many atright records as each user will have more than one right for the same object
                .ToList()
                .AsReadOnly();

            // Folder fields permission specific logic
            Logger.Information("Processing folder field rights specific logic");
            // View and edit are separate flags. Each needs a row whose AllowRights equals that
            // exact value, so an edit right does not imply view.
            var folderFields = fields
                .Select(field => new ProcessFieldPermissionsDTO(
                    field.FieldId,
                    field.ObjectId,
                    field.FieldName,
                    rights.Any(
                        right => right.ObjectType == (int)ObjectType.FolderField && 
                            right.ObjectGuid == field.ObjectId && 
                            right.AllowRights == (int)ATRightAllowRight.ViewFolderField),
                    rights.Any(
                        right => right.ObjectType == (int)ObjectType.FolderField && 
                            right.ObjectGuid == field.ObjectId && 
                            right.AllowRights == (int)ATRightAllowRight.EditFolderField)
                    ))
                .ToList()
                .AsReadOnly();

            // All templates list
            Logger.Information("Processing allowed templates specific logic");
            var allowedTemplates = templates
                .Select(template => new DocumentTemplateListItemDTO(template.ObjectId, template.CabinetName, defaultTemplate.ObjectId == template.ObjectId))
                .ToList()
                .AsReadOnly();

            // Document fields permission specific logic
            Logger.Information("Processing document field rights specific logic");
            // Built the same way as the folder fields, but with DocumentField object type and the
            // ViewDocField and EditDocField values.
            var documentFields = defaultTemplate.AtdocumentCabinetDefs
                .Select(cabinetDef => new ProcessFieldPermissionsDTO(
                    cabinetDef.FieldId,
                    cabinetDef.ObjectId,
                    cabinetDef.FieldName,
                    rights.Any(
                        right => right.ObjectType == (int)ObjectType.DocumentField &&
                            right.ObjectGuid == cabinetDef.ObjectId &&
                            right.AllowRights == (int)ATRightAllowRight.ViewDocField
                    ),
                    rights.Any(
                        right => right.ObjectType == (int)ObjectType.DocumentField && 
                            right.ObjectGuid == cabinetDef.ObjectId && 
                            right.AllowRights == (int)ATRightAllowRight.EditDocField)))
                .ToList();

            // Create the result DTO
            Logger.Information("Creating the result DTO");
            var result = new ProcessPermissionsDTO(
                request.ProcessId,
                request.GroupId,
                processRights,
                folderFields,
                allowedTemplates,
                documentFields.AsReadOnly()
            );
            Logger.Information("Successfully listed process rights for ProcessId {ProcessId} and GroupId {GroupId} by User {UserName}",
                request.ProcessId, request.GroupId, request.UserName);
            return new Response<ProcessPermissionsDTO>(result);
        }

        /// <summary>
        /// Lists the queue rights corresponding to the provided request.
        /// </summary>
        /// <param name="request">The <see cref="ListQueuesRightsRequest"/> containing the request parameters.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation, containing the <see cref="Response{QueuePermissionDTO}"/> with the list of queue permissions.</returns>
        public async Task<Response<QueuePermissionDTO>> ListQueuesRights(ListQueuesRightsRequest request)
        {
            Logger.Information("Starting to list queue rights for QueueId {QueueId} and GroupId {GroupId} by User {UserName}",
                request.QueueId, request.GroupId, request.UserName);
            // The group must exist as a user ObjectId. An unknown group throws NotFoundException
            // before any rights are loaded.
            var isGroupValid = await UserRepository.AnyAsync(user => user.ObjectId == request.GroupId);
            if (!isGroupValid)
            {
                Logger.Error($"User {request.UserName} requisted not existing group id {request.GroupId}");
                throw new NotFoundException($"The group id was not found {request.GroupId}");
            }

            // Retrieve rights for the specific group
            Logger.Information("Retrieving rights for GroupId {GroupId}", request.GroupId);
            var rights = await this.RightsRepository.ListAsync(right => right.UserGuid == request.GroupId);

            // Retrieve queue details
            Logger.Information("Retrieving queue details for QueueId {QueueId}", request.QueueId);
            var queue = await this.QueueRepository.FindAsync(queue => queue.Id == request.QueueId);

            // Retrieve buttons for the queue
            Logger.Information("Retrieving buttons for QueueId {QueueId}", request.QueueId);
            // Buttons are selected through their Queue navigation by the numeric queue id.
            var queueButtons = await this.ButtonRepository.ListAsync(button => button.Queue.Id == request.QueueId);

            // Queue specific logic
            Logger.Information("Processing queue rights specific logic");
            // Rights are matched on the queue's ObjectId guid. Repeated rows give repeated values
            // in the array.
            var queueRights = rights
                    .Where(right =>
                        right.ObjectType == (int)ObjectType.Queue &&
                        right.ObjectGuid == queue.ObjectId
                    )
                    .Select(right => (ATRightAllowRight)right.AllowRights) //This service is expecting many atright records as each user will have more than one right for the same object
                    .ToArray();

            // Button specific logic
            Logger.Information("Processing button rights specific logic");
            // Viewing and clicking are checked independently, each by exact AllowRights value, so
            // a click right does not imply view.
            var buttonRights = queueButtons
                .Select(button => new ButtonPermissionDTO
                {
                    ButtonObjectId = button.ObjectId,
                    ButtonName = button.ButtonName,
                    AllowedToView = rights.Any(
                        right => right.ObjectType == (int)ObjectType.Button && right.ObjectGuid == button.ObjectId &&
                            right.AllowRights == (int)ATRightAllowRight.ViewButton
                    ),
                    AllowedToClick = rights.Any(
                        right => right.ObjectType == (int)ObjectType.Button && right.ObjectGuid == button.ObjectId &&
                            right.AllowRights == (int)ATRightAllowRight.ClickButton
                    )
                })
                .ToArray();

            // Create the result DTO
            Logger.Information("Creating the result DTO");
            var result = new QueuePermissionDTO
            {
                QueueObjectId = queue.ObjectId,
                GroupObjectId = request.GroupId,
                QueueRights = queueRights,
                ButtonPermissions = buttonRights
            };
            Logger.Information("Successfully listed queue rights for QueueId {QueueId} and GroupId {GroupId} by User {UserName}",
                request.QueueId, request.GroupId, request.UserName);
            return new Response<QueuePermissionDTO>(result);
        }
    }
}
