/*
 * Holds one deserialized server group: its name, a fixed flag matched against the user's, and its
 * server lines.
 */
using System.Collections.Generic;

namespace GarnoDex
{
    public class ServerGroup
    {
        public string Name { get; set; }

        public bool Fixed { get; set; }

        public List<ServerLine> List { get; set; }

        public bool gotDelay { get; set; }
    }
}
