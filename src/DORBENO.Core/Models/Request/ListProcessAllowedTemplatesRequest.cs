namespace DORBENO.Core.Models.Request;

public class ListProcessAllowedTemplatesRequest
{
    public int ProcessId { get; set; }
}
