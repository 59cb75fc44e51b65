namespace FrameworkBase.Domain
{
    /// <summary>
    /// The entity property names of the key and of the creation and change stamps.
    /// </summary>
    public static class BaseEntityConst
    {
        public const string F_Id = "Id";
        public const string F_CreatorId = "CreatorId";
        public const string F_CreateTime = "CreateDate";
        public const string F_LastModifierId = "ModifyId";
        public const string F_LastModifyTime = "ModifyDate";
    }
}
