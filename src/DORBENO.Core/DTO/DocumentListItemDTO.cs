/*
 * Describes one document row for a listing: its identity, template, size, owner and last change,
 * plus the template's field values as CabinetFieldDto items.
 */
namespace DORBENO.Core.DTO
{
    public class DocumentListItemDTO
    {
        public bool PopulatingContent { get; set; }
        
        public int DocumentId { get; set; }
        
        public string? DocumentName { get; set; }
        
        public int? DisplayOrder { get; set; }
        
        public int DocumentTemplateId { get; set; }
        
        public string? DocumentTemplateName { get; set; }
        
        public int ContentTypeId { get; set; }
        
        public int DocumentSize { get; set; }

        /// <summary>
        /// Typed as object, so consumers must know what concrete value was stored.
        /// </summary>
        public object? DocumentLink { get; set; }
        
        public string? UserName { get; set; }
        
        public DateTime LastModified { get; set; }
       
        public List<CabinetFieldDto>? DocumentTemplateFields { get; set; }
    }
}
