/*
 * Keeps a WebSocket client connected on its own. The constructor wires the message, open and close
 * callbacks and starts a 12-second heartbeat timer. Both the close callback and the timer fall
 * into ReConnect, which blocks in a loop until the socket is alive again. The isRetrying flag is
 * tested under a lock on the timer, so only one caller runs that loop at a time. A normal close
 * with code 1000 stops the timer and passes the event to OnClose instead of reconnecting, so Close
 * is the way to end the connection for good.
 */
using NLog;
using System;
using System.Threading;
using System.Timers;  
using WebSocketSharp;
using Timer = System.Timers.Timer;

namespace HisAgent.Server
{
    public class AgentSocket
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        private string SocketURL;

        private readonly WebSocket instance;

        private Timer heartBeatTimer; //心跳定时器

        /// <summary>
        /// Set and tested under lock(heartBeatTimer) in ReConnect, and cleared only after the retry
        /// loop has brought the socket back.
        /// </summary>
        private bool isRetrying = false; //关闭回调与心跳线程只让一个在重连

        /// <summary>
        /// Raised only for a normal close with code 1000; the empty default lets the close handler
        /// call it without a null check.
        /// </summary>
        public EventHandler<CloseEventArgs> OnClose { get; set; } = (sender, arg) =>
        {
        };

        public AgentSocket(string url, EventHandler<MessageEventArgs> consumer)
        {       
            logger.Info("create socket url, {0} ", url);
            SocketURL = url;
            instance = new WebSocket(SocketURL);

            instance.OnMessage += consumer;

            // Code 1000 ends the session; any other code waits 5 seconds on the callback thread
            // and then blocks in ReConnect until the socket is alive.
            instance.OnClose += (sender, arg) =>
            {
                try
                {
                    logger.Info("socket closed,code:{0}, reason:{1}", arg.Code, arg.Reason);
                    //错误关闭, 重连, 正常关闭: 不处理
                    if (arg.Code != 1000)
                    {
                        logger.Info("socket close exception, reconnect after five seconds");
                        Thread.Sleep(5000);
                        ReConnect();
                    }
                    else
                    {
                        heartBeatTimer.Close();
                        OnClose(sender, arg);
                    }
                }
                catch (System.Exception e)
                {
                    logger.Error(e, "socket onclose make error");
                }
            };

            instance.OnOpen += (sender, arg) =>
            {
                logger.Info("socket open, Thread:{0}", Thread.CurrentThread.ManagedThreadId);
                // Runs on every open, including the opens that ReConnect produces, so the
                // heartbeat resumes after each reconnect.
                heartBeatTimer.Enabled = true; //开启心跳
            };

            // The timer starts at construction, before any Connect. The first tick, 1000 * 12 =
            // 12000 ms later, finds a socket that was never opened and connects it through
            // ReConnect.
            heartBeatTimer = new Timer();
            heartBeatTimer.AutoReset = true;
            heartBeatTimer.Interval = 1000 * 12;
            heartBeatTimer.Elapsed += new ElapsedEventHandler(heartbeat);
            heartBeatTimer.Start();
        }

        public void ReConnect()
        {
            // System.Timers ticks run on pool threads, and AutoReset keeps them firing during a
            // long retry, so the test-and-set of isRetrying must be atomic; any second caller
            // returns at once.
            lock (heartBeatTimer)
            {
                if (isRetrying)
                {
                    return;
                }
                isRetrying = true;
            }
            // Pausing the timer stops heartbeat from sending pings or starting more reconnects
            // while the loop below runs.
            heartBeatTimer.Enabled = false;
            logger.Info("start to re connect socket... , thread name: {0}", Thread.CurrentThread.ManagedThreadId);
            Connect();

            //连不上就一直重试，用循环而非递归，免得栈溢出
            while (!instance.IsAlive)
            {
                Thread.Sleep(5000);
                logger.Info("start faild, re connect retry");
                Connect();
            }
            logger.Info("start success , now socket is alive,{0}", Thread.CurrentThread.ManagedThreadId);
            heartBeatTimer.Enabled = true;
            isRetrying = false;
        }

        /// <summary>
        /// On each tick, sends "ping" while the socket is alive; otherwise reconnects, unless a
        /// handshake is already in progress.
        /// </summary>
        public void heartbeat(object source, ElapsedEventArgs e)
        {
            if (instance.IsAlive)
            {
                SendText("ping"); //发送心跳请求
            }
            else
            {
                logger.Info("socket not alive, reconnect, {0} ", instance.ReadyState);
                if (instance.ReadyState != WebSocketState.Connecting)
                {
                    ReConnect();
                }
                else
                {
                    logger.Info("socket now is connecting dont retry,{0} ", instance.ReadyState);
                }
            }
        }

        public void Connect()
        {
            logger.Info("first,{0}", Thread.CurrentThread.ManagedThreadId);
            instance.Connect();
        }

        public void Close()
        {
            // Sends code 1000, which the close handler treats as final: the timer is closed and
            // OnClose is raised instead of reconnecting.
            instance.Close(CloseStatusCode.Normal);
        }

        public bool IsAlive()
        {
            return instance.IsAlive;
        }

        public void SendText(string text)
        {
            instance.Send(text);
        }

        public WebSocket getInstance()
        {
            return instance;
        }

    }
}
