/*
 * Dialog for picking a department. The user types a name, and Search_Click queries the department
 * list and shows the results in a grid bound to DeptSearchWindowModel. Selecting a row raises
 * PassValuesEvent with that DeptModel and closes the window. The model raises PropertyChanged from
 * each setter, so bindings refresh when SearchList or the paging values are replaced.
 */
using AduSkin.Controls.Metro;
using HisAgent.Server; 
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows; 
using System.Windows.Controls;
namespace HisAgent.Views.Report
{
    /// <summary>
    /// View model set as DataContext; each setter notifies by the property's name, so those strings
    /// must match the bound property names.
    /// </summary>
    public class DeptSearchWindowModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Private auto-properties serve as the backing stores; paging starts at page 0 of 0.
        /// </summary>
        private int _curPage { get; set; } = 0;
        
        private int _totalPage { get; set; } = 0;
        private string _opIp { get; set; } = "IP";
        private string _name { get; set; } = "";
        private IEnumerable<DeptModel> _searchList { get; set; }
        public IEnumerable<DeptModel> SearchList
        {
            get { return _searchList; }
            set
            {
                _searchList = value;
                OnPropertyChanged("SearchList");
            }
        }
        public int CurPage { 
            get { return _curPage; } 
            set
            {
                _curPage = value;
                OnPropertyChanged("CurPage");

            }
        }
        public int TotalPage { 
            get {  return _totalPage; }
            set
            {
                _totalPage = value;
                OnPropertyChanged("TotalPage");

            }
        }
        public string OpIp
        {
            get { return _opIp; }
            set
            {
                _opIp = value;
                OnPropertyChanged("OpIp");

            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // Copying the handler first means a subscriber removed between the check and the call
            // cannot cause a call on null.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The lowercase names match the JSON keys of each list item, which ToObject fills by name.
    /// </summary>
    public class DeptModel
    {
        public string name { get; set; }
        public string code { get; set; }
        public string opIpName { get; set; }
        public string opIp { get; set; }
        public string spell { get; set; }

    }
    /// <summary>
    /// DeptSearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeptSearchWindow : DMSkinSimpleWindow
    {
        public delegate void PassValuesHandle(object sender, DeptModelPassValuesEventArgs e);

        public event PassValuesHandle PassValuesEvent;
        private DeptSearchWindowModel _model = new DeptSearchWindowModel();
        public DeptSearchWindow()
        {
            InitializeComponent();
            DataContext = _model;
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            string s = _model.Name;
            // An empty name stops the query with a prompt; since Name starts as "", this also
            // covers searching with nothing typed.
            if(s == "")
            {
                AduMessageBox.Show("请输入科室","提示");
                return;
            }
            // The name is escaped for the query string. A null response or missing data object
            // clears the grid with an empty collection instead of keeping earlier results.
            JObject data = ApiRequest.get("/api/department/list?" + "name=" + Uri.EscapeDataString(s), null, true)?.Value<JObject>("data");
            var collection = new ObservableCollection<DeptModel>();
            if (data == null)
            {
                _model.SearchList = collection;
                return;
            }
            // Items are read from data.list, and each one becomes a DeptModel.
            foreach (var info in data.Value<JArray>("list"))
            {
                DeptModel model = info.ToObject<DeptModel>();
                collection.Add(model);
            }
            // Assigning a new collection, rather than filling the old one, raises PropertyChanged
            // and rebinds the grid.
            _model.SearchList = collection;
        }

        private void TreatCodeGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // PassValuesEvent is invoked without a null check, so the opener must subscribe before
            // any row can be selected.
            var data = (sender as AduDataGrid).SelectedItem as DeptModel;
            DeptModelPassValuesEventArgs args = new DeptModelPassValuesEventArgs();
            args.model = data;
            PassValuesEvent.Invoke(this, args);
            base.Close();
        }

        /// <summary>
        /// Returns true only when pages exist, TxtBox has text and goPage lies in 1..TotalPage.
        /// With TotalPage 3 and CurPage 3, going next asks for 4 and gets false.
        /// </summary>
        private bool canGoPage(int goPage)
        {
            var str = TxtBox.Text;
            if (_model.TotalPage <= 0)
                return false;
            if (str == null || str.Length <= 0)
                return false;
            if (goPage <= 0)
                return false;
            if (goPage > _model.TotalPage)
                return false;
            return true;
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            canGoPage(_model.CurPage + 1);
        }

        private void preBtn_Click(object sender, RoutedEventArgs e)
        {
            canGoPage(_model.CurPage - 1);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
    }

    /// <summary>
    /// Carries the chosen department to PassValuesEvent subscribers.
    /// </summary>
    public class DeptModelPassValuesEventArgs : EventArgs
    {
        public DeptModel model { get; set; }
    }
}
