/*
 * Maps a user row keyed by the string UserName, which work items, tracking records, properties and
 * references use directly as their foreign key. ObjectId carries a unique index, so no two users
 * share one. The collections are inverse sides of foreign keys held in other tables. Where one
 * table references users through two columns, such as creator versus lock holder, each column gets
 * its own collection. Objects and Parents form a self-referencing many-to-many between users.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATUser")]
[Index("ObjectId", Name = "UK_User", IsUnique = true)]
public partial class Atuser
{
    [Key]
    [StringLength(255)]
    public string UserName { get; set; } = null!;

    [StringLength(255)]
    public string? DisplayName { get; set; }

    public int? UserStore { get; set; }

    public int? Type { get; set; }

    [StringLength(255)]
    public string? Description { get; set; }

    public int? Status { get; set; }

    /// <summary>
    /// [Required] maps the column as non-null, so a user cannot be saved with a null ObjectId even
    /// though the Guid? type allows it.
    /// </summary>
    [Required]
    public Guid? ObjectId { get; set; }

    [Column("ADDomain")]
    [StringLength(255)]
    public string? Addomain { get; set; }

    [InverseProperty("ExceptionUserNavigation")]
    public virtual ICollection<AtexceptionNote> AtexceptionNotes { get; set; } = new List<AtexceptionNote>();

    /// <summary>
    /// AtprocessDefinition references users through two columns, so there are two collections:
    /// definitions this user created and definitions this user has locked.
    /// </summary>
    [InverseProperty("CreatorNavigation")]
    public virtual ICollection<AtprocessDefinition> AtprocessDefinitionCreatorNavigations { get; set; } = new List<AtprocessDefinition>();

    [InverseProperty("LockedByNavigation")]
    public virtual ICollection<AtprocessDefinition> AtprocessDefinitionLockedByNavigations { get; set; } = new List<AtprocessDefinition>();

    [InverseProperty("User")]
    public virtual ICollection<Atright> Atrights { get; set; } = new List<Atright>();

    /// <summary>
    /// Filled from AttaskInstance rows whose CompletedBy column names this user.
    /// </summary>
    [InverseProperty("CompletedByNavigation")]
    public virtual ICollection<AttaskInstance> AttaskInstances { get; set; } = new List<AttaskInstance>();

    [InverseProperty("UserNameNavigation")]
    public virtual ICollection<AttrackingRecord> AttrackingRecords { get; set; } = new List<AttrackingRecord>();

    [InverseProperty("UserNameNavigation")]
    public virtual ICollection<AtuserProperty> AtuserProperties { get; set; } = new List<AtuserProperty>();

    [InverseProperty("CreatorNavigation")]
    public virtual ICollection<AtworkItem> AtworkItemCreatorNavigations { get; set; } = new List<AtworkItem>();

    [InverseProperty("LockedByNavigation")]
    public virtual ICollection<AtworkItem> AtworkItemLockedByNavigations { get; set; } = new List<AtworkItem>();

    /// <summary>
    /// AtworkItemReference points at users twice, once as the assignee and once as the source user,
    /// and each direction has its own collection here.
    /// </summary>
    [InverseProperty("AssignedToNavigation")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferenceAssignedToNavigations { get; set; } = new List<AtworkItemReference>();

    [InverseProperty("SourceUserNavigation")]
    public virtual ICollection<AtworkItemReference> AtworkItemReferenceSourceUserNavigations { get; set; } = new List<AtworkItemReference>();

    /// <summary>
    /// Objects and Parents are the two directions of one many-to-many between users, with join
    /// columns named ParentId and ObjectId.
    /// </summary>
    [ForeignKey("ParentId")]
    [InverseProperty("Parents")]
    public virtual ICollection<Atuser> Objects { get; set; } = new List<Atuser>();

    [ForeignKey("ObjectId")]
    [InverseProperty("Objects")]
    public virtual ICollection<Atuser> Parents { get; set; } = new List<Atuser>();
}
