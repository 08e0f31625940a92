/*
 * Application entry point. On startup it publishes itself through Ins, creates the shared
 * HttpClient with a 60-second timeout, refuses to run a second copy, prepares a hidden tray icon
 * and loads the saved configuration. The tray handlers reach the main window through
 * MainWindow.Ins, and quitting awaits the VPN disconnect before shutting down. CheckUpdate asks
 * the update service using the current Version. IsAutoStart and AutoStart read and write a value
 * named after the assembly under the current user's Run registry key.
 */
using H.NotifyIcon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using AduSkin.Controls.Metro;

namespace GarnoDex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Tray icon taken from the application resources; other windows such as LoginWindow switch
        /// its Visibility.
        /// </summary>
        public TaskbarIcon tb;
        /// <summary>
        /// Assigned first thing in OnStartup so other classes can reach the shared HttpClient,
        /// Config and tray icon; it is null before startup.
        /// </summary>
        public static App Ins { get; private set; }
        /// <summary>
        /// Version(1, 3) turns into the string "1.3", which is sent as the version value in update
        /// checks and login and shown on the login window's update button.
        /// </summary>
        public Version Version = new Version(1, 3);
        public HttpClient HttpClient { get; set; }
        public SavedConfig Config;

        protected override void OnStartup(StartupEventArgs e)
        {
            App.Ins = this;


            this.HttpClient = new HttpClient();
            this.HttpClient.Timeout = TimeSpan.FromSeconds(60.0);

            base.OnStartup(e);

            // A count above one means another process with the same name is running, so this
            // instance shows a notice and stops before it sets up the tray icon or loads the
            // config.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                MessageBox.Show("程序已经在运行了");
                this.Shutdown();
                return;
            }

            this.tb = (TaskbarIcon)this.FindResource("Taskbar");
            // ForceCreate(false) creates the icon right away, and it stays collapsed until a
            // window makes it visible.
            this.tb.ForceCreate(false);
            this.tb.Visibility = Visibility.Collapsed;

            this.Config = SavedConfig.LoadFromFile();
        }

        private void Taskbar_OnTrayLeftMouseUp(object sender, RoutedEventArgs e)
        {
            if (GarnoDex.MainWindow.Ins != null)
                GarnoDex.MainWindow.Ins.ReShow();
        }

        private void OnShowWindowClick(object sender, RoutedEventArgs e)
        {
            if (GarnoDex.MainWindow.Ins != null)
                GarnoDex.MainWindow.Ins.ReShow();
        }

        private async void OnQuitClick(object sender, RoutedEventArgs e)
        {
            // Awaiting Disconnect lets the hang-up and the phone-book file cleanup finish before
            // the process exits.
            if (GarnoDex.MainWindow.Ins != null)
                await GarnoDex.MainWindow.Ins.Disconnect();
            this.Shutdown();
        }

        public async void CheckUpdate()
        {
            try
            {
                // The reply is a JSON object: an "E" member carries an error message, and
                // otherwise "P" holds the update flag, desc and url.
                JObject respJson = JObject.Parse(await this.HttpClient.GetStringAsync("http://service.vpnprovider.example/service/vpnclient/update?version=" + this.Version.ToString()));
                if (respJson.ContainsKey("E"))
                {
                    AduMessageBox.Show(respJson.Value<string>("E"));
                    return;
                }
                JObject resultJson = respJson.Value<JObject>("P");
                if (resultJson.Value<bool>("update"))
                {
                    if (AduMessageBox.ShowOKCancel(resultJson.Value<string>("desc"), "发现新版本", "更新", "取消") == MessageBoxResult.OK)
                    {
                        Uri updateUri;
                        // The update link is opened only when it parses as an absolute http or
                        // https URI; any other value is ignored without a message.
                        if (Uri.TryCreate(resultJson.Value<string>("url"), UriKind.Absolute, out updateUri)
                            && (updateUri.Scheme == Uri.UriSchemeHttp || updateUri.Scheme == Uri.UriSchemeHttps))
                            Process.Start(updateUri.AbsoluteUri);
                    }
                    return;
                }
                // When no update is available, the server's desc text is shown as the message.
                AduMessageBox.Show(resultJson.Value<string>("desc"));
            }
            catch (Exception ex)
            {
                //async void里的异常会让程序崩溃：服务器连不上、超时或回复不是JSON时只提示
                AduMessageBox.Show("检查更新失败: " + ex.Message);
                Trace.WriteLine(ex);
            }
        }

        public bool IsAutoStart()
        {
            try
            {
                Assembly appAssembly = Assembly.GetExecutingAssembly();
                // Autostart counts as on only when the stored value is a string equal to the
                // current assembly location, so an entry pointing at another copy of the program
                // reads as off.
                using (RegistryKey keyRun = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
                    if (keyRun.GetValue(appAssembly.GetName().Name) is string fileName && fileName == appAssembly.Location)
                        return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            return false;
        }

        public void AutoStart(bool isAuto)
        {
            try
            {
                Assembly appAssembly = Assembly.GetExecutingAssembly();
                RegistryKey localKey = Registry.CurrentUser;
                RegistryKey keyRun = localKey.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                // Enabling stores the assembly path under the assembly name; disabling deletes
                // that value, and the false argument means a missing value raises no error.
                if (isAuto)
                    keyRun.SetValue(appAssembly.GetName().Name, appAssembly.Location);
                else
                    keyRun.DeleteValue(appAssembly.GetName().Name, false);
                keyRun.Close();
                localKey.Close();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                AduMessageBox.Show("需要管理员权限修改", "提示");
            }
        }
    }
}
