/*
 * Maps the ATProcessDefinition table as an Entity Framework Core entity. Each row is one process
 * definition: its name, version, status, owner, lock holder, script bytes and layout data. The
 * class also holds navigation collections for the rows that point back to it through a Process,
 * SubProcess or ProcessObject property. The attributes declare the indexes, unique constraints,
 * foreign keys and inverse-property pairings. Renaming a navigation here means also changing the
 * matching InverseProperty string on the other entity, or the two sides stop pairing up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATProcessDefinition")]
[Index("Creator", Name = "ATProcessDefinition_IX_Creator")]
[Index("ProcessGroupId", Name = "ATProcessDefinition_IX_GroupId")]
[Index("ObjectId", Name = "ATProcessDefinition_IX_ObjectId")]
[Index("Status", Name = "ATProcessDefinition_IX_Status")]
[Index("ProcessType", Name = "ATProcessDefinition_IX_Type")]
[Index("ProcessName", "ProcessVersion", Name = "IX_ATProcessDefinition", IsUnique = true)]
[Index("ObjectId", Name = "UK_ATProcessDefinition_ObjectId", IsUnique = true)]
public partial class AtprocessDefinition
{
    [Key]
    [Column("ProcessID")]
    public int ProcessId { get; set; }

    /// <summary>
    /// ProcessName and ProcessVersion together form a unique index, so a name can appear once per
    /// version. For example, name "X" with versions 1 and 2 is two allowed rows, while a second "X"
    /// at version 1 is rejected.
    /// </summary>
    [StringLength(255)]
    public string? ProcessName { get; set; }

    public int ProcessVersion { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    public int? Versioning { get; set; }

    public int Status { get; set; }

    [StringLength(255)]
    public string? Creator { get; set; }

    public int ProcessType { get; set; }

    public int? ExpirationInterval { get; set; }

    [StringLength(255)]
    public string? LockedBy { get; set; }

    /// <summary>
    /// StringLength sets the column size. A value longer than 32 characters will not fit the column
    /// when saved.
    /// </summary>
    [StringLength(32)]
    public string? StopQueue { get; set; }

    /// <summary>
    /// This id is nullable, so a definition may belong to no group, and ProcessGroup then stays
    /// null.
    /// </summary>
    [Column("ProcessGroupID")]
    public int? ProcessGroupId { get; set; }

    /// <summary>
    /// This id points at one AteventDefinition as the start event. The events also point back at
    /// this definition through AteventDefinitions. Because the id is nullable, a definition can be
    /// saved without a start event.
    /// </summary>
    [Column("StartEventID")]
    public int? StartEventId { get; set; }

    /// <summary>
    /// Script, ExScript and Map are stored as raw bytes in image columns. Their format is not
    /// interpreted by this entity.
    /// </summary>
    [Column(TypeName = "image")]
    public byte[]? Script { get; set; }

    public int? Synchronous { get; set; }

    public int? ScriptLanguage { get; set; }

    [Column(TypeName = "image")]
    public byte[]? ExScript { get; set; }

    [StringLength(1024)]
    public string? WindowStyle { get; set; }

    /// <summary>
    /// ObjectId has both a plain index and a unique one, so no two definitions share a Guid.
    /// AtprocessDocumentTemplateRight links to this entity through a Guid ProcessObjectId rather
    /// than the int ProcessId.
    /// </summary>
    public Guid ObjectId { get; set; }

    /// <summary>
    /// This column uses the datetime SQL type rather than the provider default, so its precision
    /// follows that type.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime? Created { get; set; }

    [Column(TypeName = "image")]
    public byte[]? Map { get; set; }

    /// <summary>
    /// This foreign key is a non-nullable int, so DefaultDocTemplateNavigation is a required link.
    /// Every definition must refer to an existing AtdocumentCabinet row.
    /// </summary>
    public int DefaultDocTemplate { get; set; }

    /// <summary>
    /// Collections start as empty lists, so children can be added to a newly constructed definition
    /// without a null check.
    /// </summary>
    [InverseProperty("Process")]
    public virtual ICollection<AteventDefinition> AteventDefinitions { get; set; } = new List<AteventDefinition>();

    [InverseProperty("Process")]
    public virtual ICollection<AteventTriggerDefinition> AteventTriggerDefinitions { get; set; } = new List<AteventTriggerDefinition>();

    /// <summary>
    /// CreatorNavigation and LockedByNavigation both target Atuser. Each names its own inverse
    /// collection, because without distinct InverseProperty names EF Core could not tell the
    /// Creator and LockedBy relationships apart.
    /// </summary>
    [ForeignKey("Creator")]
    [InverseProperty("AtprocessDefinitionCreatorNavigations")]
    public virtual Atuser? CreatorNavigation { get; set; }

    [ForeignKey("DefaultDocTemplate")]
    [InverseProperty("AtprocessDefinitions")]
    public virtual AtdocumentCabinet DefaultDocTemplateNavigation { get; set; } = null!;

    [InverseProperty("Process")]
    public virtual ICollection<AtfieldDefinition> AtfieldDefinitions { get; set; } = new List<AtfieldDefinition>();

    [InverseProperty("Process")]
    public virtual ICollection<Atform> Atforms { get; set; } = new List<Atform>();

    [InverseProperty("Process")]
    public virtual ICollection<Atlink> Atlinks { get; set; } = new List<Atlink>();

    [InverseProperty("Process")]
    public virtual ICollection<Atmail> Atmails { get; set; } = new List<Atmail>();

    /// <summary>
    /// This collection pairs with the ProcessObject property, not Process, because the right rows
    /// key their link by the Guid ProcessObjectId.
    /// </summary>
    [InverseProperty("ProcessObject")]
    public virtual ICollection<AtprocessDocumentTemplateRight> AtprocessDocumentTemplateRights { get; set; } = new List<AtprocessDocumentTemplateRight>();

    [InverseProperty("Process")]
    public virtual ICollection<AtprocessImportRule> AtprocessImportRules { get; set; } = new List<AtprocessImportRule>();

    [ForeignKey("LockedBy")]
    [InverseProperty("AtprocessDefinitionLockedByNavigations")]
    public virtual Atuser? LockedByNavigation { get; set; }

    [InverseProperty("Process")]
    public virtual ICollection<Atqueue> Atqueues { get; set; } = new List<Atqueue>();

    /// <summary>
    /// This collection holds the Atstack rows that use this definition as their SubProcess.
    /// </summary>
    [InverseProperty("SubProcess")]
    public virtual ICollection<Atstack> Atstacks { get; set; } = new List<Atstack>();

    [InverseProperty("Process")]
    public virtual ICollection<Attemplate> Attemplates { get; set; } = new List<Attemplate>();

    [InverseProperty("Process")]
    public virtual ICollection<Attimer> Attimers { get; set; } = new List<Attimer>();

    [InverseProperty("Process")]
    public virtual ICollection<AttrackingDefinition> AttrackingDefinitions { get; set; } = new List<AttrackingDefinition>();

    [InverseProperty("Process")]
    public virtual ICollection<AtworkItem> AtworkItems { get; set; } = new List<AtworkItem>();

    [ForeignKey("ProcessGroupId")]
    [InverseProperty("AtprocessDefinitions")]
    public virtual AtprocessGroup? ProcessGroup { get; set; }

    [ForeignKey("StartEventId")]
    [InverseProperty("AtprocessDefinitions")]
    public virtual AteventDefinition? StartEvent { get; set; }
}
