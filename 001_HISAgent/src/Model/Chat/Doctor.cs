/*
 * Plain doctor record of name, title, KeShi, code and phone. Every property is an auto-property
 * and none calls OnPropertyChanged, so changes after binding are not announced.
 */
using System.ComponentModel;
using System.Windows;

namespace HisAgent.Model.Chat
{
    public class Doctor : INotifyPropertyChanged
    {
        public string Name { get; set; }

        public string Title { get; set; }
        public string KeShi { get; set; }

        public string Code { get; set; }

        public string Phone { get; set; }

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
