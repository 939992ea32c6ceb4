/*
 * Maps a work item: its name, creator, priority, dates, lock holder and owning process. It also
 * carries collections of documents, typed field values, notes, tracking records and references
 * that point back to it through WorkItemId. Creator and LockedBy are user names used as foreign
 * keys to ATUser, and ProcessID links to a process definition. The indexes serve lookups by
 * creator, by lock holder, by process, and by creator with creation time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATWorkItem")]
[Index("Creator", Name = "ATWorkItem_IX_Creator")]
[Index("LockedBy", Name = "ATWorkItem_IX_LockedBy")]
[Index("ProcessId", Name = "ATWorkitem_IX_ProcessId")]
[Index("WorkItemId", "LockedBy", Name = "ATWIAndLockedBy")]
[Index("Creator", "Created", Name = "ATWorkItem_Composite1")]
public partial class AtworkItem
{
    [Key]
    public int WorkItemId { get; set; }

    [StringLength(255)]
    public string WorkItemName { get; set; } = null!;

    [StringLength(255)]
    public string Creator { get; set; } = null!;

    [Column(TypeName = "datetime")]
    public DateTime Created { get; set; }

    public int Priority { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? DueDate { get; set; }

    [Column("ATComment")]
    [StringLength(255)]
    public string? Atcomment { get; set; }

    /// <summary>
    /// Nullable user name. When it is null, LockedByNavigation is null, and when it is set it must
    /// name an existing user.
    /// </summary>
    [StringLength(255)]
    public string? LockedBy { get; set; }

    [Column("ProcessID")]
    public int ProcessId { get; set; }

    public int? Expired { get; set; }

    public Guid? ObjectId { get; set; }

    [InverseProperty("WorkItem")]
    public virtual ICollection<Atdocument> Atdocuments { get; set; } = new List<Atdocument>();

    /// <summary>
    /// Field values are split into one collection per value type (date, number, option and string),
    /// each mapped to its own table.
    /// </summary>
    [InverseProperty("WorkItem")]
    public virtual ICollection<AtfieldInstanceDate> AtfieldInstanceDates { get; set; } = new List<AtfieldInstanceDate>();

    [InverseProperty("WorkItem")]
    public virtual ICollection<AtfieldInstanceNumber> AtfieldInstanceNumbers { get; set; } = new List<AtfieldInstanceNumber>();

    [InverseProperty("WorkItem")]
    public virtual ICollection<AtfieldInstanceOption> AtfieldInstanceOptions { get; set; } = new List<AtfieldInstanceOption>();

    [InverseProperty("WorkItem")]
    public virtual ICollection<AtfieldInstanceString> AtfieldInstanceStrings { get; set; } = new List<AtfieldInstanceString>();

    [InverseProperty("WorkItem")]
    public virtual ICollection<Atnote> Atnotes { get; set; } = new List<Atnote>();

    [InverseProperty("WorkItem")]
    public virtual ICollection<AttrackingRecord> AttrackingRecords { get; set; } = new List<AttrackingRecord>();

    [InverseProperty("WorkItem")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferences { get; set; } = new List<AtworkItemReference>();

    /// <summary>
    /// Required navigation paired with the non-null Creator column, so the user named there must
    /// exist.
    /// </summary>
    [ForeignKey("Creator")]
    [InverseProperty("AtworkItemCreatorNavigations")]
    public virtual Atuser CreatorNavigation { get; set; } = null!;

    [ForeignKey("LockedBy")]
    [InverseProperty("AtworkItemLockedByNavigations")]
    public virtual Atuser? LockedByNavigation { get; set; }

    /// <summary>
    /// Required, because the ProcessID column is a non-null int.
    /// </summary>
    [ForeignKey("ProcessId")]
    [InverseProperty("AtworkItems")]
    public virtual AtprocessDefinition Process { get; set; } = null!;
}
