/*
 * Maps a value to a column of an external database table, giving the table, the column and a data
 * type name, along with a source type and a source value.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Server.Models.Tracking;

public class ExternalTrackingDefinition
{
    public int Id { get; set; }
    public int TrackingDefinitionId { get; set; }
    public int TemplateId { get; set; }
    public string DbTableName { get; set; }
    public string DbColumnName { get; set; }
    public ATExternalTrackingSourceType SourceType { get; set; }
    public string SourceValue { get; set; }
    public string DbDataType { get; set; }
}
