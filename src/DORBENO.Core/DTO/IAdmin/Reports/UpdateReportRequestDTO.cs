/*
 * Carries the new name, description, SQL text and active flag used to replace a report's editable
 * fields.
 */
namespace DORBENO.Core.DTO.IAdmin.Reports;

public class UpdateReportRequestDTO(string name, string description, string sqlCode, bool isActive = false)
{
    public string Name { get; private set; } = name;
    public string Description { get; private set; } = description;
    public string SqlCode { get; private set; } = sqlCode;
    /// <summary>
    /// A caller that omits the flag gets false, and the private setters keep all four values fixed
    /// after construction outside the class.
    /// </summary>
    public bool IsActive { get; private set; } = isActive;
}
