/*
 * Plain data shapes for an audit result, nested four levels deep: an AuditResult holds case and
 * detection numbers, a Patient and a list of PrescriptionsItem; each prescription lists
 * MedicinesItem entries, and each medicine lists IssuesItem findings. The types hold values only
 * and run no logic.
 */
using HisAgent.Model.Check;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace HisAgent.Model
{
    public class AuditResult
    {
        public string auditOperation { get; set; }

        public string caseNo { get; set; }

        public string detectionNo { get; set; }

        public Patient patient { get; set; }

        public List<PrescriptionsItem> prescriptions { get; set; }

        public bool isNew { get; set; }

        public AuditOrder auditOrder { get; set; }
    }


    public class Patient
    {
        public int age { get; set; }

        public string name { get; set; }

        public string sex { get; set; }

        public string treatCode { get; set; }
    }

    public class PrescriptionsItem
    {
        /// <summary>
        /// Each prescription carries its own caseNo and detectionNo, so it can be handled apart
        /// from the enclosing AuditResult.
        /// </summary>
        public string caseNo { get; set; }

        public string detectionNo { get; set; }

        public List<MedicinesItem> medicines { get; set; }

        public string prescriptionId { get; set; }

        /// <summary>
        /// Held as a string rather than a bool.
        /// </summary>
        public string isUrgent { get; set; }
    }

    public class MedicinesItem
    {
        public string code { get; set; }

        public List<IssuesItem> issues { get; set; }

        public int level { get; set; }

        public string name { get; set; }

        public string reason { get; set; }
    }

    public class IssuesItem
    {
        public string classify { get; set; }

        public string type { get; set; }

        public string remark { get; set; }

        public string refer { get; set; }
    }
}
