/*
 * Plain data record of five strings, all null by default, with no logic.
 */
using System;

namespace HisAgent.Model.Notice
{
    public class RiskReason
    {
        public string Action { get; set; }
        public string Type { get; set; }
        public string Reason { get; set; }
        public string Description { get; set; }
        public string Refer { get; set; }
    }
}
