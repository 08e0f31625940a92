/*
 * Window-level binding model holding a list of chats and the chat currently shown. Only replacing
 * ChatInfo raises PropertyChanged; reassigning Chats is silent.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace HisAgent.Model.Chat
{
    public class ChatWindowModel : INotifyPropertyChanged
    {
        private Chat _chat;

        public IEnumerable<Chat> Chats { get; set; }

        public Chat ChatInfo
        {
            get
            {
                return _chat;
            }
            set
            {
                _chat = value;
                // Raised on every assignment, including null, so views bound to ChatInfo's members
                // rebind to the new chat.
                OnPropertyChanged("ChatInfo");
            }
        }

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
