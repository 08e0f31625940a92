/*
 * Profile of a logged-in user: authorities, employee and hospital identifiers, display name, title
 * and avatar, plus a project name and a flag for whether to show it, the same items
 * LoginUserProfile keeps.
 */
using System.Collections.Generic;

namespace HisAgent.Model
{
    public class LoginUserData
    {
        public List<string> authorities { get; set; }

        public string avatar { get; set; }

        public string department { get; set; }

        public string employeeCode { get; set; }

        public int employeeId { get; set; }

        public int hospitalId { get; set; }

        public int id { get; set; }

        public string name { get; set; }

        public string title { get; set; }

        public string username { get; set; }

        public string projectName { get; set; }

        public bool showProjectName { get; set; }
    }
}
