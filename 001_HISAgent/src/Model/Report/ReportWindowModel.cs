/*
 * Holds the fields of one report form as strings. Each has a private backing value and a setter
 * that raises PropertyChanged under the property's exact name. patientId, isNew and the two
 * ReportMedModel lists are plain auto-properties that raise nothing. No property is derived from
 * another, so each setter raises only its own name and no other property needs re-announcing.
 */
using System.Collections.Generic;

namespace HisAgent.Model.Report
{
    public class ReportWindowModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// patientId and isNew have no backing value and raise no notification, so a change to them
        /// after listeners attach is not announced.
        /// </summary>
        public string patientId { get; set; }
        public bool isNew { get; set; }
        private string _reportType { get; set; }
        /// <summary>
        /// Listeners match by exact name, so the lowercase strings passed to OnPropertyChanged must
        /// be renamed together with their properties.
        /// </summary>
        public string reportType { 
            get {
                return _reportType;
            }
        set{
                _reportType = value;
                OnPropertyChanged("reportType");
            }
        }
        /// <summary>
        /// reportType and reportOrgType are free strings; no allowed set of values is checked here.
        /// </summary>
        private string _reportOrgType { get; set; }
        public string reportOrgType { get {
                return _reportOrgType;
            }
            set{
                _reportOrgType = value;
                OnPropertyChanged("reportOrgType");
            } }
        private string _treatCode { get; set; }
        public string treatCode { get {
                return _treatCode;
            }
            set{
                _treatCode = value;
                OnPropertyChanged("treatCode");
            } }
        private string _patientName { get; set; }
        public string patientName { get {
                return _patientName;
            }
            set{
                _patientName = value;
                OnPropertyChanged("patientName");
            } }
        private string _patientSex { get; set; }
        public string patientSex { get {
                return _patientSex;
            }
            set{
                _patientSex = value;
                OnPropertyChanged("patientSex");
            } }
        private string _deptName { get; set; }
        public string deptName { get {
                return _deptName;
            }
            set{
                _deptName = value;
                OnPropertyChanged("deptName");
            } }
        /// <summary>
        /// patientNation, deptName and hospitalName are plain text, set and announced like the
        /// rest; no lookup or code mapping happens here.
        /// </summary>
        private string _patientNation { get; set; }
        public string patientNation { get {
                return _patientNation;
            }
            set{
                _patientNation = value;
                OnPropertyChanged("patientNation");
            } }
        /// <summary>
        /// birth is held as text with no date parsing or format check, so any string, empty or null
        /// included, is kept as given.
        /// </summary>
        private string _birth { get; set; }
        public string birth { get {
                return _birth;
            }
            set{
                _birth = value;
                OnPropertyChanged("birth");
            } }
        /// <summary>
        /// age and ageUnit are separate strings: a value such as "3" has meaning only together with
        /// ageUnit, and nothing here keeps the two consistent. Unlike TreatOrder.Age, which is an
        /// int, age here is a string.
        /// </summary>
        private string _age { get; set; }
        public string age { get {
                return _age;
            }
            set{
                _age = value;
                OnPropertyChanged("age");
            } }
        private string _ageUnit { get; set; }
        public string ageUnit { get {
                return _ageUnit;
            }
            set{
                _ageUnit = value;
                OnPropertyChanged("ageUnit");
            } }
        /// <summary>
        /// weight is stored as text, so no numeric range is enforced; null, empty or non-numeric
        /// input is kept.
        /// </summary>
        private string _weight { get; set; }
        public string weight { get {
                return _weight;
            }
            set{
                _weight = value;
                OnPropertyChanged("weight");
            } }

        /// <summary>
        /// contact and contactPhone are separate fields, and nothing copies one into the other.
        /// </summary>
        private string _contact { get; set; }
        public string contact { get {
                return _contact;
            }
            set{
                _contact = value;
                OnPropertyChanged("contact");
            } }
        /// <summary>
        /// icd10 is free text; no code format is validated here.
        /// </summary>
        private string _icd10 { get; set; }
        public string icd10 { get {
                return _icd10;
            }
            set{
                _icd10 = value;
                OnPropertyChanged("icd10");
            } }
        /// <summary>
        /// Both medicine lists are plain IEnumerable auto-properties that start null. Replacing
        /// either raises no notification, and enumerating one with foreach before it is set throws,
        /// so readers must handle null.
        /// </summary>
        public IEnumerable<ReportMedModel> suspectMedicineList { get; set; }
        public IEnumerable<ReportMedModel> withMedicineList { get; set; }
        private string _hospitalName { get; set; }
        public string hospitalName { get {
                return _hospitalName;
            }
            set{
                _hospitalName = value;
                OnPropertyChanged("hospitalName");
            } }
        /// <summary>
        /// Each history value has a separate Detail string; setting one neither clears nor notifies
        /// the other.
        /// </summary>
        private string _familyHistory { get; set; }
        public string familyHistory { get {
                return _familyHistory;
            }
            set{
                _familyHistory = value;
                OnPropertyChanged("familyHistory");
            } }
        private string _familyHistoryDetail { get; set; }
        public string familyHistoryDetail { get {
                return _familyHistoryDetail;
            }
            set{
                _familyHistoryDetail = value;
                OnPropertyChanged("familyHistoryDetail");
            } }
        private string _personalHistory { get; set; }
        public string personalHistory { get {
                return _personalHistory;
            }
            set{
                _personalHistory = value;
                OnPropertyChanged("personalHistory");
            } }
        private string _personalHistoryDetail { get; set; }
        public string personalHistoryDetail { get {
                return _personalHistoryDetail;
            }
            set{
                _personalHistoryDetail = value;
                OnPropertyChanged("personalHistoryDetail");
            } }
        private string _information { get; set; }
        public string information { get {
                return _information;
            }
            set{
                _information = value;
                OnPropertyChanged("information");
            } }
        private string _reaction { get; set; }
        public string reaction { get {
                return _reaction;
            }
            set{
                _reaction = value;
                OnPropertyChanged("reaction");
            } }
        /// <summary>
        /// reactionTime, like birth and reportDate, is a string, so sorting or comparing these
        /// values is textual, not chronological.
        /// </summary>
        private string _reactionTime { get; set; }
        public string reactionTime { get {
                return _reactionTime;
            }
            set{
                _reactionTime = value;
                OnPropertyChanged("reactionTime");
            } }
        private string _reactionDesc { get; set; }
        public string reactionDesc { get {
                return _reactionDesc;
            }
            set{
                _reactionDesc = value;
                OnPropertyChanged("reactionDesc");
            } }
        private string _reactionResult { get; set; }
        public string reactionResult { get {
                return _reactionResult;
            }
            set{
                _reactionResult = value;
                OnPropertyChanged("reactionResult");
            } }
        /// <summary>
        /// reactionAfterReduce and reactionAgain are independent of reaction; each setter raises
        /// only its own name.
        /// </summary>
        private string _reactionAfterReduce { get; set; }
        public string reactionAfterReduce { get {
                return _reactionAfterReduce;
            }
            set{
                _reactionAfterReduce = value;
                OnPropertyChanged("reactionAfterReduce");
            } }
        private string _reactionAgain { get; set; }
        public string reactionAgain { get {
                return _reactionAgain;
            }
            set{
                _reactionAgain = value;
                OnPropertyChanged("reactionAgain");
            } }
        private string _influence { get; set; }
        public string influence { get {
                return _influence;
            }
            set{
                _influence = value;
                OnPropertyChanged("influence");
            } }
        /// <summary>
        /// The reporter and report-org fields come in relevance and sign pairs; each of the four
        /// raises only its own name, so changing one does not refresh the others.
        /// </summary>
        private string _reporterRelevance { get; set; }
        public string reporterRelevance { get {
                return _reporterRelevance;
            }
            set{
                _reporterRelevance = value;
                OnPropertyChanged("reporterRelevance");
            } }
        private string _reporterSign { get; set; }
        public string reporterSign { get {
                return _reporterSign;
            }
            set{
                _reporterSign = value;
                OnPropertyChanged("reporterSign");
            } }
        private string _reportOrgRelevance { get; set; }
        public string reportOrgRelevance { get {
                return _reportOrgRelevance;
            }
            set{
                _reportOrgRelevance = value;
                OnPropertyChanged("reportOrgRelevance");
            } }
        private string _reportOrgSign { get; set; }
        public string reportOrgSign { get {
                return _reportOrgSign;
            }
            set{
                _reportOrgSign = value;
                OnPropertyChanged("reportOrgSign");
            } }
        /// <summary>
        /// phone, email and contactPhone are stored exactly as given, with no format check.
        /// </summary>
        private string _phone { get; set; }
        public string phone { get {
                return _phone;
            }
            set{
                _phone = value;
                OnPropertyChanged("phone");
            } }
        private string _occupation { get; set; }
        public string occupation { get {
                return _occupation;
            }
            set{
                _occupation = value;
                OnPropertyChanged("occupation");
            } }
        private string _email { get; set; }
        public string email { get {
                return _email;
            }
            set{
                _email = value;
                OnPropertyChanged("email");
            } }
        /// <summary>
        /// sign is separate from reporterSign and reportOrgSign, and the three are not linked here.
        /// </summary>
        private string _sign { get; set; }
        public string sign { get {
                return _sign;
            }
            set{
                _sign = value;
                OnPropertyChanged("sign");
            } }
        /// <summary>
        /// orgName is independent of hospitalName; setting one leaves the other unchanged.
        /// </summary>
        private string _orgName { get; set; }
        public string orgName { get {
                return _orgName;
            }
            set{
                _orgName = value;
                OnPropertyChanged("orgName");
            } }
        private string _attention { get; set; }
        public string attention { get {
                return _attention;
            }
            set{
                _attention = value;
                OnPropertyChanged("attention");
            } }
        private string _contactPhone { get; set; }
        public string contactPhone { get {
                return _contactPhone;
            }
            set{
                _contactPhone = value;
                OnPropertyChanged("contactPhone");
            } }
        /// <summary>
        /// reportDate is text, set and announced like the others; no default date is filled in.
        /// </summary>
        private string _reportDate { get; set; }
        public string reportDate { get {
                return _reportDate;
            }
            set{
                _reportDate = value;
                OnPropertyChanged("reportDate");
            } }
        /// <summary>
        /// remark is the last notifying field; like every setter above, it notifies even when the
        /// new value equals the old one.
        /// </summary>
        private string _remark { get; set; }
        public string remark { get {
                return _remark;
            }
            set{
                _remark = value;
                OnPropertyChanged("remark");
            } }
        /// <summary>
        /// PropertyChanged is null until a listener subscribes; the null check in the protected
        /// OnPropertyChanged keeps every setter from throwing while no one is listening.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
