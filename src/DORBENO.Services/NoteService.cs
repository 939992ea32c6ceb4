/*
 * Reads and adds notes on a work item, which is reached through a work item reference. Both public
 * methods load the reference together with its work item and refuse the request when another user
 * holds the work item's lock. GetNotes then lists every note stored for that work item and returns
 * them sorted by submit date. AddNote also validates the request and requires the AddNote right on
 * the work item's process. It then passes the text through the message processor, saves the note
 * and returns it. MapToNoteDto gives both methods the same entity-to-item shape.
 */
using FluentValidation;
using DORBENO.Core.DTO;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.DatabaseAccess.Interfaces;
using Serilog;

namespace DORBENO.Services;

public class NoteService : INoteService
{
    private INoteRepository _noteRepository;
    private ILogger _logger;
    private IWorkItemReferenceRepository _workItemReferenceRepository;
    private IProcessRepository _processRepository;
    private IRightsRepository _rightsRepository;
    private IValidator<CreateNoteRequestItem> _createNoteRequestItemValidator;
    private IMessageProcessor _messageProcessor;

    public NoteService(INoteRepository noteRepository,
        ILogger logger, IWorkItemReferenceRepository workItemReferenceRepository,
        IProcessRepository processRepository,
        IRightsRepository rightsRepository,
        IValidator<CreateNoteRequestItem> createNoteRequestItemValidator,
        IMessageProcessor messageProcessor
    )
    {
        _noteRepository = noteRepository;
        _logger = logger;
        _workItemReferenceRepository = workItemReferenceRepository;
        _processRepository = processRepository;
        _rightsRepository = rightsRepository;
        _createNoteRequestItemValidator = createNoteRequestItemValidator;
        _messageProcessor = messageProcessor;
    }

    public async Task<Response<NoteListDTO>> GetNotes(NotesRequest notesRequest)
    {
        _logger.Information("Starting notes retrieval for WorkItemReferenceId {WorkItemReferenceId} requested by User {UserName}", notesRequest.WorkItemReferenceId, notesRequest.UserName);

        try
        {
            // The second argument names the WorkItem navigation, and the lock check below reads
            // WorkItem.LockedBy from it.
            var workItem = await _workItemReferenceRepository.FindAsync(
                wReference => wReference.WorkItemReferenceId == notesRequest.WorkItemReferenceId,
                wRef => wRef.WorkItem
            );

            // A null or empty LockedBy means unlocked, and a lock held by the requester is
            // allowed. For example, LockedBy "userA" with UserName "userB" throws, while the same
            // lock requested by "userA" continues.
            if(!string.IsNullOrEmpty(workItem.WorkItem.LockedBy) && workItem.WorkItem.LockedBy != notesRequest.UserName)
            {
                _logger.Error("User {UserName} is not allowed to view note values for WorkItemId {WorkItemId} because it is locked",
                    notesRequest.UserName,
                    workItem.WorkItemId
                );
                throw new InvalidOperationException($"User {notesRequest.UserName} is not allowed to view note values for WorkItemId {workItem.WorkItemId} because it is locked");
            }

            // Notes are matched on the referenced record's WorkItemId, not on the reference id, so
            // every reference pointing to the same work item gets the same notes.
            var notes = await _noteRepository.ListAsync(
                note => note.WorkItemId == workItem.WorkItemId
            );


            _logger.Information("Successfully retrieved notes data for WorkItemReferenceId {WorkItemReferenceId}", notesRequest.WorkItemReferenceId);

            // Items are mapped first and then sorted ascending by SubmitDate, so the repository's
            // order does not matter. No notes gives an empty array with success true.
            return new Response<NoteListDTO>(
                new NoteListDTO
                {
                    Notes = notes
                        .Select(note => MapToNoteDto(note))
                        .OrderBy(note => note.SubmitDate).ToArray()
                }, true);
        }
        catch (Exception e)
        {
            _logger.Error(e,
                "Error occurred while retrieving notes for WorkItemReferenceId {WorkItemReferenceId} requested by User {UserName}",
                notesRequest.WorkItemReferenceId,
                notesRequest.UserName
            );
            // A bare throw keeps the original stack trace after logging, including for the lock
            // refusal thrown inside the try.
            throw;
        }
    }

    public async Task<Response<NoteListItem>> AddNote(CreateNoteRequest request)
    {
        // Only request.Note is validated, and a failed rule throws before any repository is
        // touched.
        await _createNoteRequestItemValidator.ValidateAndThrowAsync(request.Note);

        // request.Note.WorkItemId is compared with WorkItemReferenceId, so it carries a reference
        // id. The note saved below uses the referenced record's WorkItemId instead.
        var workItem = await _workItemReferenceRepository.FindAsync(
            wReference => wReference.WorkItemReferenceId == request.Note.WorkItemId,
            wRef => wRef.WorkItem);

        // Same lock rule as in GetNotes. This check, the validation and the rights check sit
        // outside the try, so their exceptions skip the catch block's logging.
        if (!string.IsNullOrEmpty(workItem.WorkItem.LockedBy) && workItem.WorkItem.LockedBy != request.UserName)
        {
            _logger.Error("User {UserName} is not allowed to view note values for WorkItemId {WorkItemId} because it is locked",
                request.UserName,
                workItem.WorkItemId
            );
            throw new InvalidOperationException($"User {request.UserName} is not allowed to view note values for WorkItemId {workItem.WorkItemId} because it is locked");
        }
        
        // The process is found through the work item's ProcessId only to obtain its ObjectId for
        // the rights query.
        var process = await _processRepository.FindAsync(
            process => process.ProcessId == workItem.WorkItem.ProcessId);

        // Rights are filtered to the Process object type, the AddNote right and this process's
        // ObjectId, and any returned entry grants permission.
        var processRights = await _rightsRepository.ListUserRelatedRights(
            request.UserName,
            objectType: Core.Enums.ObjectType.Process,
            allowRight: Core.Enums.ATRightAllowRight.AddNote,
            objectIds: process.ObjectId);

        // With zero matching rights nothing is stored and ForbiddenAccessException is thrown.
        if (processRights.Count == 0)
        {
            _logger.Error("User {UserName} is not allowed to add notes", request.UserName);
            throw new ForbiddenAccessException("User " + request.UserName + " is not allowed to add notes");
        }

        try
        {
            // The stored text is the message processor's result, not the raw request text. A null
            // SourceQueueId or EventId is passed as 0.
            var processNote = await _messageProcessor.ProcessMessage(new MessageModel
            {
                Message = request.Note.Note,
                WorkItemId = workItem.WorkItemId,
                SourceUser = workItem.SourceUser,
                SourceQueueId = workItem.SourceQueueId ?? 0,
                EventId = workItem.EventId ?? 0,
                LastAction = workItem.LastAction
            });
            
            // Submitter is the requesting user, not the work item's SourceUser. SubmitDate is
            // taken in UTC at save time, and DocumentId is optional.
            var note = new DatabaseAccess.FenvozoDataModels.Atnote
            {
                WorkItemId = workItem.WorkItemId,
                Submitter = request.UserName,
                DocumentId = request.Note.DocumentId,
                SubmitDate = DateTime.UtcNow,
                Note = processNote
            };

            // AddAsync then SaveChangesAsync persists the note. The returned item is built
            // afterwards from the same entity instance that was saved.
            await _noteRepository.AddAsync(note);
            await _noteRepository.SaveChangesAsync();
            
            if (note.DocumentId.HasValue)
                _logger.Information("Successfully added note data for Document {DocumentId}", note.DocumentId);
            else
                _logger.Information("Successfully added note data for WorkItem {WorkItemId}", note.WorkItemId);
            
            return new Response<NoteListItem>(MapToNoteDto(note), true);
        }
        catch (Exception e)
        {
            _logger.Error(e,
                "Error occurred while adding note requested by User {Submitter}", request.UserName);
            throw;
        }
    }

    /// <summary>
    /// Copies six fields one to one, with no filtering or ordering.
    /// </summary>
    private static NoteListItem MapToNoteDto(DatabaseAccess.FenvozoDataModels.Atnote note)
    {
        return new NoteListItem
        {
            NoteId = note.NoteId,
            WorkItemId = note.WorkItemId,
            DocumentId = note.DocumentId,
            Submitter = note.Submitter,
            SubmitDate = note.SubmitDate,
            Note = note.Note
        };
    }
}
