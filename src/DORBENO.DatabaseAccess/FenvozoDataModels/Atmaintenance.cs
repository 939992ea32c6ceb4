/*
 * Maps the ATMaintenance table as an entity that holds only an integer key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATMaintenance")]
public class Atmaintenance
{
    [Key]
    public int Id { get; set; }
}
