/*
 * Shows a log's text in a window and keeps it current while the window is open. The constructor
 * copies the existing text and subscribes to the log's append event. Each appended message is
 * timestamped and added on the UI thread. Closing the window unsubscribes and clears the static
 * instance.
 */
using System;
using System.Windows;

namespace GarnoDex
{
    /// <summary>
    /// LogView.xaml 的交互逻辑
    /// </summary>
    public partial class LogView : Window
    {
        public static LogView Ins { get; private set; }
        private Log log;
        public LogView(Log log)
        {
            this.log = log;
            // Holds only the most recently constructed window and is reset to null when that
            // window closes.
            Ins = this;
            InitializeComponent();

            LogTextBox.Text = log.text;
            log.onAppendLog += OnAppendLog;

            //滚动到底部
            LogTextBox.Focus();
            LogTextBox.CaretIndex = LogTextBox.Text.Length;
            LogTextBox.ScrollToEnd();
        }

        private void OnAppendLog(string t, LogLevel level)
        {
            // "s" is the sortable date-time pattern. The level argument is not used, so every
            // message looks the same apart from its text.
            var txt = DateTime.Now.ToString("s") + " " + t;
            string append = txt + Environment.NewLine;
            // Invoke runs the append on the window's UI thread, because the event can be raised
            // from other threads.
            Dispatcher.Invoke(() =>
            {
                LogTextBox.AppendText(append);
            });
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Detaching here stops the log from calling into a window that has already closed.
            log.onAppendLog -= OnAppendLog;
            Ins = null;
        }
    }
}
