// Stand-in for the framework's common helpers: paging, settings, exceptions, logging, MD5, LINQ
// and conversion extensions, the sign-in and web host stand-ins and small models.
using Newtonsoft.Json.Linq;
using Newtouch.Core.Common.Interface;
using Newtouch.Infrastructure;
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Newtouch.Core.Common
{
    public class Pagination
    {
        public int rows { get; set; }
        public int page { get; set; }
        public string sidx { get; set; }
        public string sord { get; set; }
        public string sort { get; set; }
        public int records { get; set; }
    }

    /// <summary>
    /// Reads the program's appSettings, falling back to the caller's default.
    /// </summary>
    public static class ConfigurationHelper
    {
        public static string GetAppConfigValue(string key, bool cached = true, string defaultValue = null)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        public static bool? GetAppConfigBoolValue(string key, bool cached, bool? defaultValue)
        {
            var value = GetAppConfigValue(key, cached);
            return value == "1" ? true : value == "0" ? false : bool.TryParse(value, out var result) ? result : defaultValue;
        }

        public static int GetAppConfigIntValue(string key, bool cached, int defaultValue)
        {
            return int.TryParse(GetAppConfigValue(key, cached), out var result) ? result : defaultValue;
        }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}

namespace Newtouch.Core.Common.Exceptions
{
    /// <summary>
    /// A rule of the business refused the request; the message is for the user.
    /// </summary>
    public class FailedException : Exception
    {
        public FailedException(string message) : base(message)
        {
        }
    }
}

namespace Newtouch.Core.Common.Interface
{
    public interface ILogger
    {
        void Error(string message, params object[] args);

        void Info(string message, params object[] args);
    }
}

namespace Newtouch.Core.Common.Security
{
    public static class DESProvider
    {
        public static string Md5Encrypt(string value, int length)
        {
            return Tools.Md5.md5(value, length);
        }
    }
}

namespace Newtouch.Core.Common.Extension
{
    public static class Md5Extensions
    {
        public static string MD5_16(this string value)
        {
            return Tools.Md5.md5(value, 16);
        }

        public static string MD5_32(this string value)
        {
            return Tools.Md5.md5(value, 32);
        }
    }
}

namespace Newtouch.Tools
{
    /// <summary>
    /// MD5 as lowercase hex: 32 characters, or for 16 the characters 8 to 23 of those.
    /// </summary>
    public static class Md5
    {
        public static string md5(string value, int length)
        {
            var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value ?? ""))).ToLower();
            return length == 16 ? hash.Substring(8, 16) : hash;
        }
    }

    public static class Md5Helper
    {
        public static string Md5(string value, int length)
        {
            return Tools.Md5.md5(value, length);
        }
    }

    public static class GuidHelper
    {
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }

    public static class ExtLinq
    {
        public static Expression<Func<T, bool>> True<T>()
        {
            return t => true;
        }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var body = new ParameterReplacer(right.Parameters[0], left.Parameters[0]).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, body), left.Parameters);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                return node == _from ? _to : node;
            }
        }
    }

    public static class ConvertExtensions
    {
        public static DateTime ToDate(this string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        public static int ToInt(this object value, int defaultValue)
        {
            return int.TryParse(value?.ToString(), out var result) ? result : defaultValue;
        }

        public static JObject ToJObject(this string json)
        {
            return JObject.Parse(json);
        }
    }
}

namespace Newtouch.Common
{
    /// <summary>
    /// System parameters, read from the program's appSettings.
    /// </summary>
    public static class SysConstParam
    {
        public static string GetValue(string code, bool cached)
        {
            return ConfigurationManager.AppSettings[code];
        }

        public static T GetValue<T>(string code, bool cached, T defaultValue)
        {
            var value = GetValue(code, cached);
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class SysSettingExtensions
    {
        /// <summary>
        /// The setting named after the variable passed, e.g. "errorTimes", else the variable's value.
        /// </summary>
        public static int ObtainSysSetting(this int defaultValue, [CallerArgumentExpression("defaultValue")] string key = null)
        {
            return int.TryParse(ConfigurationManager.AppSettings[key], out var result) ? result : defaultValue;
        }
    }

    /// <summary>
    /// Writes the columns that an edit changed through the resolver's logger.
    /// </summary>
    public static class AppLogger
    {
        public static void WriteEntityChangeRecordLog<T>(T oldEntity, T newEntity, string tableName, string keyValue, string operatorCode = null, string remark = null)
        {
            var changes = typeof(T).GetProperties().Where(p => !Equals(p.GetValue(oldEntity), p.GetValue(newEntity)))
                .Select(p => $"{p.Name}:{p.GetValue(oldEntity)}->{p.GetValue(newEntity)}");
            DependencyDefaultInstanceResolver.GetInstance<ILogger>()?.Info("{0}[{1}] {2}", tableName, keyValue, string.Join(",", changes));
        }
    }

    /// <summary>
    /// Stand-in for the host's system configuration; the program sets its values.
    /// </summary>
    public static class GlobalContext
    {
        public static SystemConfig SystemConfig { get; set; } = new SystemConfig();
    }

    public class SystemConfig
    {
        public bool MultipleTenant { get; set; }
        public string HostUrl { get; set; }
    }
}

namespace Newtouch.Common.Operator
{
    /// <summary>
    /// Stand-in for sign-in: the program sets the signed-in operator.
    /// </summary>
    public class OperatorProvider
    {
        public static OperatorProvider Provider { get; } = new OperatorProvider();

        public static OperatorModel Current { get; set; }

        public static OperatorModel GetCurrent(bool required)
        {
            if (required && Current == null) throw new InvalidOperationException("no operator is signed in");
            return Current;
        }

        public OperatorModel GetCurrent()
        {
            return Current;
        }
    }

    public class OperatorModel
    {
        public string UserId { get; set; }
        public string UserCode { get; set; }
        public string orgId { get; set; }
    }
}

namespace Newtouch.Common.Model
{
    public class FirstSecond
    {
        public string First { get; set; }
        public string Second { get; set; }
    }

    public class FirstSecondThird : FirstSecond
    {
        public string Third { get; set; }
    }
}

namespace System.Web
{
    /// <summary>
    /// Stand-in for the web host's request context; the program sets Current.
    /// </summary>
    public class HttpContext
    {
        public static HttpContext Current { get; set; }

        /// <summary>
        /// Request can be set here and holds whatever the program assigns, unlike System.Web, where
        /// HttpContext.Request is read-only and filled by the host.
        /// </summary>
        public HttpRequest Request { get; set; }
    }

    public class HttpRequest
    {
        /// <summary>
        /// Url can be set here, unlike System.Web, where HttpRequest.Url is read-only and built
        /// from the incoming request.
        /// </summary>
        public Uri Url { get; set; }
    }
}
