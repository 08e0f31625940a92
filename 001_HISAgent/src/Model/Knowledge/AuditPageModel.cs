/*
 * Page state for two selected MedicineModel values, one AuditCheckModel and a title, which raises
 * change notifications whenever any of them is set. The visibility strings are derived only from
 * whether each value is null. A medicine's own area and its tip area always get opposite values,
 * and the audit content shows only while MedAudit is non-null. Each setter raises its own name and
 * then every derived property that reads the same backing value, so listeners re-read those too.
 */
namespace HisAgent.Model.Knowledge
{
    public class AuditPageModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// These private properties are the backing stores the Show getters read; assigning them
        /// directly inside the class would skip the notifications that Med1, Med2 and MedAudit
        /// raise.
        /// </summary>
        private MedicineModel _med1 { get; set; }
        private MedicineModel _med2 { get; set; }
        private AuditCheckModel _medAudit { get; set; }
        private string _contentTitle { get; set; }
        public string ShowAuditContent {
            get {
                if (_medAudit == null)
                {
                    return "Hidden";
                }
                return "Visible";
            }
        }
        public string ContentTitle
        {
            get
            {
                return this._contentTitle;
            }
            set
            {
                this._contentTitle = value;
                OnPropertyChanged("ContentTitle");
            }
        }
        public AuditCheckModel MedAudit
        {
            get
            {
                return this._medAudit;
            }
            set
            {
                this._medAudit = value;
                OnPropertyChanged("MedAudit");
                OnPropertyChanged("ShowAuditContent");
            }
        }
        /// <summary>
        /// ShowMed1Tips is the opposite of ShowMed1: with Med1 null this gives "Visible" while
        /// ShowMed1 gives "Hidden", so exactly one of the two is shown.
        /// </summary>
        public string ShowMed1Tips
        {
            get {
                if (_med1 == null)
                    return "Visible";
                return "Hidden";
            }
        }
        public string ShowMed2Tips
        {
            get
            {
                if (_med2 == null)
                    return "Visible";
                return "Hidden";
            }
        }

        public string ShowMed1
        {
            get
            {
                if (_med1 == null)
                    return "Hidden";
                return "Visible";
            }
        }
        public string ShowMed2
        {
            get
            {
                if (_med2 == null)
                    return "Hidden";
                return "Visible";
            }
        }
        /// <summary>
        /// Setting Med1 must also raise ShowMed1 and ShowMed1Tips, because those getters derive
        /// from _med1 and have no setters of their own to announce a change.
        /// </summary>
        public MedicineModel Med1
        {
            get { return this._med1; }
            set {
                this._med1 = value;
                OnPropertyChanged("Med1");
                OnPropertyChanged("ShowMed1");
                OnPropertyChanged("ShowMed1Tips");
            }
        }
        public MedicineModel Med2
        {
            get { return this._med2; }
            set
            {
                this._med2 = value;
                OnPropertyChanged("Med2");
                OnPropertyChanged("ShowMed2");
                OnPropertyChanged("ShowMed2Tips");
            }
        }

        #region INotifyPropertyChanged member

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises only when a handler is attached, since invoking the null event delegate would
        /// throw a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
