/*
 * Maps user properties keyed on user, name and value together. The unique index on UserName and
 * PropertyName still limits each user to one value per property name. Because PropertyValue is
 * part of the key, changing a value means removing the row and adding a new one.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATUserProperty")]
[PrimaryKey("UserName", "PropertyName", "PropertyValue")]
[Index("UserName", Name = "ATUserProperty_IX_UserName")]
[Index("UserName", "PropertyName", Name = "UQ_ATUserProperty_UserName_PropertyName", IsUnique = true)]
public partial class AtuserProperty
{
    [Key]
    [StringLength(255)]
    public string UserName { get; set; } = null!;

    [Key]
    [StringLength(255)]
    public string PropertyName { get; set; } = null!;

    [Key]
    [StringLength(255)]
    public string PropertyValue { get; set; } = null!;

    [ForeignKey("UserName")]
    [InverseProperty("AtuserProperties")]
    public virtual Atuser UserNameNavigation { get; set; } = null!;
}
