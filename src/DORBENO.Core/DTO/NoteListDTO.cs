/*
 * Wraps an array of notes; despite null!, the array is null until a caller assigns it.
 */
namespace DORBENO.Core.DTO;

public class NoteListDTO
{
    public NoteListItem[] Notes { get; set; } = null!;
}
