/*
 * Maps ATFieldDefinition, the named fields of a process definition, with a byte data type,
 * optional alias and initial value, lock and display flags, and a Guid ObjectId. Instance rows for
 * dates, numbers, strings and options live in four separate tables. Each is reached through its
 * own collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

/// <summary>
/// Field names are unique within a process: process 3 and process 4 may each hold a field named
/// Amount, but process 3 cannot hold two.
/// </summary>
[Table("ATFieldDefinition")]
[Index("ProcessId", Name = "ATFieldDefinition_IX_ProcessId")]
[Index("ObjectId", Name = "ATFieldDefinition_ObjectId")]
[Index("FieldName", "ProcessId", Name = "UQ_ATFieldDefinition_FieldName_ProcessID", IsUnique = true)]
public class AtfieldDefinition
{
    [Key]
    [Column("FieldID")]
    public int FieldId { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    public int? Index { get; set; }

    [StringLength(64)]
    public string FieldName { get; set; } = null!;

    [StringLength(64)]
    public string? Alias { get; set; }

    public byte DataType { get; set; }

    public string? InitialValue { get; set; }

    public bool Locked { get; set; }

    public bool Display { get; set; }

    /// <summary>
    /// ObjectId is not the key, but the ATFieldDefinition_ObjectId index supports lookups by it.
    /// </summary>
    public Guid ObjectId { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("AtfieldDefinitions")]
    public virtual AtprocessDefinition Process { get; set; } = null!;

    [InverseProperty("Field")]
    public virtual ICollection<AtfieldInstanceDate> AtfieldInstanceDates { get; set; } = new List<AtfieldInstanceDate>();

    [InverseProperty("Field")]
    public virtual ICollection<AtfieldInstanceNumber> AtfieldInstanceNumbers { get; set; } = new List<AtfieldInstanceNumber>();

    [InverseProperty("Field")]
    public virtual ICollection<AtfieldInstanceString> AtfieldInstanceStrings { get; set; } = new List<AtfieldInstanceString>();

    [InverseProperty("Field")]
    public virtual ICollection<AtfieldInstanceOption> AtfieldInstanceOptions { get; set; } = new List<AtfieldInstanceOption>();
}
