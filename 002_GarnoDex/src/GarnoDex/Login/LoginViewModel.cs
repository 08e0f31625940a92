/*
 * Holds the bindable login fields, stored as SavedConfig.User, and controls how the password
 * reaches the JSON config. The plain Password is never serialized; ProtectedPassword carries it
 * encrypted with Windows DPAPI for the current user.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GarnoDex
{
    /// <summary>
    /// Represents the login view model.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        public string Username
        {
            get { return _username; }
            set { Set(ref _username, value); }
        }

        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        /// <summary>
        /// 记住密码
        /// </summary>
        public bool Remember
        {
            get { return _remember; }
            set { Set(ref _remember, value); }
        }

        /// <summary>
        /// 写入配置文件的密码：按当前Windows用户加密，配置文件里不留明文
        /// </summary>
        public string ProtectedPassword
        {
            // Reading encodes the UTF-8 bytes with DPAPI and then Base64. Under another Windows
            // account the setter's Unprotect throws, and SavedConfig.LoadFromFile then falls back
            // to a default config.
            get { return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(_password), null, DataProtectionScope.CurrentUser)); }
            set { _password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser)); }
        }

        /// <summary>
        /// 明文密码不写入配置文件（旧配置文件里的明文密码仍可读入）
        /// </summary>
        public bool ShouldSerializePassword()
        {
            return false;
        }

        private string _username = "";
        private string _password = "";
        /// <summary>
        /// Remember starts as true when a new config is created.
        /// </summary>
        private bool _remember = true;
    }
}
