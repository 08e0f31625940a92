/*
 * Describes one selectable server line. Name, Delay, Load and Protocol use Set, while Server and
 * Secret are plain properties. NamePinyin and ProtocolDisplay are derived from other properties.
 */
using Newtonsoft.Json;
using NPinyin;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GarnoDex
{
    public class ServerLine : ViewModelBase
    {
        private string _name;
        private int? _delay;
        private int? _load;
        private List<string> _protocol;
        private string _namePinyin;

        public string Name { get => _name; set => Set(ref _name, value); }
        /// <summary>
        /// Calculated on the first read and cached, so a later change to Name does not update it.
        /// </summary>
        public string NamePinyin { get { return _namePinyin ?? (_namePinyin = Pinyin.GetPinyin(Name)); } }
        public int? Delay { get => _delay; set => Set(ref _delay, value); }
        public int? Load { get => _load; set => Set(ref _load, value); }
        public List<string> Protocol { get => _protocol; set => Set(ref _protocol, value); }

        public string ProtocolDisplay
        {
            get
            {
                // Joins the protocols with a bar, for example ["tcp","udp"] becomes "tcp|udp".
                return string.Join("|", Protocol);
            }
        }

        public string Server { get; set; }
        public string Secret { get; set; }
    }
}
