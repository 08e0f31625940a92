/*
 * Holds one chat conversation for data binding: identifying numbers, the doctor, the patient and
 * the messages, plus a selection flag and summary fields. Selected, CaseNo, LatestTime and Content
 * raise PropertyChanged when set, so bound views refresh. The other properties are plain
 * auto-properties whose changes are not announced.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace HisAgent.Model.Chat
{
    public class Chat : INotifyPropertyChanged
    {
        private bool _selected;

        private string _latestTime;

        private string _content;

        private string _caseNo;

        /// <summary>
        /// The auto-properties from here through PatientInfo raise no notification when reassigned.
        /// </summary>
        public string DetectionNo { get; set; }
        public string AuditOrderNo { get; set; }
        public string PreAuditOrderNo { get; set; }

        public Doctor MedecineDoctor { get; set; }

        public IEnumerable<Message> Messages { get; set; }

        public Patient PatientInfo { get; set; }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Notifies on every assignment, including when the same value is set again.
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public string CaseNo
        {
            get
            {
                return _caseNo;
            }
            set
            {
                _caseNo = value;
                OnPropertyChanged("CaseNo");
            }
        }

        public string LatestTime
        {
            get
            {
                return _latestTime;
            }
            set
            {
                _latestTime = value;
                OnPropertyChanged("LatestTime");
            }
        }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no listener is attached; the name must match the property name exactly
        /// for a binding to refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
