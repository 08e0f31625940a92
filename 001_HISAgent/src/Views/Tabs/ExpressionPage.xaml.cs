/*
 * Shows a page loaded from `ApiRequest.WebHost` plus a fixed path in the page's web control, after
 * logging the full address it navigates to.
 */
using HisAgent.Server;
using NLog;
using System.Windows.Controls;

namespace HisAgent.Views.Tabs
{
    /// <summary>
    /// ExpressionPage.xaml 的交互逻辑
    /// </summary>
    public partial class ExpressionPage : Page
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ExpressionPage()
        {
            InitializeComponent();
            string host = ApiRequest.WebHost + "/a_express/index.html";
            logger.Info("医学公式地址：{0}", host);
            web.Navigate(host);
        }
    }
}
