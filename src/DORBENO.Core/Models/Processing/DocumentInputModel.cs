namespace DORBENO.Core.Models.Processing;

/// <summary>
/// A document given with a work item (named by IWorkItemReferenceRepository; its callers read no members yet).
/// </summary>
public class DocumentInputModel
{
}
