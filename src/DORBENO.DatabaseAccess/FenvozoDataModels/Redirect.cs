/*
 * Maps the REDIRECT table as a keyless entity whose snake_case columns are renamed to Pascal case
 * properties through Column attributes. Every column is a non-nullable string, including the ids
 * and the date. Values therefore come back as text and need parsing before use as numbers or
 * dates.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("REDIRECT")]
[Keyless]
public class Redirect
{
    /// <summary>
    /// = null! only suppresses nullable warnings for these non-nullable strings. It does not give
    /// the properties a value before they are read from the database.
    /// </summary>
    [Column("RGSN_ID")]
    [StringLength(100)]
    public string RgsnId { get; set; } = null!;

    [Column("DSTR_NR")]
    [StringLength(100)]
    public string DstrNr { get; set; } = null!;

    [Column("FILE_UPLOAD_ID")]
    [StringLength(100)]
    public string FileUploadId { get; set; } = null!;

    [Column("DOC_UPLOAD_ID")]
    [StringLength(100)]
    public string DocUploadId { get; set; } = null!;

    [Column("FILE_UPLOAD_NM")]
    [StringLength(300)]
    public string FileUploadNm { get; set; } = null!;

    /// <summary>
    /// DocUploadDt is a string column of up to 200 characters rather than a datetime. Ordering or
    /// comparing by it follows string order, not date order.
    /// </summary>
    [Column("DOC_UPLOAD_DT")]
    [StringLength(200)]
    public string DocUploadDt { get; set; } = null!;

    [Column("UPLOAD_STATUS_CD")]
    [StringLength(200)]
    public string UploadStatusCd { get; set; } = null!;

    [Column("VRFN_ITEM_CD")]
    [StringLength(200)]
    public string VrfnItemCd { get; set; } = null!;

    [Column("DOC_ID")]
    [StringLength(100)]
    public string DocId { get; set; } = null!;

    [Column("WORKITEM_ID")]
    [StringLength(100)]
    public string WorkitemId { get; set; } = null!;

    [Column("WORKITEM_NAME")]
    [StringLength(100)]
    public string WorkitemName { get; set; } = null!;

    [Column("STATUS")]
    [StringLength(100)]
    public string Status { get; set; } = null!;
}
