/*
 * Browses a server-side knowledge tree inside a page, keeping all view state in the shared model
 * `_data`, which is also the page's DataContext. The constructor loads the main categories for a
 * type and opens the first one. `openNode` picks one of two paths by `haveContent`: either list
 * the node's children and trim the breadcrumb trail, or fetch every page of the node and render
 * the current one. `showPageContent` renders a page either as HTML in a web control or as a PDF in
 * a WinForms panel. The category, child, breadcrumb and paging click handlers all lead back into
 * `openNode` or `showPageContent`.
 */
using HisAgent.Model.Knowledge;
using HisAgent.Server;
using Newtonsoft.Json.Linq;
using NLog;
using PdfiumViewer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace HisAgent.Views.Tabs
{
    /// <summary>
    /// CommonPage.xaml 的交互逻辑
    /// </summary>
    public partial class CommonPage: Page
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the main categories, the breadcrumb trail (`TabNavs`), the listed child nodes
        /// (`ContentNodes`) and the opened content (`ContentNode`); every method below reads and
        /// replaces these members.
        /// </summary>
        public GuidePageModel _data = new GuidePageModel();
        
        public CommonPage(String type)
        {
            InitializeComponent();
            //获取主分类
            JObject _res = ApiRequest.get("/api/knowledge/classify_tree/query_main_classify?type=" + type);
            ObservableCollection<KnowledgeNode> _nodes = new ObservableCollection<KnowledgeNode>();
            ObservableCollection<KnowledgeNode> _tabNavs = new ObservableCollection<KnowledgeNode>();
            // Must be set before the loop, because opening the first node reads and appends to
            // `TabNavs`.
            _data.TabNavs = _tabNavs;
            JArray _datas = _res.Value<JArray>("data");
            if (_datas != null && _datas.Count > 0)
            {
                Boolean _is_first = true;
                foreach (var _item in _datas)
                {
                    KnowledgeNode _oNode = _item.Value<JObject>().ToObject<KnowledgeNode>().Copy();
                    if (_is_first)
                    {
                        _oNode.Selected = true;
                        // Only the first category is marked selected and opened. With three
                        // categories returned, the first one's children or content are shown and
                        // the other two are only listed.
                        openNode(_oNode);
                    }
                    _is_first = false;
                    _nodes.Add(_oNode);
                }
            }
            _data.MainCategories = _nodes;
            // DataContext is assigned last, after the first node has already filled `_data`.
            this.DataContext = _data;
        }

        //打开节点
        private void openNode(KnowledgeNode _node)
        {
            // Only the exact value "OFF" lists children; any other value, including null, is
            // treated as a content node.
            if (_node.haveContent == "OFF")
            {
                openChildNodes(_node);
            } else
            {
                openContent(_node);
            }
        }

        //打开子节点
        private void openChildNodes(KnowledgeNode _node)
        {
            _data.ContentNodes = searchChildren(_node.id);
            ObservableCollection<KnowledgeNode> _nav_nodes = new ObservableCollection<KnowledgeNode>();
            // Rebuilds the trail up to, but not including, an entry with the same id. With a trail
            // A,B,C, opening B keeps A and then appends a fresh copy of B marked `IsLast`. A node
            // not already in the trail keeps the whole trail and is appended to the end.
            foreach(var _nav_node in _data.TabNavs)
            {
                _nav_node.IsLast = false;
                if (_nav_node.id == _node.id)
                {
                    break;
                }
                _nav_nodes.Add(_nav_node);
            }
            _data.TabNavs = _nav_nodes;
            var _newNode = _node.Copy();
            _newNode.IsLast = true;
            _data.TabNavs.Add(_newNode);
            // Clearing the content switches the view back to the child list.
            _data.ContentNode = null;
        }

        //打开内容
        private void openContent(KnowledgeNode _node)
        {
            KnowledgeContent _content = new KnowledgeContent();
            Dictionary<int, KnowledgeContentPage> _pages = new Dictionary<int, KnowledgeContentPage>();
            _content.Node = _node;
            //获取附属页面
            JArray _pages_d = ApiRequest.get("/api/knowledge/classify_tree/list_page?nodeId=" + _node.id.ToString()).Value<JArray>("data");
            for (var i = 0; i < _pages_d.Count; i++)
            {
                KnowledgeContentPage _page = new KnowledgeContentPage();
                JObject _one_page = _pages_d[i].Value<JObject>();
                // Page numbers come from list order and start at 1, matching the dictionary keys
                // used for paging.
                _page.PageNo = i + 1;
                _page.NodeId = _one_page.Value<int>("nodeId");
                _page.Id = _one_page.Value<int>("id");
                _page.Type = _one_page.Value<string>("type");

                JObject oneDetail = ApiRequest.get("/api/knowledge/classify_tree/query_content?id=" + _page.Id.ToString() + "&nodeId=" + _node.id.ToString()).Value<JObject>("data");
                _page.content = oneDetail.Value<string>("content");

                _pages.Add(i + 1, _page);
            }
            _content.Pages = _pages;
            _content.HavePage = _node.havePage == "ON";
            _content.TotalPage = _pages_d.Count;
            _content.CurPage = 1;
            _data.ContentNode = _content;
            //设置面包屑导航样式
            foreach(var _nav_node in _data.TabNavs)
            {
                _nav_node.IsLast = false;
            }
            var _newNode = _node.Copy();
            _newNode.IsLast = true;
            _data.TabNavs.Add(_newNode);
            // A node with no pages sets an empty content model and renders nothing.
            if (_content.Pages.Count == 0)
            {
                return;
            }
            showPageContent();
        }

        private void showPageContent()
        {
            //渲染内容
            try
            {
                // Reads the page at the current page number from `ContentNode`, so `CurPage` must
                // be set before this is called.
                KnowledgeContentPage curPage = _data.ContentNode.CurPageDetail;
                if (curPage.Type == "HTML")
                {
                    // An "HTML" page holds a body fragment, which is wrapped in a full UTF-8
                    // document before display; any other type is treated as a file reference to a
                    // PDF.
                    String _newCont = "<!DOCTYPE html>\r\n" +
                                "                                <html lang='en'>\r\n" +
                                "                                  <head>\r\n" +
                                "                                    <meta charset='UTF-8' />\r\n" +
                                "                                    <meta http-equiv='X-UA-Compatible' content='IE=edge' />\r\n" +
                                "                                    <meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=0'/>\r\n" +
                                "                                  </head>\r\n" +
                                "                                  <body>\r\n" +
                                "                                " + curPage.content + "\r\n" +
                                "                                  </body>\r\n" +
                                "                                </html>";
                    WebHtmlContent.NavigateToString(_newCont);
                } else
                {
                    // Downloads the file bytes and loads them from memory for PdfiumViewer.
                    var pdfStream = new MemoryStream(ApiRequest.GetFile(curPage.content));
                    var pdfDocument = PdfDocument.Load(pdfStream);
                    var pdfViewer = new PdfViewer();
                    pdfViewer.Document = pdfDocument;
                    pdfViewer.Dock = DockStyle.Fill;
                    // Removes the previous viewer so the panel only ever holds the current page's
                    // PDF.
                    pdfPanel.Controls.Clear();
                    pdfPanel.Controls.Add(pdfViewer);
                }
            }catch (Exception _e)
            {
                // Any rendering or download error is caught here, and only its message is logged.
                logger.Error(_e.Message);
            }
        }

        private ObservableCollection<KnowledgeNode> searchChildren(int id)
        {
            ObservableCollection<KnowledgeNode> _child = new ObservableCollection<KnowledgeNode>();
            // Returns an empty collection when the response has no data or an empty array.
            JArray _res = ApiRequest.get("/api/knowledge/classify_tree/query_second_classify?parentId=" + id.ToString()).Value<JArray>("data");
            if (_res != null && _res.Count > 0)
            {
                foreach (var _item in _res)
                {
                    KnowledgeNode _node = _item.Value<JObject>().ToObject<KnowledgeNode>().Copy();
                    _child.Add(_node);
                }
            }
            return _child;
        }

        private void MainCategoryItemBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            KnowledgeNode _node = (sender as Border).DataContext as KnowledgeNode;
            // Clicking the category that is already selected does nothing, so it is not fetched
            // again.
            if (_node.Selected)
            {
                return;
            }
            foreach(var _main_node in _data.MainCategories)
            {
                _main_node.Selected = false;
            }
            _node.Selected = true;
            
            // Starting an empty trail means the new category becomes the only breadcrumb entry.
            ObservableCollection<KnowledgeNode> _tabNavs = new ObservableCollection<KnowledgeNode>();
            _data.TabNavs = _tabNavs;
            if (_node.haveContent == "OFF")
            {
                openChildNodes(_node);
            }
            else
            {
                openContent(_node);
            }
        }

        private void ContentNodeBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            KnowledgeNode _node = (sender as Border).DataContext as KnowledgeNode;
            openNode(_node);
        }

        private void HandleClickTitleCategory(object sender, MouseButtonEventArgs e)
        {
            KnowledgeNode _node = (sender as StackPanel).DataContext as KnowledgeNode;
            if (_node == null)
            {
                return;
            }
            // The last breadcrumb entry is the node already open, so clicking it is ignored.
            if (_node.IsLast)
            {
                return;
            }
            openNode(_node);
        }

        private void BeforePage(object sender, MouseButtonEventArgs e)
        {
            if (_data.ContentNode == null)
            {
                return;
            }
            // Keeps `CurPage` within 1 to `TotalPage`. For example, with three pages, `BeforePage`
            // on page 1 and `AfterPage` on page 3 both do nothing.
            if (_data.ContentNode.CurPage <= 1)
            {
                return;
            }
            _data.ContentNode.CurPage -= 1;
            showPageContent();
        }

        private void AfterPage(object sender, MouseButtonEventArgs e)
        {
            if (_data.ContentNode == null)
            {
                return;
            }
            if (_data.ContentNode.CurPage >= _data.ContentNode.TotalPage)
            {
                return;
            }
            _data.ContentNode.CurPage += 1;
            showPageContent();
        }
    }
}
