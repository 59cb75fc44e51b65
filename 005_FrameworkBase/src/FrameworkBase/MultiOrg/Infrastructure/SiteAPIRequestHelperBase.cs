using Newtouch.Tools;
using Newtouch.Common;
using System.Web;

namespace FrameworkBase.MultiOrg.Infrastructure
{
    public class SiteAPIRequestHelperBase<T>
    {
        /// <summary>
        /// Static fields are per closed generic type, so each T keeps its own cached token and
        /// token key, and helpers with different T never share them.
        /// </summary>
        private static string cachedToken;
        private static string cachedTokenKey;

        private static string SiteApiHost
        {
            get { return null; }
        }

        private static string SiteAppId
        {
            get { return null; }
        }

        public static string GetToken(bool force = false)
        {
            return null;
        }

        /// <summary>
        /// TResp must have a public parameterless constructor. The string overload below takes the
        /// same arguments except httpContext.
        /// </summary>
        public static TResp Request<TResp>(string url, object req, int tokenExpireReTryTimes = 1, bool autoAppendToken = true, HttpContext httpContext = null)
            where TResp : new()
        {
            return default(TResp);
        }
        public static string Request(string url, object req, int tokenExpireReTryTimes = 1, bool autoAppendToken = true)
        {
            return null;
        }

        public static string GetTokenCacheKey()
        {
            return null;
        }

        public static object GetTokenGetReqBody()
        {
            return null;
        }

        private static string BuildRequestUrl(string o)
        {
            return null;
        }

        private static string SerializeRequest(object o = null)
        {
            return null;
        }

        private static object DeserializeResponse(string o)
        {
            return null;
        }

        private static string BuildRequestBody(object o, bool ad)
        {
            return null;
        }
    }
}
