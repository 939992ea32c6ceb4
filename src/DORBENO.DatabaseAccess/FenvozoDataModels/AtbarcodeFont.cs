/*
 * Entity for a barcode font row in ATBarcodeFont, with a unique index on Name so two fonts cannot
 * share one; the collection holds the convert definitions whose BarcodesFont navigation refers to
 * this font.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATBarcodeFont")]
[Index("Name", Name = "UQ_ATBarcodeFont_Name", IsUnique = true)]
public class AtbarcodeFont
{
    [System.ComponentModel.DataAnnotations.Key]
    public int Id { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(100)]
    public string? Name { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Description { get; set; }

    [InverseProperty("BarcodesFont")]
    public virtual ICollection<AtconvertDefinition> AtconvertDefinitions { get; set; } = new List<AtconvertDefinition>();
}
