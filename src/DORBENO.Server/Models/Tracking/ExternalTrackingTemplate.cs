/*
 * Describes an external database by name and connection string and groups its external tracking
 * definitions.
 */
namespace DORBENO.Server.Models.Tracking;

public class ExternalTrackingTemplate
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string DbName { get; set; }
    public string ConnectionString { get; set; }

    public List<ExternalTrackingDefinition> ExternalTrackingDefinitions { get; set; }
}
