/*
 * Maps a keyless table of ObjectId and ParentId Guid pairs. Having no key, its rows can be queried
 * through EF Core but are not tracked or saved.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Keyless]
[Table("ATUserGroup")]
public partial class AtuserGroup
{
    public Guid ObjectId { get; set; }

    public Guid ParentId { get; set; }
}
