/*
 * Holds one sequence of MedicineModel search results and announces "SearchList" whenever the whole
 * sequence is replaced.
 */
using System.Collections.Generic;

namespace HisAgent.Model.Knowledge
{
    public class HomePageModel : System.ComponentModel.INotifyPropertyChanged
    {
        private IEnumerable<MedicineModel> _searchList { get; set; }
        /// <summary>
        /// Only reassignment notifies; changes made to a collection behind this IEnumerable raise
        /// nothing here, so assign a new sequence to refresh listeners. Null is accepted.
        /// </summary>
        public IEnumerable<MedicineModel> SearchList {
            get {
                return this._searchList;
            }
            set {
                this._searchList = value;
                OnPropertyChanged("SearchList");
            }
        }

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
