/*
 * A timer setting for one event within one process: an integer amount together with a type label
 * of up to 20 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTimer")]
public class Attimer
{
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// EventId and ProcessId are non-nullable, so each timer must reference both an existing event
    /// and an existing process definition.
    /// </summary>
    [Column("EventID")]
    public int EventId { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    /// <summary>
    /// TimeValue is read together with ValueType, which qualifies it.
    /// </summary>
    public int TimeValue { get; set; }

    [StringLength(20)]
    public string ValueType { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("Attimers")]
    public virtual AteventDefinition Event { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("Attimers")]
    public virtual AtprocessDefinition Process { get; set; }
}
