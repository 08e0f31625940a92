/*
 * Groups a name, a case number, a prescription id and a sequence of DrugRisk items; Active is the
 * only property that raises a change notification.
 */
using System.Collections.Generic;

namespace HisAgent.Model.Notice
{
    public class ChuFang : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// These auto-properties and Drugs raise no PropertyChanged, so a change to them after
        /// listeners attach is not announced.
        /// </summary>
        public string ChuFangName { get; set; }
        public string CaseNo { get; set; }
        public string PrescriptionId { get; set; }

        public IEnumerable<DrugRisk> Drugs { get; set; }
        /// <summary>
        /// Active starts false, and its setter notifies on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        private bool _active = false;
        public bool Active { get{
                return _active;
            }
        set{
                _active = value;
                OnPropertyChanged("Active");
            } }
        #region INotifyPropertyChanged member
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
