/*
 * Browses a medicine knowledge base. It offers search suggestions, opens a medicine's details with
 * its classification path, walks the classification tree, shows tag lists (interactions, usage,
 * FDA notes), and pages through lists of medicines for a composition. Every server call goes
 * through ApiRequest, and its results are written into one MedicinePageModel that serves as the
 * DataContext; the list control's ItemsSource is also assigned directly. ShowTag records the
 * current view: null after a medicine opens, "tree" for children, "chengfen" for composition
 * lists, or a tag code. BeforePage and AfterPage use ShowTag, together with the CurrentPage,
 * PageCount and PageSize left by the last load, to decide what to reload.
 */
using AduSkin.Controls.Metro;
using HisAgent.Model;
using HisAgent.Model.Knowledge;
using HisAgent.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HisAgent.Views.Tabs
{
    /// <summary>
    /// MedicinePage.xaml 的交互逻辑
    /// </summary>
    public partial class MedicinePage : Page
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        MedicinePageModel _model;

        /// <summary>
        /// Used as the page size for composition lists and for the first page of tag lists. Later
        /// interaction pages reuse the PageSize returned by the server.
        /// </summary>
        private int pageSize = 12;

        public MedicinePage()
        {
            InitializeComponent();
            _model = new MedicinePageModel();
            this.DataContext = _model;

            // Opens the suggestion drop-down as soon as the box gains focus or receives typed
            // input.
            SearchBox.GotFocus += (sender, e) =>
            {
                SearchBox.IsDropDownOpen = true;
            };

            SearchBox.PreviewTextInput += (sender, e) =>
            {
                SearchBox.IsDropDownOpen = true;
            };

        }

        /// <summary>
        /// The clicked Border's DataContext is expected to be a MedicineModel; that medicine is
        /// opened by its id.
        /// </summary>
        private void HandleClickSearchMedicine(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var model = border.DataContext as MedicineModel;
            OpenMedicine(model.id);
        }

        /**
         * 打开成份
         * page 第几页
         */
        public void OpenChengFen(int id, int page)
        {
            // Stores the id so that BeforePage and AfterPage can reload the same composition at
            // another page.
            _model.ChengfenId = id;
            var jchengfen = ApiRequest.get("/api/knowledge/client/composition/query_knowledgemedicine?compositionId=" + id.ToString() + "&page=" + page.ToString() + "&pageSize=" + pageSize.ToString()).Value<JObject>("data");
            // With no data, only the message is shown. ShowTag and the list stay as they were, so
            // the previous view remains.
            if (jchengfen == null)
            {
                AduMessageBox.Show("成分未关联药品");
                return;
            }
            _model.ShowTag = "chengfen";
            logger.Info(jchengfen);

            var medicines = jchengfen.Value<JArray>("list");
            // The server's pageCount is the upper bound AfterPage checks. CurrentPage is the page
            // that was requested, not a value read from the reply.
            _model.PageCount = jchengfen.Value<int>("pageCount");
            _model.CurrentPage = page;
            _model.PageSize = pageSize;

            var list = new ObservableCollection<MedicineInteractionModel>();
            if (medicines.Count > 0)
            {

                foreach (var item in medicines)
                {
                    var medicine = new MedicineInteractionModel();
                    medicine.name = item.Value<string>("medicineName");
                    medicine.aId = item.Value<int>("medicineId");
                    list.Add(medicine);
                    // The "chengfen" type makes Medicine_MouseDown open the medicine by aId
                    // instead of showing a popup.
                    medicine.type = "chengfen";
                }
            }


            _model.PageMedicineList = list;
            PageMedicineListControl.ItemsSource = _model.PageMedicineList;
        }

        /// <summary>
        /// Fetches the medicine detail, clears any list view, navigates the MedPage element to a
        /// page built from that detail, and then fetches the classification path used as the
        /// breadcrumb.
        /// </summary>
        public void OpenMedicine(int kid)
        {
            //通过kid查询药品详情

            var jsonResponse = ApiRequest.post("/api/knowledge/client/medicine/query?medicineId=" + kid);



            var data = jsonResponse.Value<JObject>("data");



            // If the medicine is not found, only a message is shown and the current view is
            // unchanged.
            if (data == null)
            {
                MessageBox.Show("药品未找到");
                return;
            }

            // A null ShowTag makes BeforePage and AfterPage return at once, and the list is
            // emptied in both the model and the control.
            _model.ShowTag = null;
            _model.PageMedicineList = null;
            PageMedicineListControl.ItemsSource = null;
            var med = data.ToObject<MedicineModel>();
            _model.Medicine = med;
            logger.Info("click medicine:" + data.ToString());

            MedPage.Navigate(new MedPage(med));
            //查询药品分类等级

            var classifyResponse = ApiRequest.post("/api/knowledge/client/medicine/query_classify?medicineId=" + kid);

            var levels = classifyResponse.Value<JArray>("data");

            logger.Info(levels?.ToString());

            var treeList = new ObservableCollection<ClassifyModel>();
       
            // A missing or empty classification replaces the old breadcrumb with an empty Tree, so
            // no path from the previous medicine remains.
            if (levels == null || levels.Count == 0)
            {
                _model.Tree = treeList;
                return;
            }
            for (var i = 0; i < levels.Count; i++)
            {
                var model = levels[i].ToObject<ClassifyModel>();
                // Marks only the final level of the path; with 3 levels, only index 2 gets isLast
                // = true.
                model.isLast = i == levels.Count - 1;
                treeList.Add(model);
            }

            _model.Tree = treeList;
        }

        /// <summary>
        /// Clicking a breadcrumb entry shows the children of that classification.
        /// </summary>
        void HandleClickTitleCategory(Object sender, MouseButtonEventArgs e)
        {

            var category = (sender as StackPanel).DataContext as ClassifyModel;
            OpenNodeChildren(category.classifyCode);


        }

        /**
        * 打开子节点
        */
        void OpenNodeChildren(string classifyCode)
        {
            // Makes two requests: the children list, then the parent path for the breadcrumb. The
            // reply's "type" says whether the children are sub-classifications or medicines.
            var childResponse = ApiRequest.post("/api/knowledge/client/medicine/query_classify_child?classifyCode=" + classifyCode);
            var childData = childResponse.Value<JObject>("data");
            //show 子节点
            var nodeTypeStr = childData.Value<string>("type");
            var data = childData.Value<JArray>("data");
            var nodeList = new ObservableCollection<MedicineClassifyNodeMoedel>();
            foreach (var item in data)
            {
                var n = new MedicineClassifyNodeMoedel();
                n.type = nodeTypeStr;
                // A "classify" child keeps its code for drilling further; any other child keeps a
                // medicine id. NodeBtn_Click branches on the same type string.
                if (nodeTypeStr == "classify")
                {
                    n.name = item.Value<string>("classifyName");
                    n.classifyCode = item.Value<string>("classifyCode");
                }
                else
                {
                    n.name = item.Value<string>("medicineName");
                    n.medicineId = item.Value<int>("medicineId");
                }

                nodeList.Add(n);


            }
            _model.NodeTree = nodeList;
            _model.ShowTag = "tree";


            //show navigattion
            var parentResponse = ApiRequest.post("/api/knowledge/client/medicine/query_classify_parent?classifyCode=" + classifyCode);
            var parents = parentResponse.Value<JArray>("data");

            // A null or empty parent path leaves the previous Tree breadcrumb in place, although
            // the children have already been replaced.
            if (parents == null)
            {
                return;
            }

            var treeList = new ObservableCollection<ClassifyModel>();
            logger.Info(parents.ToString());

            if (parents == null || parents.Count == 0)
            {
                return;
            }



            for (var i = 0; i < parents.Count; i++)
            {
                var model = parents[i].ToObject<ClassifyModel>();
                model.isLast = i == parents.Count - 1;
                treeList.Add(model);
            }

            _model.Tree = treeList;

        }

        /// <summary>
        /// Only logs the clicked tag.
        /// </summary>
        void HandleClickMedicineTag(Object sender, MouseButtonEventArgs e)
        {

            var btn = sender as AduFlatButton;
            logger.Info("ClickMedicineTag, " + btn.Tag);
        }

        /// <summary>
        /// Loads one tag list and returns its item count, which HandleClickTag uses to mark "无数据".
        /// "jjtj" reads the usage endpoint as a single page; every other tag reads the paged
        /// interaction endpoint.
        /// </summary>
        private int searchInteractions(string tag, int page, int pageSize)
        {
            var medicine = _model.Medicine;
            if (tag == "jjtj")
            {


                var usageResponse = ApiRequest.get("/api/knowledge/client/usage/query?medicineId=" + medicine.id);

                // A null response or missing data becomes an empty array, giving a count of 0.
                var usages = usageResponse?.Value<JArray>("data") ?? new JArray();


                // Forces a single page, so AfterPage stops at once and BeforePage stops at page 1.
                _model.PageCount = 1;
                _model.CurrentPage = 1;
                _model.PageSize = this.pageSize;

                var usageList = new ObservableCollection<MedicineInteractionModel>();
                if (usages.Count > 0)
                {
                    foreach (var item in usages)
                    {

                        var usage = new MedicineInteractionModel();
                        usage.name = item.Value<string>("name");
                        usageList.Add(usage);
                        usage.type = tag;
                        // Caps the shown entries at pageSize. With 20 usages and a pageSize of 12,
                        // 12 are shown, but the method returns 20 because it returns usages.Count.
                        if (usageList.Count >= this.pageSize)
                        {
                            break;
                        }

                    }
                }
                _model.PageMedicineList = usageList;
                PageMedicineListControl.ItemsSource = _model.PageMedicineList;

                return usages.Count;
            }

            var interactionResponse = ApiRequest.get("/api/knowledge/client/medicine_interaction/query?medicineIdA=" + medicine.id + "&sugFlag=" + tag + "&pageSize=" + pageSize + "&page=" + page);


            // A missing response or data becomes a PageModel with an empty list, so the loop below
            // is skipped and 0 is returned.
            var data = interactionResponse?.Value<JObject>("data")?.ToObject<PageModel>() ?? new PageModel { list = new List<JObject>() };
            logger.Info("data:" + data.ToString());
            // The paging numbers come from the server reply and replace whatever the caller passed
            // in.
            _model.PageCount = data.totalPage;
            _model.CurrentPage = data.page;
            _model.PageSize = data.pageSize;

            var interactions = data.list;

            var list = new ObservableCollection<MedicineInteractionModel>();
            if (interactions.Count > 0)
            {
                foreach (var item in interactions)
                {
                    var interaction = new MedicineInteractionModel();
                    interaction.name = item.Value<string>("medicineNameB");
                    interaction.effect = item.Value<string>("effect");

                    // This title becomes the popup caption in Medicine_MouseDown.
                    interaction.title = convertTag(tag);
                    interaction.type = tag;
                    interaction.aName = item.Value<string>("medicineNameA");
                    interaction.bName = item.Value<string>("medicineNameB");
                    interaction.aId = item.Value<int>("medicineIdA");
                    interaction.bId = item.Value<int>("medicineIdB");
                    interaction.effect = item.Value<string>("effect");
                    interaction.mechanism = item.Value<string>("mechanism");
                    list.Add(interaction);
                }
            }

            _model.PageMedicineList = list;
            PageMedicineListControl.ItemsSource = _model.PageMedicineList;

            return interactions.Count;
        }

        /// <summary>
        /// Maps a tag code to its display label; any unknown code maps to an empty string.
        /// </summary>
        private string convertTag(string tag)
        {
            switch (tag)
            {
                case "pwjj":
                    {
                        return "配伍禁忌";
                    }

                case "xhzy":
                    {
                        return "相互作用";
                    }

                case "jjtj":
                    {
                        return "给药途径";
                    }
                case "fda":
                    {
                        return "FDA";
                    }
            }
            return "";
        }

        /// <summary>
        /// Builds the heading "【name】 label" and loads the data for the clicked tag. It appends "
        /// 无数据" when nothing comes back, and sets TagTitle and ShowTag after loading.
        /// </summary>
        private void HandleClickTag(object sender, RoutedEventArgs e)
        {
            var btn = sender as AduFlatButton;
            var tag = btn.Tag;
            var model = _model.Medicine;
            logger.Info("tag:" + tag);

            // For a medicine named X and the tag "pwjj", the heading is "【X】 配伍禁忌".
            String title = "【" + model.name + "】 " + convertTag(tag.ToString());

            switch (tag as string)
            {
                case "pwjj":
                case "xhzy":
                case "jjtj":
                    {
                        // A tag click always starts at page 1.
                        var interactions = searchInteractions(tag.ToString(), 1, pageSize);
                        if (interactions <= 0)
                        {
                            title += " 无数据";
                        }

                        break;
                    }
                case "fda":
                    {



                        // Null data clears Fda, so notes from an earlier medicine are not shown.
                        var fdaData = ApiRequest.get("/api/knowledge/client/edible/query?medicineId=" + model.id).Value<JObject>("data");

                        if (fdaData != null)
                        {
                            var fda = new FdaModel();
                            fda.Notes = fdaData.Value<string>("notes");
                            _model.Fda = fda;
                        }
                        else
                        {
                            title += " 无数据";
                            _model.Fda = null;
                        }
                        break;
                    }

                // ShowTag is still set to the unknown tag below, but no data is loaded for it.
                default: {
                        title += " 无数据";
                        break;
                    }
            }

            _model.TagTitle = title;
            _model.ShowTag = tag.ToString();
        }

        /// <summary>
        /// Returns in the detail view or on page 1. Otherwise it decrements CurrentPage first, so
        /// the reload below requests the new page.
        /// </summary>
        private void BeforePage(object sender, MouseButtonEventArgs e)
        {
            if (_model.ShowTag == null)
            {
                return;
            }
            //上一页
            if (_model.CurrentPage <= 1)
            {
                return;
            }
            _model.CurrentPage -= 1;


            switch (_model.ShowTag)
            {
                // The usage list is a single page, so there is nothing to reload.
                case "jjtj":
                    return;
                case "pwjj":
                case "xhzy":
                    {
                        searchInteractions(_model.ShowTag, _model.CurrentPage, _model.PageSize);
                        return;
                    }
                case "chengfen":
                    {
                        OpenChengFen(_model.ChengfenId, _model.CurrentPage);
                        break;
                    }
            }

        }

        /// <summary>
        /// Mirrors BeforePage. With CurrentPage 2 and PageCount 3 it requests page 3; at page 3 it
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
            _model.CurrentPage += 1;

            switch (_model.ShowTag)
            {
                case "jjtj":
                    return;
                case "pwjj":
                case "xhzy":
                    {
                        searchInteractions(_model.ShowTag, _model.CurrentPage, _model.PageSize);
                        return;
                    }
                case "chengfen":
                    {
                        OpenChengFen(_model.ChengfenId, _model.CurrentPage);
                        break;
                    }
            }
        }

        //搜索药品改变事件
        private void SearchBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If nothing new was selected, there is nothing to open.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            var model = e.AddedItems[0] as MedicineModel;
            OpenMedicine(model.id);
            // Clears the box after opening the medicine; empty text is handled in
            // SearchBox_TextChanged by emptying the suggestions.
            SearchBox.Text = "";
        }


        /**
         * 药品搜索联想
         */
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = sender as AduComboBox;

            // Empty text clears the suggestions and closes the drop-down without calling the
            // server.
            if (box.Text == "")
            {
                SearchBox.ItemsSource = new ObservableCollection<MedicineModel>();
                SearchBox.IsDropDownOpen = false;
                return;
            }
            else
            {

                // After opening the drop-down, the caret in the template's editable text box is
                // placed at the end of the typed text.
                if (!SearchBox.IsDropDownOpen)
                {
                    SearchBox.IsDropDownOpen = true;
                    TextBox textBox = (TextBox)SearchBox.Template.FindName("PART_EditableTextBox", SearchBox);
                    textBox.SelectionStart = textBox.Text.Length;
                }
            }

            // Each text change sends one request with the text escaped for the query string; a
            // missing or empty result clears the suggestions.
            var jSearch = ApiRequest.get("/api/search/query_medicine?searchKey=" + Uri.EscapeDataString(box.Text))?.Value<JArray>("data");
            if (jSearch == null || jSearch.Count == 0)
            {
                SearchBox.ItemsSource = new ObservableCollection<MedicineModel>();
                return;
            }


            var list = new ObservableCollection<MedicineModel>();
            foreach (var item in jSearch)
            {
                var model = new MedicineModel();
                model.name = item.Value<string>("name");
                // The suggestion's id comes from the "kid" field; OpenMedicine later uses it as
                // medicineId.
                model.id = item.Value<int>("kid");
                list.Add(model);
            }

            SearchBox.ItemsSource = list;
        }



        /**
         * 点击现在药品
         */
        private void HandleClickNowMed(object sender, RoutedEventArgs e)
        {
            // Reloads the medicine currently held in the model, so a medicine must already have
            // been opened.
            OpenMedicine(_model.Medicine.id);
        }


        /**
         * 打开节点（查询子节点）
         */
        private void NodeBtn_Click(object sender, RoutedEventArgs e)
        {
            // The node's type decides the action: drill into a classification or open a medicine.
            var node = (sender as Button).DataContext as MedicineClassifyNodeMoedel;

            logger.Info("click:" + node.ToString());
            if (node.type == "classify")
            {
                OpenNodeChildren(node.classifyCode);
            }
            else
            {
                OpenMedicine(node.medicineId);
            }
        }

        /// <summary>
        /// Acts on the row's type. An empty type is ignored, "chengfen" opens the medicine, "pwjj"
        /// and "xhzy" show a popup, and any other type (such as "jjtj" usage rows) does nothing.
        /// </summary>
        private void Medicine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            var item = border.DataContext as MedicineInteractionModel;
            if (item.type == null || item.type.Length == 0) {
                return;
            }
            if (item.type == "chengfen") {
                //详情药品
                OpenMedicine(item.aId);
                return;
            }
            if (item.type != "pwjj" && item.type != "xhzy") {
                return;
            }
            //详情弹窗
            AduMessageBox.Show("药物A: " + item.aName + "\n药物B: " + item.bName + "\n\n影响: " + item.effect + "\n机制: " + item.mechanism + "\n", item.title);
        }
    }
}
