/*
 * Maps ATRight, the grant of one right to one user on one object of a given type. All four columns
 * form the primary key, so an identical grant is stored once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[PrimaryKey("UserGuid", "ObjectType", "AllowRights", "ObjectGuid")]
[Table("ATRight")]
[Index("ObjectType", "ObjectGuid", "UserGuid", Name = "ATRight_Composite1")]
[Index("AllowRights", "UserGuid", "ObjectGuid", Name = "ATRight_Composite2")]
[Index("UserGuid", Name = "ATRight_UserGuid")]
public partial class Atright
{
    /// <summary>
    /// The two composite indexes order the columns for lookups that start either from the object
    /// type and Guid or from the right. UserGuid also has its own index.
    /// </summary>
    [Key]
    public Guid UserGuid { get; set; }

    [Key]
    public int ObjectType { get; set; }

    [Key]
    public int AllowRights { get; set; }

    /// <summary>
    /// ObjectGuid is declared without a foreign key or navigation, so this model does not tie it to
    /// any table.
    /// </summary>
    [Key]
    public Guid ObjectGuid { get; set; }

    [ForeignKey("AllowRights")]
    [InverseProperty("Atrights")]
    public virtual AtrightAllowRight AllowRightsNavigation { get; set; } = null!;

    [ForeignKey("ObjectType")]
    [InverseProperty("Atrights")]
    public virtual AtrightObjectType ObjectTypeNavigation { get; set; } = null!;

    [ForeignKey("UserGuid")]
    [InverseProperty("Atrights")]
    public virtual Atuser User { get; set; } = null!;
}
