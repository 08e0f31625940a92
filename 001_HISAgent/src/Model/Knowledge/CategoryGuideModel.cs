/*
 * Binding models for the knowledge guide page. KnowledgeNode is one category entry that points to
 * its parent through parentId. KnowledgeContent wraps a node's paged content, and CurPage picks
 * the visible KnowledgeContentPage out of Pages. GuidePageModel holds the categories, the tab
 * navigation list and the open content. It turns whether content is open, and what type its
 * current page is, into visibility strings and a height for the view. Setting ContentNode
 * re-announces every derived property so the view switches between node list and content at once.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace HisAgent.Model.Knowledge
{
    public class KnowledgeContent: INotifyPropertyChanged
    {
        public KnowledgeNode Node { get; set; }
        public bool HavePage { get; set; }

        /// <summary>
        /// Backing store for CurPage; go through CurPage so that notifications are raised.
        /// </summary>
        private int _curPage { get; set; }
        public int TotalPage { get; set; }

        /// <summary>
        /// Keyed by page number. A missing key is not an error; CurPageDetail then returns null.
        /// </summary>
        public Dictionary<int, KnowledgeContentPage> Pages { get; set; }

        public int CurPage
        {
            get
            {
                return _curPage;
            }
            set
            {
                _curPage = value;
                OnPropertyChanged("CurPage");
                // CurPageDetail has no setter, so it is re-announced here. For example, moving
                // from page 1 to page 2 makes bindings re-read Pages[2].
                OnPropertyChanged("CurPageDetail");
            }
        }

        public KnowledgeContentPage CurPageDetail
        {
            get
            {

                // Throws if Pages is null. If CurPage has no entry, for example CurPage 3 when
                // only keys 1 and 2 exist, the result is null.
                if (Pages.ContainsKey(CurPage))
                {
                    return Pages[CurPage];
                }

                return null;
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

    public class KnowledgeContentPage : INotifyPropertyChanged
    {
        public int PageNo { get; set; }
        public int Id { get; set; }

        public int NodeId { get; set; }
        /// <summary>
        /// GuidePageModel compares this against the exact strings HTML and PDF; any other value
        /// hides both viewers.
        /// </summary>
        public string Type { get; set; }

        public string content { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }



    public class KnowledgeNode : INotifyPropertyChanged
    {

        public List<string> contents { get; set; }

        /// <summary>
        /// haveContent and havePage are strings, unlike KnowledgeContent.HavePage, which is a bool.
        /// </summary>
        public string haveContent { get; set; }

        public string havePage { get; set; }

        public int id { get; set; }

        public string name { get; set; }

        public int pageSize { get; set; }

        public int parentId { get; set; }

        public string type { get; set; }

        private bool _selected;

        private bool _isLast;

        public bool IsLast
        {
            get
            {
                return _isLast;
            }
            set
            {
                _isLast = value;
                OnPropertyChanged("IsLast");
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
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

        /// <summary>
        /// Shallow copy: the new node shares the same contents list object, so changing that list
        /// through either node affects both. Setting Selected and IsLast in the initializer raises
        /// events on the new node only, where no listener is attached yet.
        /// </summary>
        public KnowledgeNode Copy()
        {
            return new KnowledgeNode()
            {
                Selected = this.Selected,
                IsLast = this.IsLast,
                contents = this.contents,
                haveContent = this.haveContent,
                havePage = this.havePage,
                id = this.id,
                name = this.name,
                pageSize = this.pageSize,
                parentId = this.parentId,
                type = this.type
            };
        }
    }


    public class GuidePageModel : INotifyPropertyChanged
    {


        /// <summary>
        /// An ObservableCollection, so adding or removing tabs updates the view without reassigning
        /// TabNavs.
        /// </summary>
        private ObservableCollection<KnowledgeNode> _tabNavs { get; set; }

        /// <summary>
        /// MainCategories is a plain auto-property; reassigning it raises no notification.
        /// </summary>
        public IEnumerable<KnowledgeNode> MainCategories { get; set; }

        private IEnumerable<KnowledgeNode> _contentNodes { get; set; }
        private KnowledgeContent _contentNode { get; set; }

        /// <summary>
        /// Needs open content, a current page and a Type of exactly HTML; if any check fails the
        /// result is Hidden. The returned strings match Visibility member names.
        /// </summary>
        public string ShowHTML
        {
            get
            {
                if (_contentNode == null)
                {
                    return "Hidden";
                }

                if (_contentNode.CurPageDetail == null)
                {
                    return "Hidden";
                }

                if (_contentNode.CurPageDetail.Type != "HTML")
                {
                    return "Hidden";
                }


                return "Visible";
            }
        }

        /// <summary>
        /// Same checks as ShowHTML but with PDF, so at most one of the two viewers is Visible at a
        /// time.
        /// </summary>
        public string ShowPDF
        {
            get
            {
                if (_contentNode == null)
                {
                    return "Hidden";
                }

                if (_contentNode.CurPageDetail == null)
                {
                    return "Hidden";
                }

                if (_contentNode.CurPageDetail.Type != "PDF")
                {
                    return "Hidden";
                }


                return "Visible";
            }
        }

        /// <summary>
        /// 24 when the open content has pages and 0 otherwise, which gives the page control no
        /// height.
        /// </summary>
        public double PageControlHeight
        {
            get
            {
                if (_contentNode == null)
                {
                    return 0;
                }

                if (_contentNode.HavePage)
                {
                    return 24;
                }

                return 0;
            }
        }

        public string ShowContent
        {
            get
            {
                if (_contentNode == null)
                {
                    return "Hidden";
                }

                return "Visible";
            }
        }

        /// <summary>
        /// The inverse of ShowContent: nodes show only while no content is open, so exactly one of
        /// the two is Visible.
        /// </summary>
        public string ShowNodes
        {
            get
            {
                if (_contentNode != null)
                {
                    return "Hidden";
                }

                return "Visible";
            }
        }

        public KnowledgeContent ContentNode
        {
            get
            {

                return _contentNode;
            }
            set
            {

                // Every derived visibility and height property reads _contentNode, so each one is
                // re-announced. Setting null brings the node list back.
                _contentNode = value;
                OnPropertyChanged("ShowPDF");

                OnPropertyChanged("ShowHTML");

                OnPropertyChanged("ContentNode");
                OnPropertyChanged("ShowContent");
                OnPropertyChanged("ShowNodes");
                OnPropertyChanged("PageControlHeight");
            }
        }

        public IEnumerable<KnowledgeNode> ContentNodes
        {
            get
            {
                return _contentNodes;
            }
            set
            {
                _contentNodes = value;
                OnPropertyChanged("ContentNodes");
            }
        }

        public ObservableCollection<KnowledgeNode> TabNavs
        {
            get
            {
                return _tabNavs;
            }
            set
            {
                _tabNavs = value;
                OnPropertyChanged("TabNavs");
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
