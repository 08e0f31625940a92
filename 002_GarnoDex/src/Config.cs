/*
 * Holds the user's connection settings as bindable properties. Each persisted setter first updates
 * its own field, then copies the value onto App.Ins.Config and calls WriteToFile, so every single
 * change is saved straight away. AutoChangeIpEnable is the one property kept only in memory.
 */
namespace GarnoDex
{
    public class Config : ViewModelBase
    {
        VpnMode _mode;

        public VpnMode Mode
        {
            get => _mode;
            set
            {
                Set(ref _mode, value);
                App.Ins.Config.Mode = value;
                App.Ins.Config.WriteToFile();
            }
        }

        bool _autoChangeIp;

        public bool AutoChangeIp
        {
            get => _autoChangeIp;
            set
            {
                Set(ref _autoChangeIp, value);
                App.Ins.Config.AutoChangeIp = value;
                App.Ins.Config.WriteToFile();
            }
        }

        /// <summary>
        /// Starts at 60. The setter assigns the field directly instead of going through Set, then
        /// mirrors and saves the value like the others.
        /// </summary>
        int? _changeInterval = 60;
        public int? ChangeInterval
        {
            get => _changeInterval;
            set
            {
                _changeInterval = value;
                App.Ins.Config.ChangeInterval = value;
                App.Ins.Config.WriteToFile();
            }
        }



        bool _autoReconnect;

        public bool AutoReconnect
        {
            get => _autoReconnect;
            set
            {
                Set(ref _autoReconnect, value);
                App.Ins.Config.AutoReconnect = value;
                App.Ins.Config.WriteToFile();
            }
        }

        int? _autoReconnectCount = 10;

        public int? AutoReconnectCount
        {
            get => _autoReconnectCount;
            set
            {
                // Null, zero or negative input is dropped before anything is stored or saved. For
                // example, setting 0 leaves the previous value, such as the initial 10.
                if (value == null || value <= 0)
                {
                    return;
                }

                Set(ref _autoReconnectCount, value);
                App.Ins.Config.AutoReconnectCount = value;
                App.Ins.Config.WriteToFile();
            }
        }



        /// <summary>
        /// Not mirrored to App.Ins.Config or written to file, so it resets to true with each new
        /// Config instance.
        /// </summary>
        bool _autoChangeIpEnable = true;

        public bool AutoChangeIpEnable
        {
            get => _autoChangeIpEnable;
            set
            {
                Set(ref _autoChangeIpEnable, value);
            }
        }
    }
}
