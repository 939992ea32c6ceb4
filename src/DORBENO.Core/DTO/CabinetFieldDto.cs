using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO
{
    public class CabinetFieldDto
    {
        /// <summary>
        /// section for shared properties between DocumentTemplateField and ProcessField
        /// </summary>
        public int FieldId { get; set; } //DocumentTemplateFieldId and ProcessFieldId
        /// <summary>
        /// null! only silences the compiler: FieldName and FieldTypeName stay null until assigned,
        /// so whoever builds this must set both.
        /// </summary>
        public string FieldName { get; set; } = null!; //DocumentTemplateFieldName and ProcessFieldName
        public ATDocumentFieldType FieldType { get; set; } //DocumentTemplateTypeId and ProcessFieldTypeId
        public string FieldTypeName { get; set; } = null!; //DocumentTemplateTypeName and ProcessFieldTypeName
        public int FieldSize { get; set; } //DocumentTemplateFieldSize and ProcessFieldSize
        public string? FieldValue { get; set; } // ReportField or ProcessField
        public bool IsEditable { get; set; }

    }
}
