/*
 * Wraps a DotRas dialer to connect and disconnect the app's VPN, logging progress through Log and
 * re-raising completion through its own DialCompleted event. Dial builds a fresh phone book for
 * each attempt and starts an asynchronous dial. Disconnect hangs up active connections whose entry
 * name contains GarnoDex; if a dial is still running, it instead cancels the dial and polls until
 * dialer_DialCompleted clears waitCancel. Dial clears old .pbk files from the phone book folder
 * before it starts, and Disconnect deletes them when it ends.
 */
using DotRas;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace VpnClient.DotRasWrap
{
    public class RasDialerWrap
    {
        private readonly RasDialer _dialer;
        public PhoneBookWrap PhoneBookWrap;

        public event EventHandler<DialCompletedEventArgs> DialCompleted;

        public GarnoDex.Log Log = new GarnoDex.Log();

        public RasDialerWrap()
        {
            _dialer = new RasDialer();
            _dialer.DialCompleted += dialer_DialCompleted;
            _dialer.StateChanged += dialer_StateChanged;
        }

        /// <summary>
        /// Set by Disconnect when it cancels a running dial and cleared by dialer_DialCompleted;
        /// Disconnect checks it every 100 ms.
        /// </summary>
        private bool waitCancel = false;

        public void Dial(VpnProtocol vpnProtocol, string host, string user, string pwd, string preSharedKey)
        {
            // Phone books left from earlier attempts are deleted first, because each PhoneBookWrap
            // writes a new GUID-named file.
            foreach (var path in Directory.EnumerateFiles(PhoneBookWrap.PhoneBookDir, "*.pbk"))
            {
                File.Delete(path);
            }

            try
            {
                PhoneBookWrap = new PhoneBookWrap();
                PhoneBookWrap.Open();
                PhoneBookWrap.EnsurePhoneBook(vpnProtocol);

                // The entry is found by the lower-cased protocol name, which matches the "GarnoDex
                // PPTP" or "GarnoDex L2TP" name given by EnsurePhoneBook; if no device was found
                // the list is empty and the attempt ends with only a trace message.
                var entry = PhoneBookWrap._phonebook.Entries.FirstOrDefault(e => e.Name.ToLower().Contains(vpnProtocol.ToString().ToLower()));
                if (entry == null)
                {
                    Log.Append("entry not found", GarnoDex.LogLevel.TRACE);
                    return;
                }
                // A null key leaves the entry's pre-shared key unset, as for PPTP.
                if (preSharedKey != null)
                {
                    entry.UpdateCredentials(RasPreSharedKey.Client, preSharedKey);
                }

                Log.Append("连接中...", GarnoDex.LogLevel.INFO);

                _dialer.EntryName = entry.Name;
                _dialer.PhoneBookPath = entry.Owner.Path;
                // The server host is supplied as the dial number, in place of the entry's
                // localhost placeholder.
                _dialer.PhoneNumber = host;
                _dialer.Credentials = new NetworkCredential(user, pwd);
                // Binding to the dispatcher delivers StateChanged and DialCompleted on the UI
                // thread.
                _dialer.SynchronizingObject = new DispatcherSynchronizingObject(Application.Current.Dispatcher);
                // DialAsync returns at once and results arrive through dialer_StateChanged and
                // dialer_DialCompleted; any exception during setup is only logged.
                _dialer.DialAsync();
            }
            catch (Exception e)
            {
                Log.Append(e.Message, GarnoDex.LogLevel.INFO);
            }
        }

        public async Task Disconnect()
        {
            // IsBusy means a dial is still in progress, which takes the cancel branch instead of
            // hanging up.
            if (!_dialer.IsBusy)
            {
                Log.Append("正在断开...", GarnoDex.LogLevel.INFO);

                var connections = RasConnection.GetActiveConnections();
                if (connections.Count > 0)
                {
                    foreach (var connection in connections)
                    {
                        if (connection.EntryName.Contains("GarnoDex"))
                        {
                            // Each hang-up runs on a worker thread, and because each Task.Run is
                            // awaited, matching connections are closed one after another.
                            await Task.Run(async () =>
                            {
                                connection.HangUp(10);
                                await Task.Delay(100);

                                Log.Append("已断开: " + connection.EntryName, GarnoDex.LogLevel.TRACE);
                            });
                        }
                    }
                }

                Log.Append("已断开!", GarnoDex.LogLevel.INFO);

                if (this.DialCompleted != null)
                {
                    // The manual path raises DialCompleted with a null sender and every flag
                    // false, so listeners see a plain disconnect.
                    this.DialCompleted(null, new DialCompletedEventArgs(null, null, false, false, false, null));
                }
            }
            else
            {
                Log.Append("正在取消!", GarnoDex.LogLevel.INFO);
                waitCancel = true;
                _dialer.DialAsyncCancel();

                // The loop ends only when dialer_DialCompleted runs; awaiting Task.Delay frees the
                // UI thread so the dispatcher can deliver that event.
                while(waitCancel)
                {
                    Log.Append("等待取消!", GarnoDex.LogLevel.INFO);
                    await Task.Delay(100);
                }
            }

            // delete pbk
            foreach (var path in Directory.EnumerateFiles(PhoneBookWrap.PhoneBookDir, "*.pbk"))
            {
                File.Delete(path);
            }
        }

        public bool isConnected()
        {
            // Connection status depends on the name alone: any active RAS connection whose entry
            // name contains GarnoDex counts, whichever phone book created it.
            return DotRas.RasConnection.GetActiveConnections().Any(c => c.EntryName.Contains("GarnoDex"));
        }

        private void dialer_StateChanged(object sender, StateChangedEventArgs e)
        {
            switch (e.State)
            {
                case RasConnectionState.Authenticate:
                    Log.Append("连接中: 认证", GarnoDex.LogLevel.INFO);
                    break;
                case RasConnectionState.Connected:
                    Log.Append("连接中: 已连接", GarnoDex.LogLevel.INFO);
                    break;
                case RasConnectionState.OpenPort:
                    Log.Append("连接中: 开始", GarnoDex.LogLevel.INFO);
                    break;
                case RasConnectionState.ConnectDevice:
                    Log.Append("连接中: 连接设备", GarnoDex.LogLevel.INFO);
                    break;
            }
            Log.Append("状态: " + e.State.ToString(), GarnoDex.LogLevel.TRACE);

            // A nonzero error code is logged at INFO and its message at TRACE.
            if (e.ErrorCode > 0)
            {
                Log.Append(string.Format("错误: 代码{0}", e.ErrorCode), GarnoDex.LogLevel.INFO);
                Log.Append("Message: " + e.ErrorMessage, GarnoDex.LogLevel.TRACE);
            }

            // The Disconnected state also raises DialCompleted with every flag false, so listeners
            // learn of a dropped link through the same event.
            if (e.State == RasConnectionState.Disconnected)
            {
                if (this.DialCompleted != null)
                {
                    this.DialCompleted(sender, new DialCompletedEventArgs(e.Handle, null, false, false, false, null));
                }
            }
        }

        private void dialer_DialCompleted(object sender, DialCompletedEventArgs e)
        {
            //拨号结束(取消、出错或超时)，Disconnect都不用再等
            waitCancel = false;
            // The flags are checked separately, so one completion can log more than one message.
            if (e.Cancelled)
            {
                Log.Append("已取消!", GarnoDex.LogLevel.INFO);
            }
            if (e.Connected)
            {
                Log.Append("已连接!", GarnoDex.LogLevel.INFO);
            }
            if (e.TimedOut)
            {
                Log.Append("连接超时!", GarnoDex.LogLevel.INFO);
            }
            if (e.Error != null)
            {
                Log.Append("连接发生错误", GarnoDex.LogLevel.INFO);
                Log.Append(e.Error.ToString(), GarnoDex.LogLevel.TRACE);
            }

            if (this.DialCompleted != null)
            {
                // The dialer's own event args are passed on unchanged to subscribers.
                this.DialCompleted(sender, e);
            }
        }
    }
}
