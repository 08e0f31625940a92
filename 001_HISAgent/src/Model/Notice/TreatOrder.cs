/*
 * Holds one treatment order under audit: patient and doctor details, ChuFang and Suggest
 * sequences, and the string codes AuditStatus and AuditOperation, from which most display values
 * are derived. Computed getters turn those codes into visibility strings, heights, color strings,
 * icon paths and a Chinese status label. The setters of AuditStatus, AuditOperation,
 * AduitDoctorName and LiYouDialog raise a notification for each derived property that reads them,
 * so bound listeners re-read them. Any new derived getter must be added to the matching setter's
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HisAgent.Model.Notice
{
    public class TreatOrder : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// These auto-properties raise no notification, so a change to them after listeners attach
        /// is not announced.
        /// </summary>
        public int HospitalId { get; set; }
        public string DetectionNo { get; set; }

        
        public string PatientName { get; set; }
        public string PatientSex { get; set; }
        public int Age { get; set; }
        public string Suggest { get; set; }
        private string _auditDoctorName { get; set; }
        /// <summary>
        /// The setter also raises "ShowDoctorChat", because that getter is computed from this name.
        /// </summary>
        public string AduitDoctorName { get{
                return _auditDoctorName;
            } set {
                _auditDoctorName = value;
                OnPropertyChanged("AduitDoctorName");
                OnPropertyChanged("ShowDoctorChat");
            } }
        public string AduitDoctorCode { get; set; }
        public string DoctorCode { get; set; }
        public int DeadTime { get; set; }
        public string PreAuditOrderNo { get; set; }
        public string AuditOrderNo { get; set; }
        public bool IsNew { get; set; }
        private string _qianming { get; set; }
        /// <summary>
        /// _jiaji starts false, and _auditStatus, _caseNo and _auditOperation start null. A null
        /// _auditStatus puts every step getter in its grey state and enables JiaJi.
        /// </summary>
        private bool _jiaji = false;
        private string _auditStatus = null;
        private string _caseNo = null;
        private string _auditOperation = null;
        public IEnumerable<ChuFang> ChuFangs { get; set; }
        public IEnumerable<Suggest> Suggests { get; set; }
        private DrugRisk _liyouDialog { get; set; }
        /// <summary>
        /// Returns 0 only when AuditOperation is exactly "ABANDON" (case-sensitive), and 220
        /// otherwise, null included; ShowAuditArea uses the same test.
        /// </summary>
        public double AuditAreaHeight
        {
            get
            {
                if (this._auditOperation == "ABANDON")
                {
                    return 0;
                }
                else
                {
                    return 220;
                }
            }
        }
        public string ShowAuditArea
        {
            get
            {
                if (this._auditOperation == "ABANDON")
                {
                    return "Hidden";
                }
                else
                {
                    return "Visible";
                }
            }
        }
        /// <summary>
        /// AuditOperation's setter re-announces ShowAuditArea and AuditAreaHeight, both computed
        /// from it. For example, setting "ABANDON" turns them into "Hidden" and 0.
        /// </summary>
        public string AuditOperation {
            get {
                return this._auditOperation;
            }
            set {
                this._auditOperation = value;
                OnPropertyChanged("AuditOperation");
                OnPropertyChanged("ShowAuditArea");
                OnPropertyChanged("AuditAreaHeight");
            } }
        public string QianMing { get{
                return _qianming;
            } set {
                _qianming = value;
                OnPropertyChanged("QianMing");
            } }

        /// <summary>
        /// Visible only with more than one ChuFang; a null, empty or single-entry sequence gives
        /// "Hidden". Count() may walk the whole sequence on each read.
        /// </summary>
        public string ShowChuFangTabs
        {
            get
            {
                if (ChuFangs!=null && ChuFangs.Count() > 1)
                {
                    return "Visible";
                }
                return "Hidden";
            }
        }
        /// <summary>
        /// Reads AduitDoctorName: null or empty gives "Hidden", and any non-empty name, even
        /// whitespace, gives "Visible".
        /// </summary>
        public string ShowDoctorChat
        {
            get
            {
                if (AduitDoctorName!=null && AduitDoctorName.Length > 0)
                {
                    return "Visible";
                }
                return "Hidden";
            }
        }
        /// <summary>
        /// Any of the eighteen listed codes gives the grey "#EFEFEF"; null or any other code falls
        /// through to "#0170FE". For example, "PASS" gives grey and null gives blue. The list holds
        /// every code that ConvertAuditStatusName names, and SubmitTextColor repeats it, so a new
        /// code must be added in all three places.
        /// </summary>
        public string SubmitBGColor
        {
            get
            {
                if (this.AuditStatus != null)
                {
                    string status = this.AuditStatus;
                    switch (status)
                    {
                        case "NO_PROBLEM_PASS":
                        case "WAIT_ALLOCATION":
                        case "WAIT_PROCESSING":
                        case "HALTING_PROCESSING":
                        case "RECHECK":
                        case "AUDIT_REPLACE":
                        case "AUDIT_TRANSFER":
                        case "REFUSE":
                        case "PASS":
                        case "REPULSE":
                        case "NO_DOCTOR_PASS":
                        case "TIMEOUT_PASS":
                        case "AUDIT_CLOSE_PASS":
                        case "PROBLEM_PASS":
                        case "DISABLED_PASS":
                        case "SIGNATURE_AND_PASS":
                        case "SIGNATURE_WAIT_PASS":
                        case "AUTO_PASS":
                            return "#EFEFEF";
                        default:
                            break;
                    }
                }
                return "#0170FE";
            }
        }
        /// <summary>
        /// Paired with SubmitBGColor: "#999" for the same eighteen codes, and "#FFF" for null or
        /// any other value.
        /// </summary>
        public string SubmitTextColor
        {
            get
            {
                if (this.AuditStatus != null)
                {
                    string status = this.AuditStatus;
                    switch (status)
                    {
                        case "NO_PROBLEM_PASS":
                        case "WAIT_ALLOCATION":
                        case "WAIT_PROCESSING":
                        case "HALTING_PROCESSING":
                        case "RECHECK":
                        case "AUDIT_REPLACE":
                        case "AUDIT_TRANSFER":
                        case "REFUSE":
                        case "PASS":
                        case "REPULSE":
                        case "NO_DOCTOR_PASS":
                        case "TIMEOUT_PASS":
                        case "AUDIT_CLOSE_PASS":
                        case "PROBLEM_PASS":
                        case "DISABLED_PASS":
                        case "SIGNATURE_AND_PASS":
                        case "SIGNATURE_WAIT_PASS":
                        case "AUTO_PASS":
                            return "#999";
                        default:
                            break;
                    }
                }
                return "#FFF";
            }
        }
        /// <summary>
        /// Static, so it can be called without an instance. Null in gives null out, each known code
        /// gives a fixed label, and any other code, including a different case such as "pass",
        /// gives the fallback label. Several codes share one label: AUDIT_REPLACE and
        /// AUDIT_TRANSFER share WAIT_PROCESSING's, and NO_PROBLEM_PASS, AUTO_PASS and
        /// AUDIT_CLOSE_PASS share another.
        /// </summary>
        public static string ConvertAuditStatusName(string status)
        {
            if (status == null)
                return null;
            switch (status)
            {
                case "WAIT_ALLOCATION":
                    return "待分配";
                case "WAIT_PROCESSING":
                    return "待处理";
                case "HALTING_PROCESSING":
                    return "暂停处理";
                case "REPULSE":
                    return "打回";
                case "SIGNATURE_AND_PASS":
                    return "双签且通过";
                case "SIGNATURE_WAIT_PASS":
                    return "双签待复核";
                case "RECHECK":
                    return "待复核";
                case "PASS":
                    return "通过";
                case "REFUSE":
                    return "拒绝";
                case "NO_DOCTOR_PASS":
                    return "无药师自动通过";
                case "TIMEOUT_PASS":
                    return "超时通过";
                case "AUDIT_CLOSE_PASS":
                    return "自动通过";
                case "AUDIT_REPLACE":
                    return "待处理";
                case "AUDIT_TRANSFER":
                    return "待处理";
                case "NO_PROBLEM_PASS":
                    return "自动通过";
                case "PROBLEM_PASS":
                    return "命中风险，审核关闭自动通过";
                case "DISABLED_PASS":
                    return "作废";
                case "AUTO_PASS":
                    return "自动通过";
            }
            return "状态未定义";
        }
        /// <summary>
        /// Has no setter; AuditStatus's setter raises "AuditStatusName", so the label refreshes
        /// whenever the code changes.
        /// </summary>
        public string AuditStatusName {
            get {
                return TreatOrder.ConvertAuditStatusName(AuditStatus);
            }
        }
        /// <summary>
        /// Setting a DrugRisk here makes ShowLiYouDialog "Visible", and setting null hides it
        /// again; both names are raised on each assignment.
        /// </summary>
        public DrugRisk LiYouDialog
        {
            get
            {
                return this._liyouDialog;
            }
            set
            {
                this._liyouDialog = value;
                OnPropertyChanged("LiYouDialog");
                OnPropertyChanged("ShowLiYouDialog");
                
            }
        }
        public string ShowLiYouDialog
        {
            get
            {
                if (this._liyouDialog != null)
                {
                    return "Visible";
                }
                return "Hidden";
            }
        }
        
        /// <summary>
        /// JiaJi can still be set while JiaJiEnable is false; the enable flag is only a derived
        /// value for listeners and is not checked here.
        /// </summary>
        public bool JiaJi {
            get {
                return this._jiaji;
            }
            set {
                _jiaji = value;
                OnPropertyChanged("JiaJi");
            }
        }
        /// <summary>
        /// True only while _auditStatus is null; any status, even an unknown code, makes it false.
        /// </summary>
        public bool JiaJiEnable
        {
            get{ return _auditStatus == null; }
        }
        public string CaseNo
        {
            get { return _caseNo; }
            set
            {
                _caseNo = value;
                OnPropertyChanged("CaseNo");
            }
        }
        /// <summary>
        /// Each getter that reads AuditStatus is raised below; a new one must be added to this
        /// list, or listeners keep showing its old value.
        /// </summary>
        public string AuditStatus
        {
            get
            {
                return this._auditStatus;
            }
            set
            {
                this._auditStatus = value;
                OnPropertyChanged("AuditStatus");
                OnPropertyChanged("ShowInputBox");
                OnPropertyChanged("JiaJiEnable");
                OnPropertyChanged("Step1Icon");
                OnPropertyChanged("Step1Color");
                OnPropertyChanged("Step2Icon");
                OnPropertyChanged("Step2Color");
                OnPropertyChanged("Step3Icon");
                OnPropertyChanged("Step3Color");
                OnPropertyChanged("ShowDoubleCheck");
                OnPropertyChanged("SubmitBGColor");
                OnPropertyChanged("SubmitTextColor");
                OnPropertyChanged("AuditStatusName");
            }
        }
        /// <summary>
        /// Gives the succeed icon for any non-null status, e.g. "WAIT_ALLOCATION"; only null gives
        /// grey. The paths are relative strings returned as-is.
        /// </summary>
        public string Step1Icon
        {
            get
            {
                if (this.AuditStatus == null)
                {
                    return "../Resources/icon/36check-grey.png";
                }
                else
                {
                    return "../Resources/icon/35check-succeed.png";
                }
            }
        }
        /// <summary>
        /// Grey for null and for WAIT_ALLOCATION, NO_DOCTOR_PASS and AUDIT_CLOSE_PASS; every other
        /// code, unknown ones included, gives succeed. Step2Color tests the same three codes, so
        /// the two must stay aligned.
        /// </summary>
        public string Step2Icon
        {
            get
            {
                if (this.AuditStatus == null)
                {
                    return "../Resources/icon/36check-grey.png";
                }
                string status = this.AuditStatus;
                switch (status)
                {
                    case "WAIT_ALLOCATION":
                    case "NO_DOCTOR_PASS":
                    case "AUDIT_CLOSE_PASS":
                        return "../Resources/icon/36check-grey.png";
                }
                return "../Resources/icon/35check-succeed.png";
            }
        }
        /// <summary>
        /// Defaults the other way from Step2Icon: succeed only for the six listed codes, and grey
        /// for null and everything else. For example, "RECHECK" gives Step 2 succeed but Step 3
        /// grey, while "NO_DOCTOR_PASS" gives Step 2 grey but Step 3 succeed.
        /// </summary>
        public string Step3Icon
        {
            get
            {
                if (this.AuditStatus == null)
                {
                    return "../Resources/icon/36check-grey.png";
                }
                string status = this.AuditStatus;
                switch (status)
                {
                    case "REPULSE":
                    case "PASS":
                    case "REFUSE":
                    case "NO_DOCTOR_PASS":
                    case "TIMEOUT_PASS":
                    case "AUDIT_CLOSE_PASS":
                        return "../Resources/icon/35check-succeed.png";
                }
                return "../Resources/icon/36check-grey.png";
            }
        }
        /// <summary>
        /// Each step color follows its icon: "#0170FE" where the matching step icon is the succeed
        /// icon, and "#999" where it is grey.
        /// </summary>
        public string Step1Color
        {
            get
            {
                return this.AuditStatus == null ? "#999" : "#0170FE";
            }
        }
        public string Step2Color
        {
            get
            {
                if (this.AuditStatus == null)
                {
                    return "#999";
                }
                string status = this.AuditStatus;
                switch (status)
                {
                    case "WAIT_ALLOCATION":
                    case "AUDIT_CLOSE_PASS":
                    case "NO_DOCTOR_PASS":
                        return "#999";
                }
                return "#0170FE";
            }
        }
        public string Step3Color
        {
            get
            {
                if (this.AuditStatus == null)
                {
                    return "#999";
                }
                string status = this.AuditStatus;
                switch (status)
                {
                    case "REPULSE":
                    case "PASS":
                    case "REFUSE":
                    case "NO_DOCTOR_PASS":
                    case "TIMEOUT_PASS":
                    case "AUDIT_CLOSE_PASS":
                        return "#0170FE";
                }
                return "#999";
            }
        }

        /// <summary>
        /// Visible for exactly two codes, compared against the string form of
        /// AuditStatusEnum.SIGNATURE_AND_PASS and SIGNATURE_WAIT_PASS; null or any other value
        /// gives "Hidden".
        /// </summary>
        public string ShowDoubleCheck
        {
            get
            {
                if (this.AuditStatus == AuditStatusEnum.SIGNATURE_AND_PASS.ToString())
                    return "Visible";
                if (this.AuditStatus == AuditStatusEnum.SIGNATURE_WAIT_PASS.ToString())
                    return "Visible";
                return "Hidden";
            }
        }

        /// <summary>
        /// Returns a double, not a visibility string: 0 while AuditStatus is null, and 105 for any
        /// status.
        /// </summary>
        public double ShowInputBox
        {
            get
            {
                return this.AuditStatus == null ? 0 : 105;
            }
        }
        /// <summary>
        /// ActiveIndex starts at 0, and nothing here checks it against the number of ChuFangs.
        /// </summary>
        private int _index = 0;
        public int ActiveIndex {
            get {
                return _index;
            }
            set {
                _index = value;
                OnPropertyChanged("ActiveIndex");
            }
        }
        #region INotifyPropertyChanged member
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Skips raising when no handler is attached, since invoking a null event delegate would
        /// throw.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
