/*
 * Sorts work item ids into signed and skipped lists, both of which start empty rather than null.
 */
namespace DORBENO.Core.DTO;

public class SignatureResponseDTO
{
    public List<int> SignedWorkItems { get; set; } = new List<int>();
    public List<int> SkippedWorkItems { get; set; } = new List<int>();
}
