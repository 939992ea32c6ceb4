/*
 * Immutable list of the templates allowed for one process, keyed by process id. The array
 * reference is stored as passed.
 */
namespace DORBENO.Core.DTO;

public class ProcessAllowedTemplateListDTO
{
    public ProcessAllowedTemplateListDTO(int processId, ProcessAllowedTemplateListItem[] templates)
    {
        ProcessId = processId;
        Templates = templates;
    }

    public int ProcessId { get; private set; }

    public ProcessAllowedTemplateListItem[] Templates { get; private set; }
}
