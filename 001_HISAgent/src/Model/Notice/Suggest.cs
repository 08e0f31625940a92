/*
 * Plain id, name and suggest values; all three are auto-properties, so only a call to the
 * protected OnPropertyChanged can raise the event.
 */
namespace HisAgent.Model.Notice
{
    public class Suggest : System.ComponentModel.INotifyPropertyChanged
    {
        public int id { get; set; }
        public string name { get; set; }
        public string suggest { get; set; }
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
