namespace FrameworkBase.Domain.Entity
{
    public static class Constants
    {
        /// <summary>
        /// The password of a sign-in account created for a staff member.
        /// </summary>
        public const string DefaultPassword = "123456";
    }
}
