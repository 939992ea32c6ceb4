namespace DORBENO.Core.DTO;

public class ProcessListItemDTO
{
    /// <summary>
    /// The ID of the process.
    /// </summary>
    public int Id { get; set; }
    
    /// <summary>
    /// The process name as configured by the administrator.
    /// </summary>
    public string? Name { get; set; }
    
    /// <summary>
    /// The process version, if broken by decimals.
    /// </summary>
    public string?  Version { get; set; }
}
