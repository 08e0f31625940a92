using HisAgent.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;

namespace HisAgent.Server
{
    public class HeartHttpServer
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created in Start; Stop and the callback use it, so Start must run first.
        /// </summary>
        private HttpListener _listener;

        //HIS网页的地址(Origin)，App启动时从App.config读取；其他网页的请求一律拒绝
        public static string HisOrigin = "";

        public void Start()
        {
            this._listener = new HttpListener();
            this._listener.Prefixes.Add("http://127.0.0.1:9119/");
            this._listener.Start();
            this.Receive();
        }

        public void Stop()
        {
            this._listener.Stop();
        }

        private void Receive()
        {
            this._listener.BeginGetContext(new AsyncCallback(ListenerCallback), _listener);
        }

        private void ListenerCallback(IAsyncResult result)
        {
            // Once Stop has run, this check makes a late callback do nothing and not re-arm.
            if (this._listener.IsListening)
            {
                try
                {
                    var context = this._listener.EndGetContext(result);
                    var request = context.Request;
                    var response = context.Response;

                    //请求
                    logger.Info("his request {}",request.Url);
                    response.ContentType = "text/plain";
                    response.KeepAlive = true;
                    response.StatusCode = 200;
                    // The CORS header names only HisOrigin, so a browser lets no other page read
                    // the reply; it is sent on refused replies too.
                    response.AddHeader("Access-Control-Allow-Origin", HisOrigin);
                    string origin = request.Headers["Origin"];
                    string fetchSite = request.Headers["Sec-Fetch-Site"];
                    //浏览器里的网页发来的请求(带Origin或跨站的Sec-Fetch-Site)只接受HIS网页的，以免任意网页关闭代理或登录医生
                    if ((origin == null || origin != HisOrigin) && (origin != null || (fetchSite != null && fetchSite != "none")))
                    {
                        // Cases: an Origin equal to HisOrigin is accepted; any other Origin is
                        // refused; with no Origin, a Sec-Fetch-Site other than none (such as
                        // cross-site) is refused, while none or no header, as from a typed address
                        // or a non-browser client, is accepted.
                        logger.Info("refuse request from web page, origin:{0}", origin);
                        response.StatusCode = 403;
                        response.Close();
                    }
                    else
                    using (var writer = new StreamWriter(response.OutputStream, Encoding.UTF8))
                    {
                        try
                        {
                            // Errors below, such as a missing or non-numeric hospId, land in the
                            // inner catch and answer "-1".
                            var path = request.Url.AbsolutePath;
                            var query = request.QueryString;

                            //事件
                            if (path.Equals("/event"))
                            {
                                var type = query.Get("type");
                                switch (type)
                                {
                                    case "close":
                                        // The reply is written and both writer and response closed
                                        // before Environment.Exit, so the page receives "1" before
                                        // the process ends.
                                        App.RemoveNotifyIcon();
                                        writer.Write("1");
                                        writer.Close();
                                        response.Close();
                                        Environment.Exit(0);
                                        break;
                                    case "medshow":
                                        TopIconWindow.ShowMed(query.Get("code"));
                                        writer.Write("1");
                                        break;
                                    case "relogin":
                                        // relogin writes no body on either branch, so the page
                                        // gets an empty 200 reply.
                                        string reqCode = query.Get("code");
                                        int reqHospId = int.Parse(query.Get("hospId"));
                                        LoginUserProfile record = LoginUserHolder.getUser(reqCode);
                                        // Same code and hospital already logged in: only make it
                                        // the latest user. A known code with a different hospital
                                        // falls through to a fresh App.Login.
                                        if(record != null && reqHospId == record.HospitalId)
                                        {
                                            logger.Info("自动登录，已登录，无需重复登录, 医院Id：{0},医生Code:{1}", reqHospId, reqCode);
                                            LoginUserHolder.resetLatestUserCode(reqCode);
                                            break;
                                        }
                                        var app = App.Current as App;
                                        bool loginResult = app.Login(reqHospId, reqCode);
                                        logger.Info("relogin code:{}, hospId:{}, result:{}", reqCode, reqHospId, loginResult);
                                        break;
                                    default:
                                        writer.Write("1");
                                        break;
                                }
                            }
                            else
                            {
                                writer.Write("1");
                            }
                        }
                        catch (Exception e)
                        {
                            writer.Write("-1");
                            logger.Error(e);
                        }

                        writer.Close();
                        response.Close();
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
                // Re-armed after success or failure alike, so one bad request does not stop the
                // listener.
                this.Receive();
            }
        }
    }
}
