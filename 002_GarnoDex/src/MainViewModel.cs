/*
 * Backs the main window's bindings. LoadServersFromJson fills the groups and their names and picks
 * a starting group. Setting SelectServerType then replaces Servers with that group's lines. The
 * VpnStatus setter also enables the connect button for the settled states and disables it while
 * connecting or disconnecting.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace GarnoDex
{
    public class MainViewModel : ViewModelBase
    {
        VpnStatus _vpnStatus;
        Config _config = new Config();

        List<string> _serverTypes = new List<string>();
        string _searchText;
        int _selectServerType;
        List<ServerLine> _servers = new List<ServerLine>();

        public List<ServerGroup> ServerGroups => _serverGroups;
        List<ServerGroup> _serverGroups = new List<ServerGroup>();

        public void LoadServersFromJson(JObject p, JObject user)
        {
            // Assigned to the field directly rather than through the ServerDesc setter.
            _serverDesc = p.Value<string>("desc");
            this._serverGroups = JsonConvert.DeserializeObject<List<ServerGroup>>(p.Value<JArray>("servers").ToString());
            // ServerTypes holds the group names in the same order as _serverGroups, so an index
            // into one matches the other.
            this.ServerTypes = _serverGroups.ConvertAll(g => g.Name);
            for (int i = 0; i < ServerGroups.Count; i++)
            {
                var s = ServerGroups[i];
                // The first group whose Fixed flag equals the user's "fixed" value is selected.
                // For example, with groups [A: false, B: true] and a user with fixed=true, the
                // selection is 1 and Servers becomes B's list. If no group matches, the selection
                // and Servers are left as they were.
                if (user.Value<bool>("fixed") == s.Fixed)
                {
                    SelectServerType = i;
                    break;
                }
            }
        }

        string _serverDesc;
        public string ServerDesc { get => _serverDesc; set => Set(ref _serverDesc, value); }

        public Config Config
        {
            get => _config;
            set => Set(ref _config, value);
        }

        public VpnStatus VpnStatus
        {
            get => _vpnStatus;
            set
            {
                Set(ref _vpnStatus, value);
                // Connected and Disconnect enable the button, while the two transitional states
                // disable it. Any other value leaves it unchanged.
                switch (value)
                {
                    case VpnStatus.Connected:
                        ConnectBtnEnable = true;
                        break;

                    case VpnStatus.Connecting:
                        ConnectBtnEnable = false;
                        break;

                    case VpnStatus.Disconnect:
                        ConnectBtnEnable = true;
                        break;

                    case VpnStatus.Disconnecting:
                        ConnectBtnEnable = false;
                        break;
                }
            }
        }

        bool _connectBtnEnable;
        public bool ConnectBtnEnable { get => _connectBtnEnable; set => Set(ref _connectBtnEnable, value); }

        public string SearchText { get => _searchText; set => Set(ref _searchText, value); }


        public List<string> ServerTypes
        {
            get => _serverTypes;
            set => Set(ref _serverTypes, value);
        }

        public int SelectServerType
        {
            get => _selectServerType;
            set
            {
                Set(ref _selectServerType, value);
                // The value must be a valid index into ServerTypes. The group lookup by name takes
                // the first match, so duplicate names always resolve to the earlier group.
                var typeName = ServerTypes[value];
                Servers = _serverGroups.Find(g => g.Name == typeName).List;
            }
        }

        public List<ServerLine> Servers { get => _servers; set => Set(ref _servers, value); }


    }
}
