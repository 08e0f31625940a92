/*
 * Data shapes for audit traffic. AuditMessage carries a status and message text for an audit
 * order. AuditOrder describes an order with its doctors, department, patient and prescriptions.
 * Diagnose describes one diagnosis on a case. All three are plain property bags with no behavior.
 */
using System.Collections.Generic;

namespace HisAgent.Model.Check
{
    public class AuditMessage
    {
        /// <summary>
        /// auditOrderNo, detectionNo and preAuditOrderNo are the same three identifiers that
        /// AuditOrder and Chat also carry.
        /// </summary>
        public string auditOrderNo { get; set; }
        public AuditStatusEnum auditStatus { get; set; }
        public string detectionNo { get; set; }
        public int hospitalId { get; set; }
        public string message { get; set; }
        public string preAuditOrderNo { get; set; }
    }

    public class AuditOrder
    {
        public string auditDoctorCode { get; set; }
        public string auditDoctorName { get; set; }
        public int auditDoctorQueueSize { get; set; }
        public string auditOrderNo { get; set; }
        public AuditStatusEnum auditStatus { get; set; }

        public string auditStatusClassify { get; set; }
        public string caseNo { get; set; }
        public string createdBy { get; set; }
        public string currentValues { get; set; }
        public string deptCode { get; set; }
        public string deptName { get; set; }
        public string detectionNo { get; set; }
        public string doctorCode { get; set; }
        public string doctorName { get; set; }
        /// <summary>
        /// Nullable, unlike hospitalId on AuditMessage and Diagnose, so an absent value stays null
        /// rather than 0.
        /// </summary>
        public int? hospitalId { get; set; }
        public int? id { get; set; }
        public string isFavorite { get; set; }
        public string isHalting { get; set; }
        public string isUrgent { get; set; }
        /// <summary>
        /// Paging fields sit next to the record fields; limit is nullable while offset, page and
        /// pageSize default to 0.
        /// </summary>
        public int? limit { get; set; }
        public string modifiedBy { get; set; }
        public int offset { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public int patientId { get; set; }

        public string patientName { get; set; }
        public string preAuditOrderNo { get; set; }
        /// <summary>
        /// preAuditTime and timeout are 64-bit and nullable; their unit is not stated here.
        /// </summary>
        public long? preAuditTime { get; set; }
        /// <summary>
        /// Prescriptions appear both as a list and as a single string, and nothing here keeps the
        /// two in step.
        /// </summary>
        public List<string> prescriptionNoList { get; set; }
        public string prescriptionNos { get; set; }

        public string status { get; set; }
        public long? timeout { get; set; }

        public string suggest { get; set; }


    }

    public class Diagnose
    {
        public string caseNo { get; set; }
        /// <summary>
        /// createTime and updateTime are 32-bit ints, whereas AuditOrder's times are long.
        /// </summary>
        public int createTime { get; set; }
        public string createdBy { get; set; }
        public string diagnoseCode { get; set; }
        public string diagnoseName { get; set; }
        public string diagnoseType { get; set; }
        public int hospitalId { get; set; }
        public int id { get; set; }
        public int limit { get; set; }
        public string modifiedBy { get; set; }
        public int offset { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public int patientId { get; set; }
        public string status { get; set; }
        public int updateTime { get; set; }
    }
}
