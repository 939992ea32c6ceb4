namespace DORBENO.Core.Models.Request.Process;

public class UpdateProcessDefaultTemplateRequest
{
    public Guid ProcessId { get; set; }
    public Guid DocumentTemplateTypeId { get; set; }
}
