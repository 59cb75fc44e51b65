/*
 * Sends JSON POST requests to a configured site API and unwraps the response envelope, attaching a
 * cached access token to each request body unless told not to. Request builds the body, posts to
 * the host joined with the path, and reads the result's code, msg and data fields. A 401 code
 * makes it fetch a fresh token through GetToken and resend, up to the retry count given. Calls
 * block until each HTTP response has been read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtouch.Core.Common;
using Newtouch.Core.Common.Exceptions;
using System.Net.Http;
using System.Text;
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

        private static readonly HttpClient client = new HttpClient();

        private static string SiteApiHost
        {
            get { return ConfigurationHelper.GetAppConfigValue("SiteApiHost", true); }
        }

        private static string SiteAppId
        {
            get { return ConfigurationHelper.GetAppConfigValue("SiteAppId", true); }
        }

        public static string GetToken(bool force = false)
        {
            var key = GetTokenCacheKey();
            // The token is fetched again if a refresh is forced, none is cached yet, or the key
            // changed because SiteAppId changed in configuration.
            if (force || cachedToken == null || cachedTokenKey != key)
            {
                // The token call passes zero retries and no token, so fetching a token never calls
                // GetToken again.
                cachedToken = Request("token", GetTokenGetReqBody(), 0, false);
                cachedTokenKey = key;
            }
            return cachedToken;
        }

        /// <summary>
        /// TResp must have a public parameterless constructor. The string overload below takes the
        /// same arguments except httpContext.
        /// </summary>
        public static TResp Request<TResp>(string url, object req, int tokenExpireReTryTimes = 1, bool autoAppendToken = true, HttpContext httpContext = null)
            where TResp : new()
        {
            return JsonConvert.DeserializeObject<TResp>(Request(url, req, tokenExpireReTryTimes, autoAppendToken));
        }
        public static string Request(string url, object req, int tokenExpireReTryTimes = 1, bool autoAppendToken = true)
        {
            for (var times = 0; ; times++)
            {
                // The body is rebuilt on each pass, so a resend after GetToken(true) carries the
                // new token.
                var content = new StringContent(BuildRequestBody(req, autoAppendToken), Encoding.UTF8, "application/json");
                var resp = (JObject)DeserializeResponse(client.PostAsync(BuildRequestUrl(url), content).Result.Content.ReadAsStringAsync().Result);
                // code 401: the token has expired or is unknown to the site API
                if ((int)resp["code"] == 401 && times < tokenExpireReTryTimes)
                {
                    GetToken(true);
                    continue;
                }
                // With the default of one retry, a first 401 refreshes the token and a second 401
                // reaches this throw with the server's message.
                if ((int)resp["code"] != 0) throw new FailedException((string)resp["msg"]);
                // Returns null when the response has no data field.
                return resp["data"]?.ToString();
            }
        }

        public static string GetTokenCacheKey()
        {
            return "SiteAPIToken_" + typeof(T).FullName + SiteAppId;
        }

        public static object GetTokenGetReqBody()
        {
            return new { appId = SiteAppId };
        }

        private static string BuildRequestUrl(string url)
        {
            return SiteApiHost.TrimEnd('/') + "/" + url.TrimStart('/');
        }

        private static string SerializeRequest(object req = null)
        {
            // A null request serializes as "{}".
            return JsonConvert.SerializeObject(req ?? new object());
        }

        private static object DeserializeResponse(string json)
        {
            return JObject.Parse(json);
        }

        private static string BuildRequestBody(object req, bool autoAppendToken)
        {
            if (!autoAppendToken) return SerializeRequest(req);
            var body = JObject.Parse(SerializeRequest(req));
            // Any token property in req is overwritten, and req must serialize to a JSON object or
            // the parse above throws.
            body["token"] = GetToken();
            return SerializeRequest(body);
        }
    }
}
