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

        private string _username = "";
        private string _password = "";
        private bool _remember = true;
    }
}
