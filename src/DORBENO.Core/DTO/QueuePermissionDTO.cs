/*
 * Pairs a queue and a group, both identified by object GUID, with the rights held on that queue.
 * It also lists per-button permissions, and each button has separate view and click flags.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

public class QueuePermissionDTO
{
    public Guid QueueObjectId { get; set; }
    public Guid GroupObjectId { get; set; }
    public ATRightAllowRight[] QueueRights { get; set; }
    public ButtonPermissionDTO[] ButtonPermissions { get; set; }
}

public class ButtonPermissionDTO
{
    public Guid? ButtonObjectId { get; set; }
    public string? ButtonName { get; set; }
    public bool AllowedToView { get; set; }
    public bool AllowedToClick { get; set; }
}
