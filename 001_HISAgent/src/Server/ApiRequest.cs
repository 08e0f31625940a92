/*
 * Static HTTP client for the agent's backend. post, put and get prefix Host to a relative path,
 * build the request through create, which attaches the shared cookie jar and, for a known user,
 * that user's token, then parse the JSON reply through read. When the reply's errorCode is "700"
 * they log the user in again through App.Login and repeat the call once with retry set to false,
 * so a second "700" is returned as is. Any exception, including HTTP error statuses raised by
 * GetResponse, is logged and turned into a null result. GetFile downloads raw bytes from a full
 * URL with no token or cookies.
 */
using HisAgent.Model;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Windows;
using WebSocketSharp;
using Newtonsoft.Json;
using System.Reflection;

namespace HisAgent.Server
{
    class ApiRequest
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Base address prefixed to every path given to post, put and get; GetFile takes a full URL
        /// instead.
        /// </summary>
        public static string Host = "";
        public static string WebHost = "";
        /// <summary>
        /// Base address for socket URLs, read by WebSocketFactory.
        /// </summary>
        public static string SocketHost = "";


        /// <summary>
        /// Sends requestBody as JSON with POST. For a userCode with no stored profile, it first
        /// logs that user in under the latest user's hospital and looks the profile up again; if
        /// there is no latest user, the resulting exception is caught and null returned. A null
        /// userCode sends the request without a token.
        /// </summary>
        public static JObject post(string baseUrl, String requestBody = null, bool retry = true, String userCode = null)
        {
            var apiUrl = Host + baseUrl;
            try
            {
                var app = App.Current as App;
                var profile = userCode == null ? null : LoginUserHolder.getUser(userCode);

                if (profile == null && userCode != null)
                {
                    app.Login(LoginUserHolder.getLatestUser().HospitalId, userCode);
                    profile = LoginUserHolder.getUser(userCode);
                }

                var req = create(apiUrl, "POST", profile);
                // A null or empty body sends no content; the writer is disposed before read, which
                // closes the request stream so the body is complete.
                if (!requestBody.IsNullOrEmpty())
                {
                    using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                    {
                        streamWriter.Write(requestBody);
                    }
                }

                JObject result = read<JObject>(req);
                logger.Info("ApiRequest, url:" + apiUrl + ", body:" + requestBody + ", result:" + result);

                // The null-conditional makes a null reply, or one without errorCode, skip this
                // block and be returned as is.
                if ("700".Equals(result?.Value<String>("errorCode")))
                {
                    if (retry)
                    {
                        if(profile != null)
                        {
                            bool retryLogin = app.Login(profile.HospitalId, profile.UserCode);
                            logger.Info("restart to login, result: " + retryLogin);
                            if (retryLogin)
                            {
                              // retry is false on this call, so a second "700" cannot loop.
                              return post(baseUrl, requestBody, false, userCode);
                            }
                        }
                        else
                        {
                            // Without a profile there is nothing to log in again with, so the
                            // "700" reply is returned.
                            logger.Info("ApiRequest, 未找到User, code=" + userCode);
                            return result;
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                logger.Info(e, "Post ApiRequest, url:" + apiUrl + ", body:" + requestBody + "err:" + e);
                return null;
            }
        }

        /// <summary>
        /// Same flow as post but with PUT; here a "700" without a profile falls through to the
        /// ordinary return.
        /// </summary>
        public static JObject put(string baseUrl, String requestBody = null, bool retry = true, String userCode = null)
        {
            var apiUrl = Host + baseUrl;
            try
            {
                var app = App.Current as App;
                var profile = userCode == null ? null : LoginUserHolder.getUser(userCode);
                if (profile == null && userCode != null)
                {
                    app.Login(LoginUserHolder.getLatestUser().HospitalId, userCode);
                    profile = LoginUserHolder.getUser(userCode);
                }

                var req = create(apiUrl, "PUT", profile);
                if (!requestBody.IsNullOrEmpty())
                {
                    using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                    {
                        streamWriter.Write(requestBody);
                    }
                }

                JObject result = read<JObject>(req);
                logger.Info("ApiRequest, url:" + apiUrl + ", body:" + requestBody + ", result:" + result);

                if ("700".Equals(result?.Value<String>("errorCode")))
                {
                    if (retry && profile != null)
                    {
                        bool retryLogin = app.Login(profile.HospitalId, profile.UserCode);
                        logger.Info("restart to login, result: " + retryLogin);
                        if (retryLogin)
                        {
                            return put(baseUrl, requestBody, false, userCode);
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                logger.Error(e, "Put ApiRequest, url:" + apiUrl + ", body:" + requestBody + ",err:" + e);
                return null;
            }
        }

        public static JObject get(string baseUrl, JObject param = null, bool retry = true, String userCode= null)
        {
            // The bare path is kept so the retry below passes it again and the query is not
            // appended twice.
            var path = baseUrl;
            //拼接请求参数
            if (param != null && param.Count > 0)
            {
                baseUrl += "?";
                var firstFlag = true;
                foreach (var item in param)
                {
                    if (!firstFlag)
                    {
                        baseUrl += "&";
                    }
                    // Keys and values are escaped; for example {"a":"1","b":"x y"} gives
                    // "?a=1&b=x%20y". A null or empty param adds no "?".
                    baseUrl += Uri.EscapeDataString(item.Key.ToString()) + "=" + Uri.EscapeDataString(item.Value.ToString());
                    firstFlag = false;
                }
            }

            var apiUrl = Host + baseUrl;
            try
            {
                var app = App.Current as App;
                var profile = userCode == null ? null : LoginUserHolder.getUser(userCode);
                if (profile == null && userCode!=null)
                {
                    app.Login(LoginUserHolder.getLatestUser().HospitalId, userCode);
                    profile = LoginUserHolder.getUser(userCode);
                }

                var req = create(apiUrl, "GET", profile);
                JObject result = read<JObject>(req);
                logger.Info("ApiRequest, url:" + apiUrl + ", body:" + param + ", result:" + result);

                if ("700".Equals(result?.Value<String>("errorCode")))
                {
                    if (retry && profile != null)
                    {
                        bool retryLogin = app.Login(profile.HospitalId, profile.UserCode);
                        logger.Info("restart to login, result: " + retryLogin);
                        if (retryLogin)
                        {
                            return get(path, param, false, userCode);
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                logger.Info(e,"Get ApiRequest, url:" + apiUrl + ", body:" + param + ",err:" + e);
                return null;
            }

        }

        //创建httpWebRequest实例，并带上Cookie以及其他（token等）
        private static HttpWebRequest create(String apiUrl, string method, LoginUserProfile profile = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(apiUrl);
            req.Method = method;
            req.ContentType = "application/json";
            // Every request shares the static cookieJar, so cookies set by one reply are sent with
            // later calls for any user.
            req.CookieContainer = cookieJar;

            if (profile!=null)
            { 
            // The token comes from the user's LoginUserProfile; requests for a null userCode go
            // without it.
            req.Headers.Add("X-Auth-Token", profile.Token);
            }

            return req;
        }

        /// <summary>
        /// Process-wide cookie store shared by every request that create builds.
        /// </summary>
        public static CookieContainer cookieJar = new CookieContainer();
        /// <summary>
        /// Lists every cookie in the container by reading its non-public fields m_domainTable and
        /// m_list through reflection, then walking each domain's path lists; it depends on those
        /// field names existing in the runtime's CookieContainer.
        /// </summary>
        public static List<Cookie> GetAllCookies(CookieContainer cc)
        {
            List<Cookie> lstCookies = new List<Cookie>();

            Hashtable table = (Hashtable)cc.GetType().InvokeMember("m_domainTable",
                                        BindingFlags.NonPublic
                                        | BindingFlags.GetField
                                        | BindingFlags.Instance,
                                        null,
                                        cc,
                                        new object[] { }
                                        );
            StringBuilder sb = new StringBuilder();
            foreach (var tableKey in table.Values)
            {
                SortedList tableValue = (SortedList)tableKey.GetType().InvokeMember((string)"m_list",
                                            BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null,
                                            tableKey,
                                            new object[] { }
                                            );
                foreach (var pathList in tableValue.Values)
                {
                    CookieCollection cookies = (CookieCollection)pathList;
                    foreach (Cookie cookie in cookies)
                    {
                        lstCookies.Add(cookie);
                        sb.AppendLine(cookie.Domain + ":" + cookie.Name + "____" + cookie.Value + "\r\n");
                    }
                }
            }
            return lstCookies;
        }

        /// <summary>
        /// Reads the whole response body as UTF-8 and deserializes it into T with Json.NET;
        /// GetResponse throws for HTTP error statuses, and the callers' catch turns that into null.
        /// </summary>
        private static T read<T>(HttpWebRequest req)
        {
            string receivedBody = string.Empty;
            using (var response = req.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.GetEncoding("UTF-8")))
                    {
                        receivedBody = streamReader.ReadToEnd();
                    }
                }
            }

            return JsonConvert.DeserializeObject<T>(receivedBody);
        }


        /// <summary>
        /// Downloads a URL into a byte array, passing any failure up to the caller rather than
        /// returning null like the JSON helpers.
        /// </summary>
        public static byte[] GetFile(string Url)
        {
            try
            {
                var request = WebRequest.Create(Url) as HttpWebRequest;
                request.Method = "GET";
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    int length = (int)response.ContentLength;
                    //创建一个流来读取数据流
                    var stream = response.GetResponseStream();
                    MemoryStream ms = new MemoryStream();
                    //利用索引,创建流读取的字符的长度
                    byte[] buffer = new byte[length > 0 ? length : 8192];
                    int count = 0;
                    //读取数据
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, count);
                    }
                    byte[] bytes = ms.ToArray();
                    ms.Close();
                    return bytes;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }

}
