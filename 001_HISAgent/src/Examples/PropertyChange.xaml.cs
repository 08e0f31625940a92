/*
 * Demonstrates property-change notification. The window binds to an Article, and clicking the text
 * block flips the article's height between 20 and 100. The article announces each change through
 * PropertyChanged so bound elements refresh. The window and its text element share the same
 * Article instance as data context.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace HisAgent.Examples
{
    /// <summary>
    /// PropertyChange.xaml 的交互逻辑
    /// </summary>
    public partial class PropertyChange : Window
    {
        public Article article { get; set; }
        public PropertyChange()
        {
            InitializeComponent();
            article = new Article();
            this.DataContext = article;
            // Assigned directly as well, so text_MouseDown gets this Article from the sender's
            // DataContext regardless of inheritance.
            this.text.DataContext = article;
        }

        private void text_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Article mArticle = (sender as TextBlock).DataContext as Article;
            // Any height other than 20 resets to 20, whether it is 100 or a value set elsewhere;
            // the setter's notification then updates the bound view.
            if (mArticle.height == 20)
            {
                mArticle.height = 100;
            }
            else
            {
                mArticle.height = 20;
            }
        }
    }


    public class Article : INotifyPropertyChanged
    {
        private int _height = 20;
        public int height 
        {
            get
            {
                return _height;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _height = value;
                OnPropertyChanged("height");
            }
        }

        private string _content = "Windows Presentation Foundation 框架。Windows Presentation Foundation 框架为媒体、用户界面设计和文档提供的解决方案远远超过开发人员现在所拥有的。Windows Presentation Foundation 的设计考虑了可扩展性，使开发人员可以完全在 Windows Presentation Foundation 引擎的基础上创建自己的控件，也可以通过对现有 Windows Presentation Foundation 控件进行再分类来创建自己的控件。Windows Presentation Foundation 框架的核心是用于形状、文档、图像、视频、动画、三维以及用于放置控件和内容的面板的一系列控件。这为开发下一代用户体验提供了构造块。";

        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                // Unlike height, assigning content raises no PropertyChanged.
                _content = value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            System.Console.WriteLine("propertyName");
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Computed on every read; for example, height 100 gives the prefix followed by 100.
        /// Notifications from the height setter carry only the name height.
        /// </summary>
        public string showHeight
        {
            get
            {
                return "高度：" + this.height;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
