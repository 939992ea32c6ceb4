using System;

namespace DORBENO.Core.DTO
{
    /// <summary>
    /// Data Transfer Object representing response containing template identification information
    /// and permission fields.
    /// </summary>
    public class DocumentTemplateLimitResponseDTO
    {
        public Guid TemplateId { get; set; }
        
        public string? TemplateName { get; set; }
        
        public ProcessFieldPermissionsDTO[]? Fields { get; set; }
    }
}
