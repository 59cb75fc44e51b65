namespace FrameworkBase.Domain
{
    /// <summary>
    /// The kind of item a role grant names.
    /// </summary>
    public enum PermissionItemType
    {
        Permission
    }
}
