/*
 * Holds one document's id, name, content string and optional display order, fixed at construction.
 */
namespace DORBENO.Core.DTO
{
    public class DocumentDTO
    {
        /// <summary>
        /// Every value but the id may be null; no checks are made.
        /// </summary>
        public DocumentDTO(int id, string? documentName, string? document, int? displayOrder)
        {
            Id = id;
            DocumentName = documentName;
            Document = document;
            DisplayOrder = displayOrder;
        }
        public int Id { get; private set; }
        public string? DocumentName { get; private set; }
        public string? Document { get; private set; }
        public int? DisplayOrder { get; private set; }
    }
}
