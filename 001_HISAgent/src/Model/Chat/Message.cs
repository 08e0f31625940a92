/*
 * Holds one chat message plus derived display values. ShowName, Align, MsgBg and Cornor each
 * compare SelfCode with UserCode and pick one of two values, so a message whose two codes match is
 * drawn as the user's own.
 */
using System.ComponentModel;
using System.Windows;

namespace HisAgent.Model.Chat
{
    public class Message: INotifyPropertyChanged
    {

        // 发送者编码
        public string SelfCode { get; set; }

        // 使用者编码
        public string UserCode { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public string Time { get; set; }

        public string ShowName
        {
            get
            {
                // Strings compare by value, and two null codes also count as equal, which gives
                // the own-message branch.
                if (SelfCode == UserCode)
                {
                    return "我";
                }

                return Name;
            }
        }

        public string Align
        {
            get
            {
                if(SelfCode == UserCode)
                {
                    return "Right";
                }

                return "Left";
            }
        }

        public string MsgBg
        {
            get
            {
                if (SelfCode == UserCode)
                {
                    // A hex color string; the user's own messages and everyone else's get
                    // different backgrounds.
                    return "#D5F0FF";
                }

                return "#F7F8F9";
            }
        }

        public string Cornor
        {
            get
            {
                if (SelfCode == UserCode)
                {
                    // Four space-separated numbers for a corner radius; the two variants differ
                    // only in which of the first two corners is 0.
                    return "0 10 10 10";
                }

                return "10 0 10 10";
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
