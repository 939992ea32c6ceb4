namespace DORBENO.Core.DTO
{
    /// <summary>
    /// Data Transfer Object representing the response for a list of document template fields.
    /// Encapsulates the template ID, name, and fields.
    /// </summary>
    public class DocumentTemplateFieldListResponseDTO
    {
        public int TemplateId { get; set; }

        public string? TemplateName { get; set; }
        
        /// <summary>
        /// Null and an empty array are distinct here; readers must handle both.
        /// </summary>
        public CabinetFieldDto[]? Fields { get; set; }
    }
}
