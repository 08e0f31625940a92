/*
 * Unread chat count for the tool box, with a text form for display.
 */
using System.ComponentModel;

namespace HisAgent.Model.ToolBox
{
    public class ToolBoxModel : INotifyPropertyChanged
    {
        int _unReadChatCount { get; set; }
        /// <summary>
        /// Raises change for both names, since UnReadChatCountStr is derived and has no setter of
        /// its own.
        /// </summary>
        public int UnReadChatCount { get { return _unReadChatCount; } set { _unReadChatCount = value; OnPropertyChanged("UnReadChatCount"); OnPropertyChanged("UnReadChatCountStr"); } }

        /// <summary>
        /// Null for zero so a bound text shows nothing; otherwise the digits, e.g. 3 gives "3".
        /// </summary>
        public string UnReadChatCountStr
        {
            get
            {
                if (_unReadChatCount == 0)
                {
                    return null;
                }
                return _unReadChatCount.ToString();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
