/*
 * Holds one drug's codes, name, route and RiskReason entries, plus an editable LiYou string, which
 * is the only property that raises PropertyChanged.
 */
using System.Collections.Generic;

namespace HisAgent.Model.Notice
{
    public class DrugRisk : System.ComponentModel.INotifyPropertyChanged
    {
        public string CaseNo { get; set; }
        public string DrugCode { get; set; }
        public string DrugName { get; set; }
        public string Route { get; set; }
        /// <summary>
        /// Risks is a plain IEnumerable, so replacing it raises no notification.
        /// </summary>
        public IEnumerable<RiskReason> Risks { get; set; }
        private string _liyou { get; set; }
        /// <summary>
        /// The raised name "LiYou" must match the property name exactly for listeners to pick it
        /// up.
        /// </summary>
        public string LiYou { get {
                return _liyou;
            } set {
                _liyou = value;
                OnPropertyChanged("LiYou");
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
