/*
 * Immutable permission entry for one field: its numeric id, optional object GUID, name, and
 * separate view and edit flags. The two flags are taken independently, so AllowedToEdit being true
 * does not force AllowedToView to true.
 */
namespace DORBENO.Core.DTO;

public class ProcessFieldPermissionsDTO
{
    public ProcessFieldPermissionsDTO(int fieldId, Guid? fieldObjectId, string fieldName, bool allowedToView,
        bool allowedToEdit)
    {
        FieldId = fieldId;
        FieldObjectId = fieldObjectId;
        FieldName = fieldName;
        AllowedToView = allowedToView;
        AllowedToEdit = allowedToEdit;
    }

    public int FieldId { get; private set; }
    public Guid? FieldObjectId { get; private set; }
    
    public string FieldName { get; private set; }
    
    public bool AllowedToView { get; private set; }
    
    public bool AllowedToEdit { get; private set; }
}
