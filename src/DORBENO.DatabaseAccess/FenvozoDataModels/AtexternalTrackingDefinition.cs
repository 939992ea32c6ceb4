/*
 * Maps ATExternalTrackingDefinition, which pairs a template with a target database table, column
 * and data type, and with a source type and source value. The template and the source type are
 * required relationships.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATExternalTrackingDefinition")]
public class AtexternalTrackingDefinition
{
    [Key]
    public int Id { get; set; }

    public int TemplateId { get; set; }

    /// <summary>
    /// DbtableName and DbdataType need Column attributes because their property names differ from
    /// the DBTableName and DBDataType columns. DbColumnName maps by its own name.
    /// </summary>
    [Column("DBTableName")]
    [StringLength(255)]
    public string? DbtableName { get; set; }

    public int SourceTypeId { get; set; }

    [StringLength(255)]
    public string? SourceValue { get; set; }

    [StringLength(255)]
    public string? DbColumnName { get; set; }

    [Column("DBDataType")]
    [StringLength(50)]
    public string DbdataType { get; set; } = null!;

    [ForeignKey("SourceTypeId")]
    [InverseProperty("AtexternalTrackingDefinitions")]
    public virtual AtexternalTrackingSourceType SourceType { get; set; } = null!;

    [ForeignKey("TemplateId")]
    [InverseProperty("AtexternalTrackingDefinitions")]
    public virtual Attemplate Template { get; set; } = null!;
}
