/*
 * Persists user settings as JSON in config.json, inside the GarnoDex folder under local
 * application data that also holds the phone book files. LoadFromFile returns a new default
 * instance on any failure. WriteToFile overwrites the file with all public members, including the
 * nested login model.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace GarnoDex
{
    public class SavedConfig
    {
        public LoginViewModel User;

        /// <summary>
        /// vpn拨号模式
        /// </summary>
        public VpnMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// 是否自动换IP
        /// </summary>
        public bool AutoChangeIp
        {
            get { return _autoChangeIp; }
            set { _autoChangeIp = value; }
        }

        /// <summary>
        /// 换ip间隔（秒）
        /// </summary>
        public int? ChangeInterval
        {
            get { return _changeInterval; }
            set { _changeInterval = value; }
        }

        /// <summary>
        /// 是否自动重连
        /// </summary>
        public bool AutoReconnect
        {
            get { return _autoReconnect; }
            set { _autoReconnect = value; }
        }

        /// <summary>
        /// 自动重连尝试次数
        /// </summary>
        public int? AutoReconnectCount
        {
            get { return _autoReconnectCount; }
            set { _autoReconnectCount = value; }
        }

        #region methods

        /// <summary>
        /// Reading the path also creates the folder, so WriteToFile does not fail because the
        /// directory is missing.
        /// </summary>
        private static string configPath
        {
            get
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarnoDex");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return Path.Combine(dir, "config.json");
            }
        }

        public static SavedConfig LoadFromFile()
        {
            try
            {
                // A missing file, invalid JSON, or a password that cannot be decrypted all throw
                // here and are swallowed; a file that holds just null deserializes to null, which
                // is handled below.
                var config = JsonConvert.DeserializeObject<SavedConfig>(File.ReadAllText(configPath));
                if (config != null)
                {
                    return config;
                }
            }
            catch (Exception)
            {
            }
            return new SavedConfig();
        }

        public void WriteToFile()
        {
            File.WriteAllText(configPath, JsonConvert.SerializeObject(this));
        }

        #endregion

        #region vars

        /// <summary>
        /// Defaults are L2TP mode, an IP change every 60 seconds and up to 10 reconnect attempts;
        /// the nullable ints also accept an explicit null from the file.
        /// </summary>
        private VpnMode _mode = VpnMode.L2TP;
        private bool _autoChangeIp;
        private int? _changeInterval = 60;
        private bool _autoReconnect;
        private int? _autoReconnectCount = 10;

        #endregion
    }
}
