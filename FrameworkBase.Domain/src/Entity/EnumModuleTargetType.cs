namespace FrameworkBase.Domain.Entity
{
    /// <summary>
    /// A module's Target, stored as the member's name.
    /// </summary>
    public enum EnumModuleTargetType
    {
        menu,
        MVC
    }
}
