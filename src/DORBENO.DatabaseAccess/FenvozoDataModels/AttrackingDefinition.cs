/*
 * Configures tracking for an event within a process: enable switches, description, action, user
 * and message text. Tracking records and template links refer back to it through
 * TrackingDefinition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATTrackingDefinition")]
public class AttrackingDefinition
{
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// ProcessId and EventId are required foreign keys, so a definition cannot exist without both
    /// related rows.
    /// </summary>
    public int ProcessId { get; set; }

    public int EventId { get; set; }

    [StringLength(255)]
    public string EventName { get; set; }

    /// <summary>
    /// Enable is a one-character string, unlike EnableExternal, which is a bool. Code must compare
    /// text for the first and a boolean for the second.
    /// </summary>
    [StringLength(1)]
    public string Enable { get; set; }

    public bool EnableExternal { get; set; }

    [StringLength(255)]
    public string Description { get; set; }

    [StringLength(255)]
    public string Action { get; set; }

    [StringLength(255)]
    public string User { get; set; }

    /// <summary>
    /// With no StringLength, the EF Core convention for SQL Server maps Message to nvarchar(max).
    /// </summary>
    public string Message { get; set; }

    [ForeignKey("EventId")]
    [InverseProperty("AttrackingDefinitions")]
    public virtual AteventDefinition Event { get; set; }

    [ForeignKey("ProcessId")]
    [InverseProperty("AttrackingDefinitions")]
    public virtual AtprocessDefinition Process { get; set; }

    /// <summary>
    /// Both collections start empty and are filled from rows whose TrackingDefinition navigation
    /// points here.
    /// </summary>
    [InverseProperty("TrackingDefinition")]
    public virtual ICollection<AttrackingDefinitionTemplate> AttrackingDefinitionTemplates { get; set; } = new List<AttrackingDefinitionTemplate>();

    [InverseProperty("TrackingDefinition")]
    public virtual ICollection<AttrackingRecord> AttrackingRecords { get; set; } = new List<AttrackingRecord>();
}
