/*
 * Wraps one Notes string and raises PropertyChanged named "Notes" on every assignment, even when
 * the value is unchanged.
 */
namespace HisAgent.Model.Knowledge
{
    public class FdaModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _notes { get; set; }
        public string Notes {
            get {
                return _notes;
            } set{
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }
        #region INotifyPropertyChanged member

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyChanged stays null until a handler subscribes, so the check lets Notes be set
        /// safely beforehand.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
