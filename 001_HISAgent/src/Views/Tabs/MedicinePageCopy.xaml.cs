/*
 * This page lets the user search medicines, open one medicine's details and browse its
 * classification hierarchy. It also shows per-medicine tabs (incompatibilities, interactions,
 * administration routes, FDA notes) and lists of medicines linked to a composition. Each handler
 * calls the knowledge API synchronously through ApiRequest and writes the results into the single
 * MedicinePageModel bound as DataContext. ShowTag on that model selects the visible panel and also
 * drives the pager. searchInteractions and OpenChengFen store PageCount, CurrentPage and PageSize,
 * which BeforePage and AfterPage read back to load the neighbouring page. The tab handlers read
 * _model.Medicine, so a medicine must have been opened first.
 */
using HisAgent.Model;
using HisAgent.Model.Knowledge;
using HisAgent.Server;
using Newtonsoft.Json.Linq;
using NLog;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HisAgent.Views.Tabs
{
    public partial class MedicinePageCopy : Page
    {
        /// <summary>
        /// Shared state for the whole page; every handler writes into it, and the XAML bindings
        /// read it because it is the DataContext.
        /// </summary>
        private MedicinePageModel _model;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


        public MedicinePageCopy()
        {
            // The DataContext is assigned after InitializeComponent so that bindings declared in
            // XAML resolve against _model.
            InitializeComponent();
            _model = new MedicinePageModel() { };
            DataContext = _model;

            // The dropdown is opened on focus and on every typed character so that the suggestions
            // loaded by SearchBox_TextChanged are visible.
            SearchBox.GotFocus += (sender, e) =>
            {
                SearchBox.IsDropDownOpen = true;
            };
            SearchBox.PreviewTextInput += (sender, e) =>
            {
                SearchBox.IsDropDownOpen = true;
            };
            
        }

        private void HandleClickSearchMedicine(object sender, MouseButtonEventArgs e)
        {
            // The sender is a Border in an item template whose DataContext is a MedicineModel; its
            // id is the key OpenMedicine queries.
            var medicine = (sender as Border).DataContext as MedicineModel;
            OpenMedicine(medicine.id);
        }

        /// <summary>
        /// Loads one page of medicines linked to a composition. The id is kept in ChengfenId so the
        /// pager can call this again with another page number. For example, id 5 and page 2 send
        /// compositionId=5&amp;page=2&amp;pageSize=12.
        /// </summary>
        public void OpenChengFen(int id, int page)
        {
            _model.ChengfenId = id;
            int pageSize = 12;
            var resBody = ApiRequest.get("/api/knowledge/client/composition/query_knowledgemedicine?compositionId=" + id + "&page=" + page + "&pageSize=" + pageSize);
            JObject data = resBody.Value<JObject>("data");
            // When the server returns no data, a message is shown and ShowTag is left unchanged,
            // so the current panel stays on screen.
            if (data == null)
            {
                AduSkin.Controls.Metro.AduMessageBox.Show("成分未关联药品");
                return;
            }
            _model.ShowTag = "chengfen";
            logger.Info(data);
            JArray list = data.Value<JArray>("list");

            // The server's pageCount becomes the upper bound that AfterPage checks.
            _model.PageCount = data.Value<int>("pageCount");
            _model.CurrentPage = page;
            _model.PageSize = pageSize;
            ObservableCollection<MedicineInteractionModel> pagelist = new ObservableCollection<MedicineInteractionModel>();
            if (list.Count > 0)
            {
                foreach (var obj in list)
                {
                    var m = new MedicineInteractionModel();
                    m.name = obj.Value<string>("medicineName");
                    m.aId = obj.Value<int>("medicineId");
                    pagelist.Add(m);
                    // The type "chengfen" makes Medicine_MouseDown open the medicine by aId
                    // instead of showing an interaction dialog.
                    m.type = "chengfen";
                }
            }
            _model.PageMedicineList = pagelist;
            // ItemsSource is set directly on the control as well as through the model property.
            PageMedicineListControl.ItemsSource = _model.PageMedicineList;
        }

        /// <summary>
        /// Fetches the medicine's details and replaces the current one. It then clears the tab list
        /// and rebuilds the classification breadcrumb from a second request.
        /// </summary>
        public void OpenMedicine(int kid)
        {
            var jres = ApiRequest.post("/api/knowledge/client/medicine/query?medicineId=" + kid);
            JObject data = jres.Value<JObject>("data");
            
            if (data == null)
            {
                MessageBox.Show("药品未找到");
                return;
            }
            // A null ShowTag hides the tab panels, and BeforePage and AfterPage return immediately
            // while it is null.
            _model.ShowTag = null;
            _model.PageMedicineList = null;
            PageMedicineListControl.ItemsSource = null;
            MedicineModel m = data.ToObject<MedicineModel>();
            _model.Medicine = m;

            logger.Info("click medicine:" + (data).ToString());


            // The second request returns the classification path of this medicine. An empty or
            // missing result still replaces Tree with an empty collection.
            JArray trees = ApiRequest.post("/api/knowledge/client/medicine/query_classify?medicineId=" + kid).Value<JArray>("data");
            logger.Info(trees?.ToString());
            ObservableCollection<ClassifyModel> t = new ObservableCollection<ClassifyModel>();
            if (trees == null || trees.Count == 0)
            {
                _model.Tree = t;
                return;
            }
            for(int i=0;i< trees.Count;i++)
            {
                var tt = trees[i].ToObject<ClassifyModel>();
                // Only the final entry is flagged; for three entries, index 2 gets isLast true and
                // indexes 0 and 1 get false.
                tt.isLast = (i == trees.Count - 1);
                t.Add(tt);
            }
            _model.Tree = t;
        }

        
        private void HandleClickTitleCategory(object sender, MouseButtonEventArgs e)
        {
            // The sender's DataContext is a breadcrumb ClassifyModel; its classifyCode selects the
            // node whose children are listed.
            var classify = (sender as StackPanel).DataContext as ClassifyModel;
            OpenNodeChildren(classify.classifyCode);
        }

        /// <summary>
        /// Lists the children of a classification node and then replaces the breadcrumb with that
        /// node's parent chain. The response "type" says whether the children are
        /// subclassifications or medicines.
        /// </summary>
        private void OpenNodeChildren(string classifyCode)
        {
            var jres = ApiRequest.post("/api/knowledge/client/medicine/query_classify_child?classifyCode=" + classifyCode);
            var res = jres.Value<JObject>("data");
            string resType = res.Value<string>("type");
            ObservableCollection<MedicineClassifyNodeMoedel> nodes = new ObservableCollection<MedicineClassifyNodeMoedel>();
            foreach (var obj in res.Value<JArray>("data"))
            {
                var node = new MedicineClassifyNodeMoedel();
                node.type = resType;
                // Any type other than "classify" is read as a medicine entry with medicineName and
                // medicineId.
                if (resType == "classify")
                {
                    node.name = obj.Value<string>("classifyName");
                    node.classifyCode = obj.Value<string>("classifyCode");
                }
                else
                {
                    node.name = obj.Value<string>("medicineName");
                    node.medicineId = obj.Value<int>("medicineId");
                }
                
                nodes.Add(node);
            }
            _model.NodeTree = nodes;
            // ShowTag "tree" switches the view to the node list.
            _model.ShowTag = "tree";

            // This is the parent chain of the clicked node. If it is missing or empty, the method
            // returns before touching Tree, so the previous breadcrumb remains.
            JArray trees = ApiRequest.post("/api/knowledge/client/medicine/query_classify_parent?classifyCode="+ classifyCode).Value<JArray>("data");
            if (trees == null)
            {
                return;
            }
            logger.Info((trees).ToString());
            if (trees == null || trees.Count == 0)
            {
                return;
            }
            ObservableCollection<ClassifyModel> t = new ObservableCollection<ClassifyModel>();
            for (int i = 0; i < trees.Count; i++)
            {
                var tt = trees[i].ToObject<ClassifyModel>();
                tt.isLast = (i == trees.Count - 1);
                t.Add(tt);
            }
            _model.Tree = t;
        }

        private void HandleClickMedicineTag(object sender, MouseButtonEventArgs e)
        {
            // This handler only logs the clicked button's Tag; it changes no state.
            var tag = sender as AduSkin.Controls.Metro.AduFlatButton;
            logger.Info("ClickMedicineTag, "+ tag.Tag);
        }

        /// <summary>
        /// Returns the number of items the server returned for the tag. Tag "jjtj" reads
        /// administration routes from the usage endpoint as one unpaged page. Other tags read a
        /// paged interaction list filtered by sugFlag.
        /// </summary>
        private int searchInteractions(string tag, int page, int pageSize)
        {
            var medicine = _model.Medicine;
            if(tag == "jjtj")
            {
                // A failed request or missing data falls back to an empty JArray, so the method
                // returns 0.
                JArray list = ApiRequest.get("/api/knowledge/client/usage/query?medicineId=" + medicine.id)?.Value<JArray>("data") ?? new JArray();
                _model.PageCount = 1;
                _model.CurrentPage = 1;
                _model.PageSize = 12;
                ObservableCollection<MedicineInteractionModel> plist = new ObservableCollection<MedicineInteractionModel>();
                if (list.Count > 0)
                {
                    foreach (var obj in list)
                    {
                        var m = new MedicineInteractionModel();
                        m.name = obj.Value<string>("name");
                        plist.Add(m);
                        m.type = tag;
                        // At most 12 routes are shown. With 15 routes returned, 12 are listed, but
                        // the method still returns 15.
                        if (plist.Count >= 12)
                            break;
                    }
                }
                _model.PageMedicineList = plist;
                PageMedicineListControl.ItemsSource = _model.PageMedicineList;
                return list.Count;
            }

            // A null response or null data becomes an empty PageModel, so the list is empty and
            // the return value is 0.
            var pageData = ApiRequest.get("/api/knowledge/client/medicine_interaction/query?medicineIdA=" + medicine.id+ "&sugFlag=" + tag + "&pageSize=" + pageSize + "&page=" + page)?.Value<JObject>("data")?.ToObject<PageModel>() ?? new PageModel { list = new List<JObject>() };
            logger.Info("data:" + pageData.ToString());
            
            // Paging values come from the server's reply, not from the arguments, and the pager
            // uses them on the next click.
            _model.PageCount = pageData.totalPage;
            _model.CurrentPage = pageData.page;
            _model.PageSize = pageData.pageSize;
            
            List<JObject> interactions = pageData.list;
            ObservableCollection<MedicineInteractionModel> pagelist = new ObservableCollection<MedicineInteractionModel>();
            if (interactions.Count > 0)
            {
                foreach (var obj in interactions)
                {
                    var m = new MedicineInteractionModel();
                    m.name = obj.Value<string>("medicineNameB");
                    m.effect = obj.Value<string>("effect");
                    // The title becomes the caption of the detail dialog opened by
                    // Medicine_MouseDown.
                    m.title = convertTag(tag);
                    m.type = tag;
                    
                    m.aName = obj.Value<string>("medicineNameA");
                    m.bName = obj.Value<string>("medicineNameB");
                    m.aId = obj.Value<int>("medicineIdA");
                    m.bId = obj.Value<int>("medicineIdB");
                    m.effect = obj.Value<string>("effect");
                    m.mechanism = obj.Value<string>("mechanism");
                    pagelist.Add(m);
                }
            }
            _model.PageMedicineList = pagelist;
            PageMedicineListControl.ItemsSource = _model.PageMedicineList;
            return interactions.Count;
        }

        /// <summary>
        /// Maps a tab code to its display label; any other code yields an empty string.
        /// </summary>
        private string convertTag(string tag)
        {
            switch (tag)
            {
                case "pwjj": return "配伍禁忌";
                case "xhzy": return "相互作用";
                case "jjtj": return "给药途径";
                case "fda": return "FDA";
                default: return "";
            }
        }

        /// <summary>
        /// Builds a header such as "【name】 相互作用" and loads the data for the clicked tab. " 无数据" is
        /// appended when nothing came back. ShowTag is set last, so the panel switches only after
        /// its data is in the model.
        /// </summary>
        private void HandleClickTag(object sender, RoutedEventArgs e)
        {
            var tag = (sender as AduSkin.Controls.Metro.AduFlatButton).Tag;
            var medicine = _model.Medicine;
            logger.Info("tag:" + tag);
            string title = "【" + medicine.name + "】 "+ convertTag(tag.ToString());
            switch (tag as string)
            {
                case "pwjj":
                case "xhzy":
                case "jjtj":
                    {
                        // Each tab click starts again at page 1 with 12 items per page.
                        if (searchInteractions(tag.ToString(), 1, 12) <= 0)
                            title += " 无数据";
                    }
                    break;
                case "fda":
                    {
                        // For "fda", the notes are copied into a new FdaModel. A null response
                        // clears Fda, so stale notes from another medicine are not shown.
                        JObject data = ApiRequest.get("/api/knowledge/client/edible/query?medicineId=" + medicine.id).Value<JObject>("data");
                        if (data != null)
                        {
                            FdaModel fda = new FdaModel();
                            fda.Notes = data.Value<string>("notes");
                            _model.Fda = fda;
                        }
                        else
                        {
                            _model.Fda = null;
                            title += " 无数据";
                        }
                    }
                    break;
                default:
                    title += " 无数据";
                    break;
            }

            _model.TagTitle = title;
            _model.ShowTag = tag.ToString();
        }

        /// <summary>
        /// Goes back one page. It does nothing when no tab panel is shown or when already on page
        /// 1. Otherwise it reloads through the method that produced the current list.
        /// </summary>
        private void BeforePage(object sender, MouseButtonEventArgs e)
        {
            if (_model.ShowTag == null)
            {
                return;
            }
            if (_model.CurrentPage <= 1)
            {
                return;
            }
            _model.CurrentPage--;
            switch (_model.ShowTag)
            {
                // Administration routes are loaded as a single page, so there is nothing to
                // reload.
                case "jjtj": return;
                case "pwjj":
                case "xhzy":
                    {
                        searchInteractions(_model.ShowTag, _model.CurrentPage, _model.PageSize);
                    }
                    break;
                case "chengfen":
                    {
                        OpenChengFen(_model.ChengfenId, _model.CurrentPage);
                    }
                    break;
                default: return;
            }
        }
        /// <summary>
        /// Mirrors BeforePage in the other direction. For example, CurrentPage 3 with PageCount 3
        /// returns without a request.
        /// </summary>
        private void AfterPage(object sender, MouseButtonEventArgs e)
        {
            if (_model.ShowTag == null)
            {
                return;
            }
            if (_model.CurrentPage >= _model.PageCount)
            {
                return;
            }
            _model.CurrentPage++;
            switch (_model.ShowTag)
            {
                case "jjtj": return;
                case "pwjj":
                case "xhzy":
                    {
                        searchInteractions(_model.ShowTag, _model.CurrentPage, _model.PageSize);
                    }
                    break;
                case "chengfen":
                    {
                        OpenChengFen(_model.ChengfenId, _model.CurrentPage);
                    }
                    break;
                default: return;
            }
        }
        private void SearchBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also raises this event with no added items, and that case is
            // ignored.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            var model = e.AddedItems[0] as MedicineModel;
            OpenMedicine(model.id);
            // Clearing the text triggers SearchBox_TextChanged with an empty string, which empties
            // the suggestions and closes the dropdown.
            SearchBox.Text = "";
        }

        /// <summary>
        /// Every text change sends a search request and replaces the suggestion list. Empty text
        /// clears the list without a request.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var cmb = sender as AduSkin.Controls.Metro.AduComboBox;
            if (cmb.Text == "")
            {
                SearchBox.ItemsSource = new ObservableCollection<MedicineModel>();
                SearchBox.IsDropDownOpen = false;
                return;
            }
            else if (!SearchBox.IsDropDownOpen)
            {
                SearchBox.IsDropDownOpen = true;
                // After the dropdown opens, the caret is moved to the end of the editable text so
                // that typing continues after the existing characters.
                var tb = (AduSkin.Controls.Metro.MetroTextBox)SearchBox.Template.FindName("PART_EditableTextBox", SearchBox);  //Combox内的TextBox
                tb.SelectionStart = tb.Text.Length;

            }
            // EscapeDataString keeps characters such as spaces or '&' in the search text from
            // breaking the query string.
            JArray data = ApiRequest.get("/api/search/query_medicine?searchKey=" + System.Uri.EscapeDataString(cmb.Text))?.Value<JArray>("data");
            if (data == null || data.Count == 0)
            {
                SearchBox.ItemsSource = new ObservableCollection<MedicineModel>();
                return;
            }
            ObservableCollection<MedicineModel> search = new ObservableCollection<MedicineModel>();
            foreach (var obj in data)
            {
                var m = new MedicineModel();
                m.name = obj.Value<string>("name");
                // The suggestion's id comes from the "kid" field, which is the value OpenMedicine
                // later sends as medicineId.
                m.id = obj.Value<int>("kid");
                search.Add(m);
            }

            SearchBox.ItemsSource = search;
        }

        //重复点击药品名称
        private void HandleClickNowMed(object sender, RoutedEventArgs e)
        {
            // Reopening the current medicine also resets ShowTag, the page list and the
            // breadcrumb.
            OpenMedicine(_model.Medicine.id);
        }

        private void NodeBtn_Click(object sender, RoutedEventArgs e)
        {
            // A node marked "classify" drills one level deeper; any other node opens the medicine
            // with its medicineId.
            var m = (sender as Button).DataContext as MedicineClassifyNodeMoedel;
            logger.Info("click:"+m.ToString());
            if (m.type == "classify")
            {
                OpenNodeChildren(m.classifyCode);
                return;
            }
            OpenMedicine(m.medicineId);
        }

        //加载药品相互作用、成分
        private void Medicine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Items with no type do nothing. Composition items open their medicine, and only
            // "pwjj" and "xhzy" items show a dialog, so administration-route items are ignored.
            var m = (sender as Border).DataContext as MedicineInteractionModel;
            if (m.type == null || m.type.Length == 0)
            {
                return;
            }
            if (m.type == "chengfen")
            {
                OpenMedicine(m.aId);
                return;
            }
            if (m.type != "pwjj" && m.type != "xhzy")
            {
                return;
            }
            // The dialog shows both medicine names, the effect and the mechanism, with the tab
            // label from convertTag as its caption.
            AduSkin.Controls.Metro.AduMessageBox.Show("药物A: " + m.aName + "\n药物B: " + m.bName+"\n\n影响: "+m.effect+ "\n机制: " + m.mechanism + "\n", m.title);
        }

    }
}
