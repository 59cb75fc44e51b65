/*
 * Supplies a static string, equal to its own field name, for use as a cache key.
 */
namespace FrameworkBase.MultiOrg.Infrastructure
{
    public sealed class CacheKeyBase
    {
        /// <summary>
        /// 系統頻次列表集合 key
        /// </summary>
        public static string ValidSysMedicalOrderFrequencyListSetKey = "ValidSysMedicalOrderFrequencyListSetKey";
    }
}
