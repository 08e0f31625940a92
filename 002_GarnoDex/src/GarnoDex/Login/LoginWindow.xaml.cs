/*
 * Login window. It hides the tray icon, binds to the LoginViewModel kept in App.Ins.Config, and on
 * login posts the credentials to the login service. The reply either carries an E error, lists
 * sub-accounts to choose from in ChooseVpnAccWindow, or holds the user object. For a user object,
 * the config is saved, the server list is fetched, and a MainWindow opens with both before this
 * window closes.
 */
using AduSkin.Controls.Metro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

namespace GarnoDex
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : MetroWindow
    {
        private LoginViewModel _model;

        public LoginWindow()
        {
            // Keeps the tray icon hidden while this window is shown.
            App.Ins.tb.Visibility = Visibility.Collapsed;
            InitializeComponent();
            CheckUpdateButton.Content = string.Format("v{0} 检查更新", App.Ins.Version);
            // On a first run there is no saved user, so an empty model is created and put into the
            // shared config; edits made here are then part of what WriteToFile saves.
            if (App.Ins.Config.User == null)
                App.Ins.Config.User = new LoginViewModel();
            _model = App.Ins.Config.User;
            DataContext = _model;
        }

        public async Task<bool> Login(string username, string password)
        {
            HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("version", App.Ins.Version.ToString())
            });

            var resp = await App.Ins.HttpClient.PostAsync("http://service.vpnprovider.example/service/vpnclient/login", content);
            JObject respJson = JObject.Parse(await resp.Content.ReadAsStringAsync());
            // The E check runs before the status check, so a server error message takes priority
            // over a bare status code; a body that is not JSON throws up to OnLoginClick.
            if (respJson.ContainsKey("E"))
            {
                AduMessageBox.Show(respJson.Value<string>("E"));
                return false;
            }

            if (!resp.IsSuccessStatusCode)
            {
                AduMessageBox.Show("Status Code:" + resp.StatusCode.ToString());
                return false;
            }

            JObject user = respJson.Value<JObject>("P");
            // A vpns member means the user must pick an account: an empty list offers a help page,
            // otherwise the chooser opens as a modal dialog, and either way this call returns
            // false.
            if (user.ContainsKey("vpns"))
            {
                var vpns = user.Value<JArray>("vpns");
                if (vpns.Count == 0)
                {
                    if (AduMessageBox.ShowOKCancel("请先在星云官网个人中心-账户管理中添加账户。", "无可用账号", "帮助", "取消") == MessageBoxResult.OK)
                    {
                        Process.Start("https://www.vpnprovider.example/help11");
                    }
                    return false;
                }
                List<GarnoDex.Login.VpnAccount> accounts = JsonConvert.DeserializeObject<List<GarnoDex.Login.VpnAccount>>(vpns.ToString());
                new GarnoDex.Login.ChooseVpnAccWindow(this, new GarnoDex.Login.ChooseAccountModel() { Vpns = accounts }).ShowDialog();
                return false;
            }

            // The credentials are added to the user object that MainWindow receives.
            user.Add("username", username);
            user.Add("password", password);
            if (!_model.Remember)
            {
                // Without Remember, the model's password is cleared before saving so the config
                // does not keep it; the password parameter still holds the value that was sent.
                _model.Password = "";
            }
            App.Ins.Config.WriteToFile();

            JObject serviceResp = JObject.Parse(await App.Ins.HttpClient.GetStringAsync(
                "http://service.vpnprovider.example/service/vpnclient/getservers"));
            // A server error here becomes an exception, which OnLoginClick shows.
            if (serviceResp.ContainsKey("E"))
                throw new Exception(serviceResp.Value<string>("E"));
            new MainWindow(user, serviceResp.Value<JObject>("P")).Show();
            Close();
            return true;
        }

        private async void OnLoginClick(object sender, RoutedEventArgs e)
        {
            // Input made only of whitespace counts as empty.
            if (_model.Username.Trim().Length == 0)
            {
                AduMessageBox.Show("请输入账号");
                return;
            }
            if (_model.Password.Trim().Length == 0)
            {
                AduMessageBox.Show("请输入密码");
                return;
            }
            // The button stays disabled for the whole request and is re-enabled in finally, so a
            // second click cannot start another login meanwhile.
            LoginButton.IsEnabled = false;
            try
            {
                await Login(_model.Username, _model.Password);
            }
            catch (Exception ex)
            {
                AduMessageBox.Show(ex.Message);
                Trace.WriteLine(ex);
            }
            finally
            {
                LoginButton.IsEnabled = true;
            }
        }

        private void OnForgetClick(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.vpnprovider.example/index");
        }

        private void OnCheckUpdateClick(object sender, RoutedEventArgs e)
        {
            App.Ins.CheckUpdate();
        }
    }
}
