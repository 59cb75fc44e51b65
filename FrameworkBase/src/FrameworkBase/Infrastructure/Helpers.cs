using Newtouch.Core.Common;
using System;
using System.Configuration;

namespace FrameworkBase.Infrastructure
{
    public class SystemInfo
    {
        public static SystemInfo GetSystemInfo { get; } = new SystemInfo();

        /// <summary>
        /// The IsSaaSVersion setting; null when it is not set.
        /// </summary>
        public bool? IsSaaSVersion
        {
            get { return ConfigurationHelper.GetAppConfigBoolValue("IsSaaSVersion", true, null); }
        }
    }

    public static class ConfigHelper
    {
        public static string AppSettings(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// Null, or a value whose text is empty.
        /// </summary>
        public static bool IsEmpty(this object value)
        {
            return value == null || value.ToString() == "";
        }
    }
}

namespace FrameworkBase.Infrastructure.DmnServiceUtils
{
    public static class DbEnumValue
    {
        /// <summary>
        /// The number that the database stores for an enum value.
        /// </summary>
        public static int GetEnumValue<TEnum>(TEnum value) where TEnum : Enum
        {
            return Convert.ToInt32(value);
        }
    }
}
