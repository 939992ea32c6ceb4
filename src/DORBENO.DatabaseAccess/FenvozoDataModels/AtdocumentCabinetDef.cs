/*
 * Maps ATDocumentCabinetDef, one field definition of a cabinet. It holds name, description, data
 * type as text and as an optional id, size, default value, a Guid object id and a display flag.
 * Each row belongs to exactly one cabinet through CabinetId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Holds a non-unique index on FieldID, a unique (CabinetId, FieldName) index and a unique ObjectId
/// index. The composite index lets two cabinets reuse a field name but forbids a repeat within one
/// cabinet.
/// </summary>
[Table("ATDocumentCabinetDef")]
[Index("FieldId", Name = "ATDocumentCabinetDef_IX_FieldID")]
[Index("CabinetId", "FieldName", Name = "UK_ATDocumentCabinetDef_FieldName_CabinetId", IsUnique = true)]
[Index("ObjectId", Name = "UK_ATDocumentCabinetDef_ObjectId", IsUnique = true)]
public class AtdocumentCabinetDef
{
    [Key]
    [Column("FieldID")]
    public int FieldId { get; set; }

    [Column("CabinetID")]
    public int CabinetId { get; set; }

    [StringLength(255)]
    public string? FieldName { get; set; }

    [StringLength(255)]
    public string? FieldDescription { get; set; }

    /// <summary>
    /// FieldDataType text and FieldDataTypeId are separate columns; nothing here keeps them in
    /// step.
    /// </summary>
    [StringLength(255)]
    public string? FieldDataType { get; set; }

    public int? FieldDataTypeId { get; set; }

    /// <summary>
    /// Required int, so it defaults to 0 when unset.
    /// </summary>
    public int FieldSize { get; set; }

    [StringLength(255)]
    public string? DefaultValue { get; set; }

    public Guid ObjectId { get; set; }

    public bool Display { get; set; }

    [ForeignKey("CabinetId")]
    [InverseProperty("AtdocumentCabinetDefs")]
    public virtual AtdocumentCabinet Cabinet { get; set; } = null!;

    /// <summary>
    /// Optional because FieldDataTypeId is nullable.
    /// </summary>
    [ForeignKey("FieldDataTypeId")]
    [InverseProperty("AtdocumentCabinetDefs")]
    public virtual AtdocumentCabinetFiledType? FieldDataTypeNavigation { get; set; }
}
