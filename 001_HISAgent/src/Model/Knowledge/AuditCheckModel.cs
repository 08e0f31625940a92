/*
 * Plain data record holding two medicine ids and two names, an int level, an int source id and
 * several text fields; it has no logic and raises no change notification, so editing any property
 * is not announced to listeners.
 */
namespace HisAgent.Model.Knowledge
{
    public class AuditCheckModel
    {
        public int id { get; set; }
        public string dosageType { get; set; }
        public string effect { get; set; }
        public string importantType { get; set; }
        public int level { get; set; }
        public string mechanism { get; set; }
        /// <summary>
        /// Nothing here checks that medicineIdA matches medicineNameA or that medicineIdB matches
        /// medicineNameB.
        /// </summary>
        public int medicineIdA { get; set; }
        public int medicineIdB { get; set; }
        public string medicineNameA { get; set; }
        public string medicineNameB { get; set; }
        public string recommendation { get; set; }
        public string reference { get; set; }
        public string relateDrug { get; set; }
        public string remark { get; set; }
        public int sourceId { get; set; }
        public string sugFlag { get; set; }
    }
}
