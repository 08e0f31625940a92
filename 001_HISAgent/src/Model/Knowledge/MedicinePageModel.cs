/*
 * Binding models for the medicine knowledge page. Plain records carry a medicine, its
 * classification nodes and its interaction entries. MedicinePageModel holds the selected medicine,
 * search state, paging and lists, plus a single ShowTag string that decides which panel is
 * visible. The visibility getters have no backing fields and compute their answer from _showTag
 * and _medicine on each read. For that reason the Medicine and ShowTag setters re-announce the
 * derived properties.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;



namespace HisAgent.Model.Knowledge
{
    public class MedicineClassifyNodeMoedel
    {
        public string name { get; set; }
        public string classifyCode { get; set; }
        public int medicineId { get; set; }
        public string type { get; set; }

    }

    /// <summary>
    /// One interaction row between two medicines, with an id and name for each side plus effect and
    /// mechanism text.
    /// </summary>
    public class MedicineInteractionModel
    {
        public string title { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string aName { get; set; }
        public string bName { get; set; }
        public int aId { get; set; }
        public int bId { get; set; }
        public string effect { get; set; }
        public string mechanism { get; set; }

    }
    /// <summary>
    /// Medicine record with flat fields: the Flag fields are ints and the List fields hold strings.
    /// It declares OnPropertyChanged, but no property calls it.
    /// </summary>
    public class MedicineModel: INotifyPropertyChanged
    {
        public string adr { get; set; }
        public List<string> allergicList { get; set; }
        public string allergiesCode { get; set; }
        public string approvalCertificate { get; set; }
        public string chemistryName { get; set; }
        public string childUsage { get; set; }
        public string chinaSpell { get; set; }
        public List<string> compositionList { get; set; }
        public string dosageType { get; set; }
        public string dosageUnit { get; set; }
        public int fygzd { get; set; }
        public string generalName { get; set; }
        public int gravidaCautionFlag { get; set; }
        public int gravidaFlag { get; set; }
        public string gravidaUsage { get; set; }
        public int id { get; set; }
        public string indications { get; set; }
        public string ingredient { get; set; }
        public string interreaction { get; set; }
        public string keyPoints { get; set; }
        public int lactationFlag { get; set; }
        public int limit { get; set; }
        public int liverFlag { get; set; }
        public string manufacturer { get; set; }
        public int maxAge { get; set; }
        public List<string> medicineAgeList { get; set; }
        public string medicineMainId { get; set; }
        public string medicineType { get; set; }
        public int minAge { get; set; }
        public string modifiedBy { get; set; }
        public string molecularFormula { get; set; }
        public string molecularWeight { get; set; }
        public string name { get; set; }
        public string notes { get; set; }
        public int offset { get; set; }
        public int oldFlag { get; set; }
        public string oldUsage { get; set; }
        public int oneDayUsage { get; set; }
        public int oneTimeUsage { get; set; }
        public string overdose { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public string pharmacology { get; set; }
        public string productName { get; set; }
        public string productSpell { get; set; }
        public int renalFlag { get; set; }
        public int seriousLiverFlag { get; set; }
        public int seriousRenalFlag { get; set; }
        public string shape { get; set; }
        public string source { get; set; }
        public int sourceType { get; set; }
        public string specification { get; set; }
        public string spell { get; set; }
        public string status { get; set; }
        public string storage { get; set; }
        public string taboo { get; set; }
        public string usageCode { get; set; }
        public string usageDosage { get; set; }
        public List<string> usageList { get; set; }
        public string usageType { get; set; }
        public string yddlx { get; set; }
        public int ydgzd { get; set; }
        public int ylgzd { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class XhzyModel
    {
        public string name { get; set; }
    }

    public class PwjjModel
    {
        public string name { get; set; }
    }


    public class MedicinePageModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Private auto-properties used as backing stores; only the public wrappers below raise
        /// notifications.
        /// </summary>
        private MedicineModel _medicine { get; set; }
        private string _searchText { get; set; }
        /// <summary>
        /// _showTag selects the panel. Null shows the medicine tree, plus the detail when a
        /// medicine is set. tree shows the category list together with the tree. chengfen, pwjj,
        /// xhzy and jjtj show the paged list, and fda shows the FDA panel.
        /// </summary>
        private string _showTag { get; set; }
        private IEnumerable<MedicineInteractionModel> _pageMedicineList { get; set; }

        private string _tagTitle { get; set; }

        private int _currentPage { get; set; }
        private int _pageSize { get; set; }
        private int _pageCount { get; set; }

        /// <summary>
        /// A plain auto-property; changing it raises no notification.
        /// </summary>
        public int ChengfenId { get; set; }

        private IEnumerable<MedicineClassifyNodeMoedel> _nodeTree { get; set; }

        public IEnumerable<MedicineClassifyNodeMoedel> NodeTree
        {
            get
            {
                return _nodeTree;
            }
            set
            {
                _nodeTree = value;
                OnPropertyChanged("NodeTree");
            }
        }

        private FdaModel _fda { get; set; }

        public FdaModel Fda
        {
            get
            {
                return _fda;
            }
            set
            {
                _fda = value;
                OnPropertyChanged("Fda");
            }
        }

        public string ShowCategoryList
        {
            get
            {
                // Visible only for tree; null and every other tag give Hidden.
                if(_showTag == null)
                {
                    return "Hidden";
                }

                if(_showTag == "tree")
                {
                    return "Visible";
                }

                
                return "Hidden";
            }
        }


        public string ShowPageMedicine
        {
            get
            {
                // Four tags share the paged medicine list: chengfen, pwjj, xhzy and jjtj. Any
                // other tag, for example fda or tree, gives Hidden.
                if (_showTag == null)
                {
                    return "Hidden";
                }

                if (_showTag == "chengfen")
                {
                    return "Visible";
                }

                if (_showTag == "pwjj")
                {
                    return "Visible";
                }

                if (_showTag == "xhzy")
                {
                    return "Visible";
                }

                if(_showTag == "jjtj")
                {
                    return "Visible";
                }

                return "Hidden";
            }
        }

        /// <summary>
        /// Notification fires only when a new sequence is assigned; IEnumerable carries no
        /// item-change events.
        /// </summary>
        public IEnumerable<MedicineInteractionModel> PageMedicineList
        {
            get
            {
                return _pageMedicineList;
            }
            set
            {
                _pageMedicineList = value;
                OnPropertyChanged("PageMedicineList");
            }
        }

        /// <summary>
        /// CurrentPage, PageSize and PageCount are stored as set. Nothing here keeps CurrentPage
        /// within PageCount or derives PageCount from PageSize.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                _pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }

        public int PageCount
        {
            get
            {
                return _pageCount;
            }
            set
            {
                _pageCount = value;
                OnPropertyChanged("PageCount");
            }
        }



        public string ShowFda
        {
            get
            {
                // Visible only when the tag is fda.
                if(_showTag == null)
                {
                    return "Hidden";
                }

                if(_showTag == "fda")
                {
                    return "Visible";
                }

                return "Hidden";
            }
        }



        public string ShowCategory
        {
            get{

                // Depends on the medicine, not the tag, so the Medicine setter re-announces it
                // rather than ShowTag.
                if(_medicine == null)
                {
                    return "Hidden";
                }


                return "Visible";

            }

            
        }

        public string GutterIcon
        {
            get
            {

                // Returns > for tree and | for every other tag, null included.
                if(_showTag == "tree")
                {
                    return ">";
                }


                return "|";
            }
        }


        public string TagTitle
        {
            get
            {
                return _tagTitle;
            }
            set
            {
                _tagTitle = value;
                OnPropertyChanged("TagTitle");
                // ShowTagTitle also reads _tagTitle, so it is re-announced here as well as from
                // ShowTag.
                OnPropertyChanged("ShowTagTitle");
            }
        }

        public string ShowTagTitle
        {
            get
            {

                // Hidden on the tree views (tag null or tree) and while no title is set; for
                // example, tag fda with a title gives Visible.
                if (_showTag == null || _showTag == "tree")
                {
                    return "Hidden";
                }

                if (_tagTitle == null)
                {
                    return "Hidden";
                }

                return "Visible";
            }
        }

        public string ShowMedTree
        {
            get
            {
                // The medicine tree shows for null or tree, so when the tag is tree it is Visible
                // together with ShowCategoryList.
                if (_showTag == null || _showTag == "tree")
                {
                    return "Visible";
                }

                return "Hidden";
            }
        }

        public string ShowTag
        {
            get
            {
                return _showTag;
            }
            set
            {
                _showTag = value;
                // Every getter that reads _showTag is re-announced here; ShowCategory depends only
                // on the medicine and is left out. A new tag-based visibility property must be
                // added to this list, or the view will not refresh it.
                OnPropertyChanged("ShowTag");
                OnPropertyChanged("GutterIcon");
                OnPropertyChanged("ShowMedicineDetail");
                OnPropertyChanged("ShowPageMedicine");
                OnPropertyChanged("ShowFda");
                OnPropertyChanged("ShowCategoryList");
                OnPropertyChanged("ShowTagTitle");
                OnPropertyChanged("ShowMedTree");

            }
        }

        /// <summary>
        /// Tree holds ClassifyModel items and is kept apart from NodeTree, which holds
        /// MedicineClassifyNodeMoedel items.
        /// </summary>
        private IEnumerable<ClassifyModel> _tree { get; set; }

        public IEnumerable<ClassifyModel> Tree
        {
            get
            {
                return _tree;
            }
            set
            {
                _tree = value;
                OnPropertyChanged("Tree");
            }
        }

        public string ShowMedicineDetail
        {
            get
            {
                // Any tag hides the detail, even one that no panel uses; the detail shows only
                // when the tag is null and a medicine is set.
                if(_showTag != null)
                {
                    return "Hidden";
                }
                if (_medicine == null)
                {
                    return "Hidden";
                }
                else
                {
                    return "Visible";
                }
            }
        }

        private IEnumerable<MedicineModel> _searchList { get; set; }


        public IEnumerable<MedicineModel> SearchList
        {
            get
            {
                return _searchList;
            }
            set
            {
                _searchList = value;
                OnPropertyChanged("SearchList");
            }
        }

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                _searchText = value;
                // Only stores and announces the text; no search runs in this setter.
                OnPropertyChanged("SearchText");
            }
        }


        public MedicineModel Medicine
        {
            get
            {
                return _medicine;
            }
            set
            {
                _medicine = value;
                // ShowMedicineDetail and ShowCategory read _medicine, so they are re-announced;
                // the other tag-based properties do not depend on it.
                OnPropertyChanged("Medicine");
                OnPropertyChanged("ShowMedicineDetail");
                OnPropertyChanged("ShowCategory");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing while no view is bound. Names must match the property names exactly, so
        /// renaming a property means updating the strings in every setter.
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
