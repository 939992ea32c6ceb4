/*
 * Tracking definition holding a message text and a switch for external tracking.
 */
namespace DORBENO.Server.Models.Tracking;

public class TrackingDefinition
{
    public int Id { get; set; }
    public string Message { get; set; }
    public bool EnabledExternal { get; set; }
}
