using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

public class RightRequestItem
{
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
    public ATRightAllowRight AllowRight { get; set; }
    public Guid GroupId { get; set; }
}
