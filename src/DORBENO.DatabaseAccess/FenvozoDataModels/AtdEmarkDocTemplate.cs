/*
 * Maps the keyless ATD_EMARK_DOC_TEMPLATE table, a read-only view of a document revision. It
 * carries document type, number and date, institute, academic year and semester, student level and
 * group, subject, teacher, signatory and comments. Most properties map to upper-case underscore
 * column names through Column attributes. The first four map by property name. Every column is
 * nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.FenvozoDataModels;

[Table("ATD_EMARK_DOC_TEMPLATE")]
[Keyless]
public class AtdEmarkDocTemplate
{
    /// <summary>
    /// These four have no Column attribute, so EF Core maps them to columns named exactly as the
    /// properties.
    /// </summary>
    public int? InstanceId { get; set; }

    public int? DocumentId { get; set; }

    public int? RevNum { get; set; }

    /// <summary>
    /// Only RevStatus is marked Unicode(false). The other strings in this table stay nvarchar.
    /// </summary>
    [StringLength(255)]
    [Unicode(false)]
    public string? RevStatus { get; set; }

    [Column("DOC_TYPE_ID")]
    public int? DocTypeId { get; set; }

    [Column("DOC_TYPE_NAME")]
    [StringLength(50)]
    public string? DocTypeName { get; set; }

    [Column("DOC_ID")]
    public int? DocId { get; set; }

    /// <summary>
    /// A document number longer than 15 characters exceeds the declared column length.
    /// </summary>
    [Column("DOC_NUMBER")]
    [StringLength(15)]
    public string? DocNumber { get; set; }

    /// <summary>
    /// Column attribute sets both the name and the SQL datetime type.
    /// </summary>
    [Column("DOC_DATE", TypeName = "datetime")]
    public DateTime? DocDate { get; set; }

    [Column("INSTITUTE_ID")]
    public int? InstituteId { get; set; }

    /// <summary>
    /// The abbreviation, year and semester names are all limited to 15 characters.
    /// </summary>
    [Column("INSTITUTE_ABRNAME")]
    [StringLength(15)]
    public string? InstituteAbrname { get; set; }

    [Column("ACADEMIC_YEAR_ID")]
    public int? AcademicYearId { get; set; }

    [Column("ACADEMIC_YEAR_NAME")]
    [StringLength(15)]
    public string? AcademicYearName { get; set; }

    [Column("YEAR_SEMESTER_ID")]
    public int? YearSemesterId { get; set; }

    [Column("YEAR_SEMESTER_NAME")]
    [StringLength(15)]
    public string? YearSemesterName { get; set; }

    [Column("STUDENT_EDULEVEL_ID")]
    public int? StudentEdulevelId { get; set; }

    [Column("STUDENT_EDULEVEL_NAME")]
    [StringLength(25)]
    public string? StudentEdulevelName { get; set; }

    [Column("STUDENT_GROUP")]
    [StringLength(15)]
    public string? StudentGroup { get; set; }

    [Column("SUBJECT_ID")]
    public int? SubjectId { get; set; }

    [Column("SUBJECT_NAME")]
    [StringLength(50)]
    public string? SubjectName { get; set; }

    [Column("TEACHER_ID")]
    public int? TeacherId { get; set; }

    [Column("TEACHER_NAME")]
    [StringLength(50)]
    public string? TeacherName { get; set; }

    [Column("TEACHER_DEPARTMENT_ID")]
    public int? TeacherDepartmentId { get; set; }

    [Column("TEACHER_DEPARTMENT")]
    [StringLength(50)]
    public string? TeacherDepartment { get; set; }

    /// <summary>
    /// TeacherUserid is text of up to 50 characters, whereas SignatoryUserid below is an int.
    /// </summary>
    [Column("TEACHER_USERID")]
    [StringLength(50)]
    public string? TeacherUserid { get; set; }

    [Column("TEACHER_EMAIL")]
    [StringLength(50)]
    public string? TeacherEmail { get; set; }

    /// <summary>
    /// Request and signing dates are separate nullable datetimes, so either can be absent.
    /// </summary>
    [Column("REQUEST_DATE", TypeName = "datetime")]
    public DateTime? RequestDate { get; set; }

    [Column("SIGNED_DATE", TypeName = "datetime")]
    public DateTime? SignedDate { get; set; }

    [Column("SIGNATORY_ID")]
    public int? SignatoryId { get; set; }

    [Column("SIGNATORY_NAME")]
    [StringLength(50)]
    public string? SignatoryName { get; set; }

    [Column("SIGNATORY_INSTITUTE_ID")]
    public int? SignatoryInstituteId { get; set; }

    [Column("SIGNATORY_INSTITUTE")]
    [StringLength(50)]
    public string? SignatoryInstitute { get; set; }

    /// <summary>
    /// Mapped as an int, unlike the string TeacherUserid.
    /// </summary>
    [Column("SIGNATORY_USERID")]
    public int? SignatoryUserid { get; set; }

    [Column("SIGNATORY_EMAIL")]
    [StringLength(50)]
    public string? SignatoryEmail { get; set; }

    /// <summary>
    /// Comments get the widest string column here, 512 characters.
    /// </summary>
    [Column("DOC_COMMENTS")]
    [StringLength(512)]
    public string? DocComments { get; set; }
}
