/*
 * Exposes one read-only group name string as a static field.
 */
namespace DORBENO.Services.Constants
{
    public static class GroupNames
    {
        public static readonly string PDUserGroupName = "PDUserGroup";
    }
}
