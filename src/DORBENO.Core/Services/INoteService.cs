/*
 * Reads the notes for a request and adds a new note.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

public interface INoteService
{
    Task<Response<NoteListDTO>> GetNotes(NotesRequest notesRequest);
    Task<Response<NoteListItem>> AddNote(CreateNoteRequest request);
}
