/*
 * Patient summary for a chat: name, sex, age as text, an audit order number and a list of tag
 * strings. All members are auto-properties, and none of them calls OnPropertyChanged, so edits
 * made after binding are not announced.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace HisAgent.Model.Chat
{
    public class Patient : INotifyPropertyChanged
    {
        public string PatientName { get; set; }
        public string PatientSex { get; set; }
        public string PatientAge { get; set; }
        public string AuditOrderNo { get; set; }


        public IEnumerable<string> Tags { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
